/*
 * Runs the present box screen: each time it is enabled it loads the background named by the scene
 * argument and asks the server for the present list, then rebuilds one PresentBoxNode per present.
 * Receiving one present or all of them, and opening the history, are further requests. Every
 * request raises the input veil and loading icon, and every callback lowers them first, whether it
 * succeeded or not.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Game.Application.Utility;

namespace Game.Application
{
	/// <summary>
	/// プレゼントボックス：受け取れるプレゼントの一覧、1件／一括の受け取り、受け取り履歴。
	/// Its background comes from the PresentBoxSceneArg file name each time it is enabled.
	/// </summary>
	public class PresentBoxScene : MonoBehaviour
	{
		const string ErrorMessage = "接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。";

		[SerializeField]
		public SpriteRenderer BG;

		// PresentBoxNode を並べる親
		[SerializeField]
		private GameObject PresentList;

		// 受け取れるプレゼントが無い時の表示
		[SerializeField]
		private GameObject EmptyMessage;

		[SerializeField]
		private GameObject HistoryMenu;

		[SerializeField]
		private Text HistoryText;

		// このシーンの共通ダイアログ（開く時はまだ前のシーンも見えている）
		[SerializeField]
		private InfomationMenu InfoMenu;

		private void OnEnable()
		{
			Main.FadeManager.FadeIn(0.1f);

			// Main.SceneControl.arg must be a PresentBoxSceneArg; the cast throws for any other
			// type.
			var arg = (PresentBoxSceneArg)Main.SceneControl.arg;
			this.BG.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetBgImagePath(arg.BgFileName));

			// The history panel is closed again on every enable, so it never stays open from an
			// earlier visit.
			this.HistoryMenu.SetActive(false);
			this.UpdateList();
		}

		public void OnReceiveAllButton()
		{
			// EmptyMessage is switched on by the last list result when it had no presents, so its
			// state doubles as the nothing-to-receive check and no request is sent.
			if (this.EmptyMessage.activeSelf)
			{
				this.InfoMenu.Open("受け取れるプレゼントはありません。", InfomationMenu.ButtonType.ok);
				return;
			}
			this.StartWait();
			Main.NetworkManager.GetPresentAll(this.ReceivedPresent);
		}

		public void OnHistoryButton()
		{
			this.StartWait();
			Main.NetworkManager.GetPresentHistoryList(this.ReceivedHistoryList);
		}

		public void OnHistoryCloseButton()
		{
			this.HistoryMenu.SetActive(false);
		}

		public void OnBackButton()
		{
			Main.FadeManager.FadeOut(0.1f);
			Main.SceneControl.loadScene("Stage", LoadSceneMode.Additive);
		}

		public void OnBattleButton()
		{
			Main.FadeManager.FadeOut(0.1f);
			Main.SceneControl.loadScene("Stage", LoadSceneMode.Additive, new StageSceneArg(StageSceneArg.TransitionType.Battle));
		}

		private void UpdateList()
		{
			this.StartWait();
			Main.NetworkManager.GetPresentList(this.ReceivedPresentList, false);
		}

		// PresentBoxNode の受け取りボタン
		private void Receive(PresentInfo info)
		{
			this.StartWait();
			Main.NetworkManager.GetPresent(info, this.ReceivedPresent);
		}

		private void ReceivedPresentList(List<PresentInfo> list, PresentBoxMessage msg)
		{
			this.EndWait();
			if (msg != PresentBoxMessage.Success)
			{
				this.InfoMenu.Open(ErrorMessage, InfomationMenu.ButtonType.ok);
				return;
			}

			// Old nodes are removed before new ones are added so each reload shows only the latest
			// list; Unity destroys them at the end of the frame.
			foreach (Transform child in this.PresentList.transform)
			{
				Destroy(child.gameObject);
			}
			foreach (PresentInfo info in list)
			{
				GameObject node = Instantiate((GameObject)Resources.Load("Prefabs/UI/PresentBox/PresentBoxNode"));
				// Passing false keeps the prefab's local layout instead of its world position
				// under the list parent.
				node.transform.SetParent(this.PresentList.transform, false);
				node.GetComponent<PresentBoxNode>().Initialize(info, this.Receive);
			}
			// Set after the nodes are built; OnReceiveAllButton reads it.
			this.EmptyMessage.SetActive(list.Count == 0);
		}

		// 受け取った分は一覧から履歴へ移るので、一覧を読み直す
		private void ReceivedPresent(PresentBoxMessage msg)
		{
			this.EndWait();
			if (msg != PresentBoxMessage.Success)
			{
				this.InfoMenu.Open(ErrorMessage, InfomationMenu.ButtonType.ok);
				return;
			}
			this.InfoMenu.Open("プレゼントを受け取りました。", InfomationMenu.ButtonType.ok);
			this.UpdateList();
		}

		private void ReceivedHistoryList(List<PresentHistoryInfo> list, PresentBoxMessage msg)
		{
			this.EndWait();
			if (msg != PresentBoxMessage.Success)
			{
				this.InfoMenu.Open(ErrorMessage, InfomationMenu.ButtonType.ok);
				return;
			}

			var lines = new List<string>();
			foreach (PresentHistoryInfo info in list)
			{
				lines.Add(info.ReceiptDate.ToString("yyyy/MM/dd HH:mm") + " " + info.Title + " " + info.Reason);
			}
			// Each entry is one line, receipt time then title then reason, and the entries are
			// joined with newlines.
			this.HistoryText.text = string.Join("\n", lines);
			this.HistoryMenu.SetActive(true);
		}

		// 通信中は入力を遮断してロード中アイコンを出す
		private void StartWait()
		{
			this.InfoMenu.OpenInputCutVeil();
			Main.LoadManager.ShowLoadingIndicator();
		}

		private void EndWait()
		{
			this.InfoMenu.CloseInputCutVeil();
			Main.LoadManager.HiddenLoadingIndicator();
		}
	}
}
