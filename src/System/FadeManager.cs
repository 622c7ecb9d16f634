/*
 * Covers the screen with a coloured full-screen overlay whose opacity a coroutine ramps from 0 to
 * 1 (FadeOut) or from 1 to 0 (FadeIn). Starting one kind of fade stops the other, and a fade of
 * the same kind that is already running is left alone. From the start of a FadeOut, the scene's
 * EventSystem object is deactivated so UI input is blocked. Only a FadeIn that runs to completion
 * reactivates it.
 */
using UnityEngine;

namespace Game.System
{
	public class FadeManager : MonoBehaviour
	{
		private Texture2D fadeTexture;
		private Color     fadeColor;
		private float     fadeAlpha;
		private bool      isFadingOut;
		private bool      isFadingIn;

		private GameObject EventSystemCache;

		void Awake()
		{
			this.fadeTexture = new Texture2D(32, 32, TextureFormat.RGB24, false);
			this.fadeColor   = Color.black;

			// Looked up once here. If no active object named EventSystem exists, input blocking is
			// skipped.
			EventSystemCache = GameObject.Find("EventSystem");
		}
		
		void OnGUI()
		{
			// Nothing is drawn while the overlay is fully transparent, which is the state after a
			// completed FadeIn.
			if(0 == this.fadeAlpha)
			{
				return ;
			}

			GUI.depth = 1;
			GUI.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, fadeAlpha);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), this.fadeTexture);
		}
		
		public void FadeOut(float interval, [global::System.Runtime.InteropServices.Optional]Color fadeColor)
		{
			if(isFadingIn)
			{
				// Stopping a coroutine by name works because these coroutines are started by name.
				this.StopCoroutine("FadeInCoroutine");
				isFadingIn = false;
			}
			
			if(!isFadingOut)
			{
				// An omitted color arrives as default(Color), whose RGB is zero, so the overlay is
				// black. Its alpha is ignored because fadeAlpha replaces it when drawing.
				this.fadeColor = fadeColor;
				StartCoroutine("FadeOutCoroutine", interval);
			}
		}
		
		public void FadeIn(float interval, [global::System.Runtime.InteropServices.Optional]Color fadeColor)
		{
			if(isFadingOut)
			{
				this.StopCoroutine("FadeOutCoroutine");
				isFadingOut = false;
			}
			
			if(!isFadingIn)
			{
				this.fadeColor = fadeColor;
				StartCoroutine("FadeInCoroutine", interval);
			}
		}
		
		public bool IsFadeing()
		{
			return isFadingOut || isFadingIn;
		}
		
		private global::System.Collections.IEnumerator FadeOutCoroutine(float interval)
		{
			SetTouchEventUI(false);

			isFadingOut = true;
			float time = 0.0f;
			while(time < interval)
			{
				// For example, interval 0.5 at time 0.25 gives alpha 0.5. With an interval of 0 or
				// less the loop is skipped, and alpha jumps to 1 within the StartCoroutine call
				// itself.
				fadeAlpha = Mathf.Lerp(0.0f, 1.0f, time / interval);
				
				time += Time.deltaTime;
				
				yield return null;
			}
			// Alpha stays at 1 afterwards, keeping the screen covered until FadeIn runs.
			fadeAlpha = 1.0f;
			isFadingOut = false;
		}
		
		private global::System.Collections.IEnumerator FadeInCoroutine(float interval)
		{
			isFadingIn = true;
			float time = 0.0f;
			while(time < interval)
			{
				fadeAlpha = Mathf.Lerp(0.0f, 1.0f, 1.0f - time / interval);
				time += Time.deltaTime;

				yield return null;
			}
			fadeAlpha = 0.0f;
			isFadingIn = false;

			SetTouchEventUI(true);
		}

		private void SetTouchEventUI(bool isEnable)
		{
			if(null != EventSystemCache)
			{
				EventSystemCache.SetActive(isEnable);
			}
		}
	}
}
