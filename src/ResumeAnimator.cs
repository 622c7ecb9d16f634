/*
 * Snapshots an Animator on the same GameObject and puts it back when the component is enabled
 * again. Save records each layer's current state (full-path hash and normalized time). If an
 * AnimatorParameter asset is assigned, Save also boxes each listed parameter's value into an
 * object array by its declared type. Restore runs from OnEnable: it plays each layer at the saved
 * state and time, then writes the saved parameter values back through the same table. SaveAnimator
 * saves every active ResumeAnimator under a given object, so saving before the object is disabled
 * lets OnEnable bring it back.
 */
using UnityEngine;
using System;

/// <summary>
/// Animationの状態を記憶、復元する
/// </summary>
[DisallowMultipleComponent]
public class ResumeAnimator : MonoBehaviour
{
	[Serializable]
	private struct LayerInfo
	{
		public int nameHash;
        public float time;
	}

	[SerializeField]
	private AnimatorParameter parameter;

	private Animator				anim;
	private LayerInfo[]				layerInfo;
	private object[]                parameters;


	// Use this for initialization
	void Awake()
	{
		// The Animator must sit on this same GameObject; layerInfo is sized from its layer count
		// here, and Save and Restore index it by that count.
		anim		= GetComponent<Animator>();
        layerInfo	= new LayerInfo[anim.layerCount];

        for (int i = 0; i < layerInfo.Length; i++)
        {
            layerInfo[i] = new LayerInfo();
        }
    }

	void OnEnable()
	{
		Restore();
	}

	/// <summary>
	/// Animatorの状態を復元する
	/// </summary>
	public void Restore()
	{
        // Before any Save, every entry holds the default hash 0 and time 0.
        for (int i = 0; i < anim.layerCount; i++)
        {
            LayerInfo info = layerInfo[i];

			anim.Play(info.nameHash, i, info.time);
		}

		// parameters stays null until the first Save, so parameter values are restored only after
		// something has been saved.
		if (parameter == null || parameters == null)
		{
			return;
		}

		for (int i = 0; i < parameter.parameterInfos.Length; i++)
		{
			// Entries whose type matched no branch in Save, such as NONE, stay null and are
			// skipped.
			if (parameters[i] == null)
				continue;

			var paramInfo = parameter.parameterInfos[i];

			if (paramInfo.type == AnimatorParameter.AnimatorParameterInfo.ParameterType.BOOL)
			{
				anim.SetBool(paramInfo.hashName, (bool)parameters[i]);
			}
			else if (paramInfo.type == AnimatorParameter.AnimatorParameterInfo.ParameterType.FLOAT)
			{
				anim.SetFloat(paramInfo.hashName, (float)parameters[i]);
			}
			else if (paramInfo.type == AnimatorParameter.AnimatorParameterInfo.ParameterType.INT)
			{
				anim.SetInteger(paramInfo.hashName, (int)parameters[i]);
			}
			else if (paramInfo.type == AnimatorParameter.AnimatorParameterInfo.ParameterType.TRIGGER)
			{
				// Triggers are kept as bools, read with GetBool in Save and written back with
				// SetBool here.
				anim.SetBool(paramInfo.hashName, (bool)parameters[i]);
			}
		}
	}


	public void Save()
	{
		for (int i = 0; i < anim.layerCount; i++)
		{
			layerInfo[i].nameHash = anim.GetCurrentAnimatorStateInfo(i).fullPathHash;
            // normalizedTime counts completed loops in its integer part, e.g. 2.25 is a quarter
            // into the third loop; Restore passes it back unchanged.
            layerInfo[i].time = anim.GetCurrentAnimatorStateInfo(i).normalizedTime;
        }

		if (parameter == null)
		{
			return;
		}

		if (parameters == null)
		{
			// Allocated once from the table length on the first Save and reused afterwards; both
			// loops index it by parameterInfos, so that length must not change between saves.
			parameters = new object[parameter.parameterInfos.Length];
		}

		for (int i = 0; i < parameter.parameterInfos.Length; i++)
		{
			var paramInfo = parameter.parameterInfos[i];

			if (paramInfo.type == AnimatorParameter.AnimatorParameterInfo.ParameterType.BOOL)
			{
				parameters[i] = anim.GetBool(paramInfo.hashName);
			}
			else if (paramInfo.type == AnimatorParameter.AnimatorParameterInfo.ParameterType.FLOAT)
			{
				parameters[i] = anim.GetFloat(paramInfo.hashName);
			}
			else if (paramInfo.type == AnimatorParameter.AnimatorParameterInfo.ParameterType.INT)
			{
				parameters[i] = anim.GetInteger(paramInfo.hashName);
			}
			else if (paramInfo.type == AnimatorParameter.AnimatorParameterInfo.ParameterType.TRIGGER)
			{
				parameters[i] = anim.GetBool(paramInfo.hashName);
			}
		}
	}

	/// <summary>コレクション以下にアタッチされた ResumeAnimator を保存する</summary>
	public static void SaveAnimator(GameObject target)
	{
		// Includes the target itself; without arguments GetComponentsInChildren skips inactive
		// objects, so those are not saved.
		var animators = target.GetComponentsInChildren<ResumeAnimator>();

		foreach (var anim in animators)
		{
			anim.Save();
		}
	}
}
