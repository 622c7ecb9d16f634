/*
 * Stores a position and a scale for each character slot in the main, left sub and right sub
 * groups, held as a ScriptableObject asset.
 */
using UnityEngine;

[System.Serializable]
public class LayoutData : ScriptableObject
{
	[System.Serializable]
	public struct CharaLayout
	{
		public Vector2 pos;
		public Vector2 scale;
	}

	public CharaLayout[] mainChara;
	public CharaLayout[] subLeftChara;
	public CharaLayout[] subRightChara;
}
