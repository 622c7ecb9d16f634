using System;
using UnityEngine;
using UnityEngine.UI;
using StandIn;
using Game.Application;

namespace Play
{
	public static partial class SceneTable
	{
		/// <summary>
		/// "Gacha"（GachaPortal：一覧、内容、演出、入手一覧、ラインナップ）と "PresentBox"、そのプレハブ
		/// </summary>
		static partial void RegisterGacha()
		{
			Engine.RegisterScene("Gacha", BuildGacha);
			Engine.RegisterScene("PresentBox", BuildPresentBox);
			Engine.RegisterPrefab("Prefabs/UI/Gacha/GachaContent", go => go.AddComponent<GachaContent>());
			Engine.RegisterPrefab("Prefabs/UI/Gacha/CharaICON", go => go.AddComponent<CharaICON>());
			Engine.RegisterPrefab("Prefabs/UI/PresentBox/PresentBoxNode", go => go.AddComponent<PresentBoxNode>());
		}

		static void BuildGacha()
		{
			var root = new GameObject("Scene_Root");
			GachaPortal portal = root.AddComponent<GachaPortal>();

			// 一覧（menuShop）と選んだガチャの内容（menuContent）
			GameObject menuCanvas = Child(root, "menuCanvas");
			GameObject menuShop = Child(menuCanvas, "menuShop");
			GameObject menuContent = Child(menuCanvas, "menuContent");
			menuContent.SetActive(false);
			portal.menuCanvas = menuCanvas;
			portal.menuShop = menuShop;
			portal.menuContent = menuContent;
			portal.contentsFolder = Child(menuShop, "contentsFolder");
			portal.contentSheet = Child(menuContent, "contentSheet");
			portal.diaCountText = Child(menuCanvas, "diaCountText").AddComponent<Text>();
			// textsType の順
			string[] names = Enum.GetNames(typeof(GachaPortal.textsType));
			portal.texts = new Text[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				GameObject parent = names[i] == "HeaderText" || names[i] == "FooterText" ? menuCanvas : menuContent;
				portal.texts[i] = Child(parent, names[i]).AddComponent<Text>();
			}
			portal.buyInfo = new[] { Child(menuContent, "Buy1ButtonInfo").AddComponent<Image>(), Child(menuContent, "Buy10ButtonInfo").AddComponent<Image>() };

			// 演出：タップごとにカードを開き、レアリティ、アイコンを出す
			GameObject showGacha = Child(root, "showGacha");
			showGacha.SetActive(false);
			ShowGacha show = showGacha.AddComponent<ShowGacha>();
			show.symbol = Child(showGacha, "symbol");
			show.symbolAnim = show.symbol.AddComponent<Animator>();
			show.flash = Child(showGacha, "flash");
			show.card = Child(showGacha, "card");
			show.card.AddComponent<CharacterCARD3D>();
			show.maskFrame = Child(showGacha, "maskFrame");
			show.tap = Child(showGacha, "tap");
			show.rearity = Child(showGacha, "rearity");
			show.rearity.AddComponent<Animator>();
			show.texts = new[] { Child(show.tap, "tapMessage").AddComponent<Text>(), Child(showGacha, "skipButton").AddComponent<Text>(), Child(show.rearity, "cardRearity").AddComponent<Text>() };
			show.showIcons = Child(showGacha, "showIcons");
			var icons = new GameObject[10];
			for (int i = 0; i < icons.Length; i++)
			{
				icons[i] = Child(show.showIcons, "icon" + i);
				icons[i].AddComponent<CharaICON3D>();
			}
			show.showIcons.AddComponent<showIcons>().icons = icons;

			GameObject lineup = Child(root, "lineupMenu");
			lineup.SetActive(false);
			LineupMenu lineupMenu = lineup.AddComponent<LineupMenu>();
			lineupMenu.menuAnim = lineup.AddComponent<Animator>();
			lineupMenu.contentsLineup = Child(lineup, "contentsLineup");
			lineupMenu.ratioText = Child(lineup, "ratioText").AddComponent<Text>();
			portal.lineupMenu = lineup;

			GameObject acquired = Child(root, "acquiredViewer");
			acquired.SetActive(false);
			acquired.AddComponent<AcquiredViewer>().contents = Child(acquired, "contents");
			portal.showGacha = showGacha;
			portal.acquiredViewer = acquired;

			InfoMenuCanvas(root);
		}

		static void BuildPresentBox()
		{
			var root = new GameObject("Scene_Root");
			GameObject empty = Child(root, "EmptyMessage");
			Child(empty, "Text").AddComponent<Text>().text = "受け取れるプレゼントはありません。";
			empty.SetActive(false);
			GameObject history = Child(root, "HistoryMenu");
			root.AddComponent<PresentBoxScene>()
				.Set("BG", Child(root, "BG").AddComponent<SpriteRenderer>())
				.Set("PresentList", Child(root, "PresentList"))
				.Set("EmptyMessage", empty)
				.Set("HistoryMenu", history)
				.Set("HistoryText", Child(history, "HistoryText").AddComponent<Text>())
				.Set("InfoMenu", InfoMenuCanvas(root).GetComponent<InfomationMenu>());
		}
	}
}
