/*
 * Stores one named set of shake parameters, and the Serializable attribute lets Unity save it in
 * inspector-edited data.
 */
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	[System.Serializable]
	public struct ShakePreset
	{
		public string Name;
		public Vector3 Strength;
		public float Duration;
		public int Vibrato;
		public float Randomness;
		public float Smoothness;
		public float InitialAngle;
		public Vector3 Rotation;
		public bool IgnoreTimeScale;

	}
}
