/*
 * Runs the prestige button of the stage menu. Each frame the button's visibility follows the
 * ranking controller, and Update polls an open ReincarnationMenu for its result. OK destroys the
 * menu and starts prestige, cancel destroys it, and a treasure click sends a single OpenChest
 * request. The opened characters wait in openedItems until the menu reaches treasureOpenEventShow.
 * The reveal prefab then plays, and its end callback reopens the menu by fetching the chest list
 * again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using Game.Application.Common;
using Game.System;

namespace Game.Application
{
	/// <summary>
	/// ステージメニューの時間逆行ノード：フラグが開いていればボタンを出し、時間逆行メニューを開いてその答えを待つ。
	/// OK でサーバーに時間逆行を送り StageScene.ApplyPrestige、宝箱が選ばれたら開けて演出を見せ、メニューに戻る
	/// </summary>
	public class StageMenuPrestigeNodeController : MonoBehaviour
	{
		[SerializeField]
		private GameObject prestigeButton;

		[SerializeField]
		private RankingController rankingController;

		// 開くたびに作り直すメニューと宝箱演出のプレハブ
		[SerializeField]
		private GameObject reincarnationMenuPrefab;

		[SerializeField]
		private GameObject showTreasureOpenPrefab;

		/// <summary>
		/// Null when no menu exists. Once Destroy has run, Unity's overloaded == treats this
		/// reference as null, so the next button push builds a new menu.
		/// </summary>
		private ReincarnationMenu menu;
		/// <summary>
		/// Set when OpenChest is sent and cleared only by OpenMenu, so extra treasure clicks before
		/// the menu reopens send no second request.
		/// </summary>
		private bool isOpenChestRequested;
		/// <summary>
		/// Filled by ReceivedOpenChest and set back to null as soon as the reveal starts, so each
		/// opened chest is revealed once.
		/// </summary>
		private List<ShowTreasureOpen.TreasureItemList> openedItems;

		void Update()
		{
			prestigeButton.SetActive(rankingController.IsOpenedPrestigeNode());
			if (menu == null)
			{
				return;
			}
			// The checks run in a fixed order, and at most one branch acts per frame.
			if (menu.isClick_OK())
			{
				Destroy(menu.gameObject);
				StartPrestige();
			}
			else if (menu.isClick_CANCEL())
			{
				Destroy(menu.gameObject);
			}
			else if (menu.isClick_TREASURE_OPEN() && !isOpenChestRequested)
			{
				isOpenChestRequested = true;
				Main.NetworkManager.OpenChest(menu.GetOpenTreasureObjectId(), ReceivedOpenChest);
			}
			else if (openedItems != null && menu.state == ReincarnationMenu.State.treasureOpenEventShow)
			{
				// メニューが閉じきってから宝箱を落とす
				GameObject show = (GameObject)Instantiate(showTreasureOpenPrefab);
				show.GetComponent<ShowTreasureOpen>().startShowTreasureOpen(menu.GetOpenTreasureChestType(), openedItems, () =>
				{
					Destroy(show);
					OpenMenu();
				});
				openedItems = null;
			}
		}

		public void OnPushPrestigeButton()
		{
			if (menu == null)
			{
				// SetParent with worldPositionStays false keeps the prefab's local layout inside
				// the canvas.
				menu = ((GameObject)Instantiate(reincarnationMenuPrefab)).GetComponent<ReincarnationMenu>();
				menu.transform.SetParent(GameObject.Find("InfoMenuCanvas").transform, false);
				OpenMenu();
			}
		}

		/// <summary>
		/// 宝箱の一覧を取ってメニューを（また）開く
		/// </summary>
		private void OpenMenu()
		{
			// Clearing the flag lets the reopened menu send a request for another chest.
			isOpenChestRequested = false;
			Main.NetworkManager.GetChestList(ReceivedChestList);
		}

		private void ReceivedChestList(List<ChestDatastore> chests, DatastoreMessage msg)
		{
			if (msg != DatastoreMessage.Success)
			{
				// The menu is destroyed on failure, so the next push of the button starts over
				// with a fresh one.
				Destroy(menu.gameObject);
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok);
				return;
			}
			DateTime now = SingletonMonoBehaviour<ServerTime>.Instance.GetNow();
			var list = new List<ReincarnationMenu.TreasureData>();
			foreach (ChestDatastore chest in chests)
			{
				ReincarnationMenu.TreasureData tr;
				tr.objectId = chest.objectId;
				// chestType must match a ChestType member name exactly; otherwise Enum.Parse
				// throws and no menu is started.
				tr.type = (ChestType)Enum.Parse(typeof(ChestType), chest.chestType);
				tr.locked = !chest.opening;
				// A chest that is opening shows the time left until openDate by server time, which
				// goes negative once that time has passed. A locked chest shows its full wait, for
				// example 3 hours for silver.
				tr.resultTime = chest.opening ? chest.openDate - now : GetChestTime(tr.type);
				tr.contentNum = chest.dropNum;
				list.Add(tr);
			}
			// ボーナス出現率：サーバーと同じく到達ステージで決まる（銀50、金100から）
			int stage = Main.Registry.BattleStatus.Status.Stage;
			// For example, stage 75 gives gold 0 and silver 100, stage 120 gives gold 100 and
			// silver 0, and stage 30 gives 0 for both.
			float gold = stage >= 100 ? 100 : 0;
			float silver = stage >= 50 && stage < 100 ? 100 : 0;
			menu.StartReincarnationMenu(Main.ScenarioManager.CurrentChapter, GetDropNum(stage), gold, silver, Advertisement.isSupported, list);
		}

		private void ReceivedOpenChest(JsonChestResult result, NetworkOpenChestMessage msg)
		{
			if (msg != NetworkOpenChestMessage.Success)
			{
				GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>().Open("宝箱\n\n宝箱を開けられませんでした。", InfomationMenu.ButtonType.ok, m => OpenMenu());
				return;
			}
			var items = new List<ShowTreasureOpen.TreasureItemList>();
			foreach (JsonCharacter character in result.characters)
			{
				ShowTreasureOpen.TreasureItemList item;
				// Each returned character must already be in the unit registry under its objectId.
				item.charaUID = Main.Registry.UnitData.GetUnitData(character.objectId).UID;
				// アミュレットはキャラクターが持つので同じユニット
				item.artifactUID = item.charaUID;
				items.Add(item);
			}
			// Handing the list over is the only step here; Update starts the reveal when the menu
			// state allows it.
			openedItems = items;
		}

		/// <summary>
		/// 時間逆行：途中で終わっても次の起動で仕上がるよう、サーバーが受けたら印を付けてから始める
		/// </summary>
		private void StartPrestige()
		{
			Main.SaveManager.IsQuitSaveEnable = false;
			BattleStatusData status = Main.Registry.BattleStatus.Status;
			// 宝箱がなくても時間逆行はする（キャラクターはどの結果でも時間逆行済み）
			Main.NetworkManager.Prestige(status.Area, status.Stage, msg =>
			{
				Main.SaveManager.PlayInfo.IsPrestige = true;
				Main.SaveManager.PlayInfo.Save();
				GameObject.Find("Scene").GetComponent<StageScene>().ApplyPrestige();
			});
		}

		/// <summary>
		/// 確定報酬：到達ステージ10ごとに1体（最大10、ステージ10未満は宝箱なし）
		/// </summary>
		private static int GetDropNum(int stage)
		{
			// For example, stage 57 gives 5, stage 9 gives 0, and stage 230 is capped at 10.
			return Mathf.Min(10, stage / 10);
		}

		/// <summary>
		/// 宝箱を開けるまでの時間：銅1時間、銀3時間、金8時間
		/// </summary>
		private static TimeSpan GetChestTime(ChestType type)
		{
			// Every type other than Gold or Silver gets 1 hour.
			return TimeSpan.FromHours(type == ChestType.Gold ? 8 : type == ChestType.Silver ? 3 : 1);
		}
	}
}
