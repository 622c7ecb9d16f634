/*
 * Holds per-corner collision flags, split into vertical and horizontal hits, along with the four
 * corner points that rays start from.
 */
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	public struct CameraCollisionState
	{
		public bool VTopLeft;
		public bool HTopLeft;

		public bool VTopRight;
		public bool HTopRight;

		public bool VBottomLeft;
		public bool HBottomLeft;

		public bool VBottomRight;
		public bool HBottomRight;
	}

	public struct RaycastOrigins
	{
		public Vector3 TopRight;
		public Vector3 TopLeft;
		public Vector3 BottomRight;
		public Vector3 BottomLeft;
	}
}
