/*
 * Each frame Update samples the left mouse button into one CustomInput whose flags exclude each
 * other: a press outranks a release, and both outrank a hold. A frame with no button activity has
 * all three flags false. Except on a press frame and the very first frame, the deltas measure the
 * movement and time since the previous frame's sample. The same input goes to whichever detectors
 * are found on this GameObject, looked up anew every frame. The On methods raise their event with
 * the GameObject as sender, or do nothing when none is subscribed.
 */
using UnityEngine;

namespace Game.System
{
	/// <summary>
	/// 一本指のタッチ（マウス）を同じオブジェクトの検知器（TouchDetector, DragDetector）に渡し、
	/// 検知器から開始・終了・ドラッグを受けて知らせる
	/// </summary>
	public class TouchDevice : SingletonMonoBehaviour<TouchDevice>
	{
		public event global::System.EventHandler<CustomInputEventArgs> TouchStart;
		public event global::System.EventHandler<CustomInputEventArgs> TouchEnd;
		public event global::System.EventHandler<CustomInputEventArgs> Drag;

		private CustomInput lastInput;

		public void OnTouchStart(CustomInput input)
		{
			if (TouchStart != null)
			{
				TouchStart(gameObject, new CustomInputEventArgs(input));
			}
		}

		public void OnTouchEnd(CustomInput input)
		{
			if (TouchEnd != null)
			{
				TouchEnd(gameObject, new CustomInputEventArgs(input));
			}
		}

		public void OnDrag(CustomInput input)
		{
			if (Drag != null)
			{
				Drag(gameObject, new CustomInputEventArgs(input));
			}
		}

		void Update()
		{
			var input = new CustomInput() {
				Time = Time.time,
				ScreenPosition = Input.mousePosition,
				IsDown = Input.GetMouseButtonDown(0),
				IsUp = !Input.GetMouseButtonDown(0) && Input.GetMouseButtonUp(0),
				IsDrag = !Input.GetMouseButtonDown(0) && !Input.GetMouseButtonUp(0) && Input.GetMouseButton(0),
			};
			if (lastInput != null && !input.IsDown)
			{
				input.DeltaPosition = input.ScreenPosition - lastInput.ScreenPosition;
				input.DeltaTime = input.Time - lastInput.Time;
			}
			lastInput = input;

			IGestureDetector touch = GetComponent<TouchDetector>();
			IGestureDetector drag = GetComponent<DragDetector>();
			if (touch != null)
			{
				touch.Enqueue(input);
			}
			if (drag != null)
			{
				drag.Enqueue(input);
			}
		}
	}
}
