/*
 * Owns the rows of the scenario list for the current chapter. Rows are built in Awake and rebuilt
 * when a prestige event fires. On each enable they are cleared at game over, rebuilt if the
 * chapter changed or the list is empty, and otherwise only redrawn. Building a row only hands it
 * its MainScenario, and drawing happens in UpdateList.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Game.Application;
using Game.System;

namespace Game.Application
{
	public class ScenarioListMenuScrollViewController : MonoBehaviour
	{
		/// <summary>
		/// シナリオノード
		/// </summary>
		[SerializeField]
		private GameObject contentBase;

		private bool isInitialized;
		private List<GameObject> scenarioNodeList;
		/// <summary>
		/// The chapter the current rows were built for, compared with CurrentChapter on each
		/// enable.
		/// </summary>
		private int chapter;
		
		private void Awake() {
			// プレステージイベントをセット
			Main.EventManager.OnPrestige += HandlePrestigeEvent;

			// Awake runs before the first OnEnable, so that first OnEnable already finds the rows
			// built and, with the chapter unchanged, only draws them.
			isInitialized = true;
			scenarioNodeList = new List<GameObject>();

			CreateList();
		}

		private void OnDestroy() {
			if (Main.EventManager != null) {
				Main.EventManager.OnPrestige -= HandlePrestigeEvent;
			}
		}
		
		private void OnEnable() {
			if (isInitialized) {

				if (Main.FlagManager.IsGameOver()) {
					ClearList();
					return;
				}

				// A different chapter means a different episode set, and rows cleared at game over
				// must come back, so the rows are rebuilt, not just redrawn.
				if (chapter != Main.ScenarioManager.CurrentChapter || scenarioNodeList.Count == 0) {
					ClearList();
					CreateList();
					UpdateList();
				} else {
					UpdateList();
				}
			}
		}


		/// <summary>
		/// シナリオリストを生成
		/// </summary>
		private void CreateList() {
			List<MainScenario> data = Main.ScenarioManager.GetCurrentMainScenarioList();

			for (int i = 0; i < data.Count; i++) {
				var obj = Instantiate(contentBase) as GameObject;
				obj.transform.SetParent(transform, false);

				var node = obj.GetComponent<ScenarioNode>();
				node.Initialize(data[i]);

				scenarioNodeList.Add(obj);
			}

			chapter = Main.ScenarioManager.CurrentChapter;
		}

		/// <summary>
		/// シナリオリストを破棄
		/// </summary>
		private void ClearList() {
			// Destroy is deferred to the end of the frame, so detaching first lets the rebuilt
			// rows take over the layout in the same frame.
			transform.DetachChildren();
			foreach (var data in scenarioNodeList) {
				Destroy(data.gameObject);
			}
			scenarioNodeList.Clear();
		}
		
		/// <summary>
		/// シナリオリストを更新
		/// </summary>
		private void UpdateList() {
			foreach (var data in scenarioNodeList) {
				data.GetComponent<ScenarioNode>().UpdateDraw();
			}
		}


		// プレステージイベントハンドラ
		private void HandlePrestigeEvent(object sender, EventArgs e) {
			ClearList();
			// No UpdateList follows, so the rebuilt rows are drawn at the next OnEnable.
			CreateList();
		}
	}

}
