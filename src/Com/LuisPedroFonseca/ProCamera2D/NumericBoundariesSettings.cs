/*
 * Groups optional numeric limits for a camera. Each side pairs its own enable flag with a limit
 * value, beside one overall UseNumericBoundaries flag.
 */
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	public struct NumericBoundariesSettings
	{
		public bool UseNumericBoundaries;

		public bool UseTopBoundary;
		public float TopBoundary;

		public bool UseBottomBoundary;
		public float BottomBoundary;

		public bool UseLeftBoundary;
		public float LeftBoundary;

		public bool UseRightBoundary;
		public float RightBoundary;
	}
}
