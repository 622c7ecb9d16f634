/*
 * Declares camera options for easing, followed axes, scale rounding and update timing.
 */
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	public enum EaseType
	{
		EaseInOut,
		EaseOut,
		EaseIn,
		Linear
	}

	public enum FollowMode
	{
		BothAxis,
		HorizontalAxis,
		VerticalAxis
	}

	public enum MovementAxis
	{
		/// <summary>
		/// MovementAxis reuses FollowMode's values, so XY, XZ and YZ are 0, 1 and 2 and can be cast
		/// between the two enums.
		/// </summary>
		XY = FollowMode.BothAxis,
		XZ = FollowMode.HorizontalAxis,
		YZ = FollowMode.VerticalAxis
	}

	public enum AutoScaleMode
	{
		None,
		Floor,
		Ceil,
		Round
	}

	public enum UpdateType
	{
		LateUpdate,
		FixedUpdate,
		ManualUpdate
	}
}
