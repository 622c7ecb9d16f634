/*
 * Each frame, moves every left object left from its Awake position by the right text's length
 * times Offset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application.UI
{
	public class AlignmentController : MonoBehaviour 
	{
		[SerializeField] private List<RectTransform> LeftObjects;
		[SerializeField] private Text RightText;
		[SerializeField] private int Offset;

		private List<Vector3> basePos;
		
		// Use this for initialization
		void Awake()
		{
			this.basePos = new List<Vector3>();
			foreach (RectTransform item in this.LeftObjects)
			{
				this.basePos.Add(item.anchoredPosition);
			}
		}
		
		// Update is called once per frame
		void Update()
		{
			// Five characters with Offset 4 shift 20 units; computing from the stored base stops
			// the shift piling up.
			float adjust = this.RightText.text.Length * this.Offset;
			for (int i = 0; i < this.LeftObjects.Count; i++)
			{
				this.LeftObjects[i].anchoredPosition = new Vector3(this.basePos[i].x - adjust, this.basePos[i].y, this.basePos[i].z);
			}
		}
	}
}
