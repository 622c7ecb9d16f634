/*
 * Shows one chest's details and the ways to open it, and reports back to the ReincarnationMenu it
 * finds in the scene by type. A chest that is unlocked with no time left gets an open button that
 * passes its index to startTreasureOpen. Any other chest offers an instant open for diamonds and,
 * when ads are supported, an ad. Update polls the ad component while isWaitingAd is set. A
 * successful instant open zeroes the chest's time in the menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Game.Application.Common;
using Game.System;

namespace Game.Application
{
	/// <summary>
	/// 宝箱の情報メニュー：開けられる宝箱は開け、まだなら今すぐ開ける（ダイヤ、または広告）
	/// isFinished で ReincarnationMenu に閉じたことを知らせる
	/// </summary>
	public class TreasureInfoMenu : MonoBehaviour
	{
		/// <summary>
		/// 残り1時間ごとのダイヤ
		/// </summary>
		private const int DIAMOND_PER_HOUR = 10;

		public Text infoText;
		public GameObject openButton;
		public GameObject openNowButton;
		public Text openNowText;
		public GameObject adsButton;
		public ads ads;

		private int index;
		private ReincarnationMenu.TreasureData treasure;
		private bool isFinish;
		private bool isWaitingAd;

		void Update()
		{
			if (isWaitingAd)
			{
				if (ads.isPlayEndSuccess())
				{
					isWaitingAd = false;
					// The true argument marks the ad path; OnOpenNowButton passes false for
					// diamonds.
					Main.NetworkManager.OpenChestNow(treasure.objectId, true, ReceivedOpenChestNow);
				}
				else if (ads.isPlayFailed() || ads.isSkipPlayEnd())
				{
					// A failed or skipped ad only stops the waiting; the chest is left as it was.
					isWaitingAd = false;
				}
			}
		}

		public void StartTreasureInfoMenuMenu(int index, bool adService, ReincarnationMenu.TreasureData tr)
		{
			this.index = index;
			treasure = tr;
			isFinish = false;
			isWaitingAd = false;

			// Treasure は開けられる時に残り時間を0にする
			bool isOpened = !tr.locked && tr.resultTime <= TimeSpan.Zero;
			// Indexed by the ChestType value, so the first three values must be bronze, silver and
			// gold in that order.
			string[] typeNames = { "銅", "銀", "金" };
			// Whole days fold into the hours, so 27 hours 5 minutes 9 seconds shows "27:05:09".
			infoText.text = string.Format("{0}の宝箱\nキャラクター{1}体", typeNames[(int)tr.type], tr.contentNum)
				+ (isOpened ? "\n開けられます。" : string.Format("\n残り {0}:{1:00}:{2:00}", (int)tr.resultTime.TotalHours, tr.resultTime.Minutes, tr.resultTime.Seconds));
			openButton.SetActive(isOpened);
			openNowButton.SetActive(!isOpened);
			openNowText.text = string.Format("ダイヤ{0}個で今すぐ開ける", GetOpenNowCost());
			adsButton.SetActive(!isOpened && adService);
		}

		public bool isFinished()
		{
			return isFinish;
		}

		public void OnOpenButton()
		{
			isFinish = true;
			gameObject.SetActive(false);
			GetMenu().startTreasureOpen(index);
		}

		public void OnOpenNowButton()
		{
			if (Main.Registry.UserInfo.GetDiamondTotal() < GetOpenNowCost())
			{
				GetInfomationMenu().Open("ダイヤ\n\nダイヤが不足しています。", InfomationMenu.ButtonType.ok);
				return;
			}
			Main.NetworkManager.OpenChestNow(treasure.objectId, false, ReceivedOpenChestNow);
		}

		public void OnAdsButton()
		{
			ads.startMoviePlay();
			isWaitingAd = true;
		}

		public void OnCloseButton()
		{
			isFinish = true;
		}

		private void ReceivedOpenChestNow(NetworkOpenChestMessage msg)
		{
			if (msg == NetworkOpenChestMessage.Success)
			{
				GetMenu().SetTreasureOpenTimeNow(index);
				isFinish = true;
			}
			else if (msg == NetworkOpenChestMessage.UnopenableAdsLimit)
			{
				GetInfomationMenu().Open("広告\n\n本日の広告の視聴回数の上限に達しました。", InfomationMenu.ButtonType.ok);
			}
			else
			{
				GetInfomationMenu().Open("接続エラー\n\nサーバーに接続できません。\nインターネットの接続を確認して、再度お試しください。", InfomationMenu.ButtonType.ok);
			}
		}

		/// <summary>
		/// 残り時間1時間ごとに10ダイヤ（1時間未満も1時間）
		/// </summary>
		private int GetOpenNowCost()
		{
			// For example, 2h10m gives ceil(2.17) = 3, so 30 diamonds. 20 minutes gives 1 hour, so
			// 10. Zero or negative time is raised to 1 hour, so 10.
			return Math.Max(1, (int)Math.Ceiling(treasure.resultTime.TotalHours)) * DIAMOND_PER_HOUR;
		}

		private ReincarnationMenu GetMenu()
		{
			return (ReincarnationMenu)FindObjectOfType(typeof(ReincarnationMenu));
		}

		private InfomationMenu GetInfomationMenu()
		{
			return GameObject.Find("InfoMenuCanvas").GetComponent<InfomationMenu>();
		}
	}
}
