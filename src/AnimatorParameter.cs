/*
 * Keeps a serializable table of Animator parameters, one entry per parameter with its type, name
 * and a stored integer hash, so other components can address parameters by that hash.
 */
using UnityEngine;

/// <summary>
/// Animatorのパラメータ情報を持つ
/// ハッシュ値の計算でGCが発生するので、あらかじめ計算しておくためのクラス
/// </summary>
public class AnimatorParameter : ScriptableObject
{
	[System.Serializable]
	public struct AnimatorParameterInfo
	{
		public ParameterType type;

		/// <summary>
		/// Read as stored and passed straight to Animator calls; nothing here computes it or checks
		/// it against name.
		/// </summary>
		public int hashName;
		public string name;

        public enum ParameterType
        {
            NONE,
            BOOL,
            FLOAT,
            INT,
            TRIGGER
        };
    }

	[SerializeField]
	private RuntimeAnimatorController animatorController;

	public AnimatorParameterInfo[] parameterInfos;
}
