using UnityEngine;
using UnityEngine.UI;
using StandIn;
using Game.Application;
using Game.System;

namespace Play
{
	public static partial class SceneTable
	{
		private const string ReincarnationMenuPath = "Prefabs/UI/ReincarnationMenu/";

		/// <summary>
		/// 時間逆行：Stage のメニューの "PrestigeNode"（ボタン）と、開くたびに作る時間逆行メニュー、
		/// 宝箱の演出、宝箱ボタン、宝箱の情報メニュー、飛び出すアイテムのプレハブ
		/// </summary>
		static partial void RegisterPrestige()
		{
			Engine.RegisterPrefab(ReincarnationMenuPath + "ReincarnationMenu", BuildReincarnationMenu);
			Engine.RegisterPrefab(ReincarnationMenuPath + "ShowTreasureOpen", BuildShowTreasureOpen);
			Engine.RegisterPrefab(ReincarnationMenuPath + "Treasure", BuildTreasure);
			Engine.RegisterPrefab(ReincarnationMenuPath + "TreasureInfoMenu", BuildTreasureInfoMenu);
			Engine.RegisterPrefab(ReincarnationMenuPath + "TreasureItem", go =>
			{
				TreasureItem item = go.AddComponent<TreasureItem>();
				item.charaIcon = go.AddComponent<SpriteRenderer>();
				item.artifactIcon = Child(go, "artifactIcon").AddComponent<SpriteRenderer>();
			});
			StageParts.Add(BuildPrestigeNode);
		}

		static void BuildPrestigeNode(GameObject root)
		{
			GameObject node = Child(root.transform.Find("StageMenu").gameObject, "PrestigeNode");
			GameObject button = Child(node, "PrestigeButton");
			button.AddComponent<Button>();
			Child(button, "Text").AddComponent<Text>().text = "時間逆行";
			node.AddComponent<StageMenuPrestigeNodeController>()
				.Set("prestigeButton", button)
				.Set("rankingController", root.transform.Find("RankingCanvas").GetComponent<RankingController>())
				.Set("reincarnationMenuPrefab", Resources.Load(ReincarnationMenuPath + "ReincarnationMenu"))
				.Set("showTreasureOpenPrefab", Resources.Load(ReincarnationMenuPath + "ShowTreasureOpen"));
		}

		/// <summary>
		/// 見出し、説明、宝箱ストック、OK（onClickOK）とキャンセル（onClickCancel）
		/// </summary>
		static void BuildReincarnationMenu(GameObject go)
		{
			ReincarnationMenu menu = go.AddComponent<ReincarnationMenu>();
			menu.menuAnim = go.AddComponent<Animator>();
			menu._textMenuTitle = Child(go, "MenuTitle").AddComponent<Text>();
			menu._textMenuInfo = Child(go, "MenuInfo").AddComponent<Text>();
			menu._textTreasureTitle = Child(go, "TreasureTitle").AddComponent<Text>();
			menu._textTreasureInfo = Child(go, "TreasureInfo").AddComponent<Text>();
			menu.contentsFolder = Child(go, "contentsFolder");
			Child(go, "OKButton");
			Child(go, "CancelButton");
		}

		/// <summary>
		/// 落ちてきて揺れる宝箱：種類ごとのふたと箱の絵
		/// </summary>
		static void BuildShowTreasureOpen(GameObject go)
		{
			ShowTreasureOpen show = go.AddComponent<ShowTreasureOpen>();
			show.TreasureChest = Child(go, "TreasureChest");
			show.TreasureChest.AddComponent<TreasureChest>();
			show.chestAnim = show.TreasureChest.AddComponent<Animator>();
			show.chestHead = Child(show.TreasureChest, "chestHead").AddComponent<SpriteRenderer>();
			show.chestBox = Child(show.TreasureChest, "chestBox").AddComponent<SpriteRenderer>();
			show.chestHeadImages = ChestSprites("chest_head_");
			show.chestBoxImages = ChestSprites("chest_box_");
		}

		/// <summary>
		/// 宝箱ボタン（onClick）：残り時間と宝箱の絵
		/// </summary>
		static void BuildTreasure(GameObject go)
		{
			go.AddComponent<Image>();
			Treasure treasure = go.AddComponent<Treasure>();
			treasure.button = go.AddComponent<Button>();
			treasure.resultTime = Child(go, "resultTime").AddComponent<Text>();
			treasure.icon = Child(go, "icon").AddComponent<Image>();
			treasure.treasuresImage = ChestSprites("treasure_");
		}

		/// <summary>
		/// 宝箱の情報：開ける（OnOpenButton）、ダイヤで今すぐ（OnOpenNowButton）、広告で今すぐ（OnAdsButton）、閉じる（OnCloseButton）
		/// </summary>
		static void BuildTreasureInfoMenu(GameObject go)
		{
			TreasureInfoMenu info = go.AddComponent<TreasureInfoMenu>();
			info.infoText = Child(go, "InfoText").AddComponent<Text>();
			info.openButton = Child(go, "OpenButton");
			Child(info.openButton, "Text").AddComponent<Text>().text = "開ける";
			info.openNowButton = Child(go, "OpenNowButton");
			info.openNowText = Child(info.openNowButton, "OpenNowText").AddComponent<Text>();
			info.adsButton = Child(go, "AdsButton");
			Child(info.adsButton, "Text").AddComponent<Text>().text = "広告を見て今すぐ開ける";
			info.ads = go.AddComponent<ads>();
			Child(go, "CloseButton");
		}

		/// <summary>
		/// ChestType の順（銅、銀、金）の絵
		/// </summary>
		static Sprite[] ChestSprites(string prefix)
		{
			return new[] { BlankSprite(prefix + "bronze"), BlankSprite(prefix + "silver"), BlankSprite(prefix + "gold") };
		}
	}
}
