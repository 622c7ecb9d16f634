/*
 * Runs a gear-spinning button: each frame it turns four gear images in 6-degree steps, and it
 * plays a sound each time it is enabled. A click sends a Requested bokosuka event and hides the
 * button. Start subscribes to scene leave and OnDestroy unsubscribes, so the parent's animator
 * state is saved on every scene change while the button is active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using Game.Application.Event;
using Game.System;
using Game.Component;


namespace Game.Application{
	public class BokosukaButton : MonoBehaviour {
		public RectTransform gear01;
		public RectTransform gear02;
		public RectTransform gear02_02;
		public RectTransform gear02_03;

		const float G01_DEFAULT_TIMEM = 0.333f;
		const float G02_DEFAULT_TIMEM = 0.333f;

		public float gear01_Timer = 0;
		public float gear02_Timer = 0;

		public float gear01_rot = 0;
		public float gear02_rot = 0;
		public float gear02_02_rot = 0;
		public float gear02_03_rot = 0;

		/// <summary>
		/// Subscribes once on Start; the handler runs on every later scene change until the button
		/// is destroyed.
		/// </summary>
		void Start(){
			Main.SceneControl.OnLeaveScene += SaveAnimator;
		}

		void OnDestroy(){
			Main.SceneControl.OnLeaveScene -= SaveAnimator;
		}

		void OnEnable(){
			Main.AudioManager.PlaySe ("SE_BTL_BOKOSUKA_0001");
		}

		void Update () {
			gear01_Timer -= Time.deltaTime;
			// The timer is reset rather than carried over, so a gear steps at most once per frame,
			// about three 6-degree steps per second.
			if (gear01_Timer < 0) {
				gear01_Timer = G01_DEFAULT_TIMEM;
				gear01_rot += (-6f);
				gear01.rotation = Quaternion.Euler(0f,0f,gear01_rot);
			}
			gear02_Timer -= Time.deltaTime;
			if (gear02_Timer < 0) {
				gear02_Timer = G02_DEFAULT_TIMEM;
				gear02_rot += ( 6f);
				gear02.rotation = Quaternion.Euler(0f,0f,gear02_rot);

				// All three second-group gears step on the same tick; gear02 and gear02_03 turn
				// positive and gear02_02 turns negative.
				gear02_02_rot += (-6f);
				gear02_02.rotation = Quaternion.Euler(0f,0f,gear02_02_rot);

				gear02_03_rot += ( 6f);
				gear02_03.rotation = Quaternion.Euler(0f,0f,gear02_03_rot);
			}
		}

		public void onClick(){
			// Deactivating after sending stops further clicks and the gear Update; re-enabling
			// replays the sound through OnEnable.
			OnBokosukaEventArgs args = new OnBokosukaEventArgs(OnBokosukaEventArgs.EventKind.Requested, 0f, 0f, default);
			Main.EventManager.SendBokosukaEvent(this, args);
			gameObject.SetActive (false);
		}

		void SaveAnimator(string sceneName)
		{
			// Inactive buttons save nothing.
			if (this.gameObject.activeInHierarchy)
			{
				ResumeAnimator.SaveAnimator(this.transform.parent.gameObject);
			}
		}
	}
}
