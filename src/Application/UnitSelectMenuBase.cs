/*
 * Holds a public unit GameObject list, hidden in the inspector, for sorting.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application
{
	public class UnitSelectMenuBase : MonoBehaviour {
		/// <summary>
		/// ユニットをまとめているリスト
		/// </summary>
		[HideInInspector]
		public List<GameObject> unitNodeList;
	}
}
