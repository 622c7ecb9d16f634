/*
 * Builds the unit screens and their card, level-up effect and character detail prefabs by making
 * named child objects, adding components and wiring them into controllers through chained Set
 * calls. RegisterUnit hands the three prefab builders and four scene builders to Engine. Three
 * scene builders then load the card and effect prefabs by the same paths the prefabs were
 * registered under. The card builder UnitNodeParts is shared by the UnitNode prefab and the
 * formation screen's member, target and join slots. UnitCommonParts adds the detail popup and
 * dialog last to the list, formation and level-up roots; the "Unit" scene gets neither.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using StandIn;
using Game.System;
using Game.Application;

namespace Play
{
	public static partial class SceneTable
	{
		const string UnitNodePrefab = "Prefabs/UI/Unit/UnitNode";
		const string CharacterFactoryPrefab = "Prefabs/UI/Unit/CharacterFactory";
		const string DetailEntityPrefab = "Prefabs/UI/CharacterDetailInfomation/CharacterDetailInfomationEntity";

		/// <summary>
		/// "Unit"（ユニットメニュー）と "UnitList" "UnitFormation" "UnitLevelUp"、
		/// ユニットカード・強化演出・キャラクター詳細のプレハブ
		/// </summary>
		static partial void RegisterUnit()
		{
			// UnitNodeParts returns the UnitNode it adds, so it is wrapped in a lambda that drops
			// the result; the two void builders below pass as method groups.
			Engine.RegisterPrefab(UnitNodePrefab, go => UnitNodeParts(go));
			Engine.RegisterPrefab(CharacterFactoryPrefab, CharacterFactoryParts);
			Engine.RegisterPrefab(DetailEntityPrefab, DetailEntityParts);

			Engine.RegisterScene("Unit", () =>
			{
				// The menu scene is only a root with UnitScene on it: no child objects and no
				// UnitCommonParts.
				new GameObject("Scene_Root").AddComponent<UnitScene>();
			});
			Engine.RegisterScene("UnitList", BuildUnitList);
			Engine.RegisterScene("UnitFormation", BuildUnitFormation);
			Engine.RegisterScene("UnitLevelUp", BuildUnitLevelUp);
		}

		/// <summary>
		/// 一覧 "Menu/UnitList"（カードのリスト）と並び替え "Menu/Sort"
		/// </summary>
		static void BuildUnitList()
		{
			var root = new GameObject("Scene_Root");
			GameObject menuObject = Child(root, "Menu");
			// The same list controller goes to both the sort controller and the menu controller,
			// so both act on one set of cards.
			UnitNodeListScrollViewController list = UnitNodeList(menuObject, "UnitList");
			GameObject sort = Child(menuObject, "Sort");
			sort.AddComponent<UnitNodeListSortController>()
				.Set("ScrollViewController", list)
				.Set("SortText", Child(sort, "SortText").AddComponent<Text>());
			root.AddComponent<UnitListScene>().Set("Menu", menuObject.AddComponent<UnitListMenuController>().Set("ScrollViewController", list));
			UnitCommonParts(root);
		}

		/// <summary>
		/// 編成：トップ "Menu/TopMenu/Party1..5"（リーダー "Leader"、メンバー "Member1..6"）、
		/// 選択 "Menu/SelectMenu"、確認 "Menu/ConfirmMenu"
		/// </summary>
		static void BuildUnitFormation()
		{
			var root = new GameObject("Scene_Root");
			GameObject scroll = Child(root, "ScrollView");
			scroll.AddComponent<ScrollRect>();
			GameObject menuObject = Child(root, "Menu");

			GameObject top = Child(menuObject, "TopMenu");
			var parties = new List<PartyNode>();
			// Five parties of six members each, named from 1: slot 2 gives "Party3" with "Member1"
			// to "Member6". These counts are literals, separate from the Constants used in
			// BattleStatusData.
			for (int slot = 0; slot < 5; slot++)
			{
				GameObject party = Child(top, "Party" + (slot + 1));
				var members = new List<UnitNode>();
				for (int i = 0; i < 6; i++)
				{
					// Each member is a full card from UnitNodeParts, so its badge, lock, set info
					// and evolution objects start hidden.
					members.Add(UnitNodeParts(Child(party, "Member" + (i + 1))));
				}
				parties.Add(party.AddComponent<PartyNode>()
					.Set("Leader", Child(party, "Leader").AddComponent<UnitNodeDetail>())
					.Set("Members", members));
			}

			GameObject select = Child(menuObject, "SelectMenu");
			var selectMenu = select.AddComponent<UnitFormationSelectMenuController>()
				.Set("TargetUnitNode", UnitNodeParts(Child(select, "TargetUnitNode")))
				.Set("ScrollViewContent", Child(select, "Content"))
				.Set("ContentBase", (GameObject)Resources.Load(UnitNodePrefab));

			GameObject confirm = Child(menuObject, "ConfirmMenu");
			var confirmMenu = confirm.AddComponent<UnitFormationConfirmMenuController>()
				.Set("TargetMemberUnit", UnitNodeParts(Child(confirm, "TargetMemberUnit")))
				.Set("JoinMemberUnit", UnitNodeParts(Child(confirm, "JoinMemberUnit")));

			GameObject veil = Child(menuObject, "VeilMask");
			// The veil starts inactive.
			veil.SetActive(false);
			var menu = menuObject.AddComponent<UnitFormationMenuController>()
				.Set("TopMenu", top.AddComponent<UnitFormationTopMenuController>().Set("PartyNodeList", parties))
				.Set("SelectMenu", selectMenu)
				.Set("ConfirmMenu", confirmMenu)
				.Set("VeilMask", veil);
			root.AddComponent<UnitFormationScene>()
				.Set("Menu", menu)
				.Set("RectStartPosition", scroll.AddComponent<uGuiScrollRectStartPosition>());
			UnitCommonParts(root);
		}

		/// <summary>
		/// 強化：対象 "Menu/TopMenu"、確認 "Menu/ConfirmMenu"（素材枠 "Consume1..10"）、
		/// 素材 "Menu/SelectMenu/UnitList"、結果 "Menu/ResultMenu"
		/// </summary>
		static void BuildUnitLevelUp()
		{
			var root = new GameObject("Scene_Root");
			GameObject menuObject = Child(root, "Menu");
			// Added before the sub-menus because the confirm menu takes a reference to it
			// (lvUpMenuCtrl); its own fields are set once the sub-menus exist.
			var menu = menuObject.AddComponent<UnitLevelUpMenuController>();

			GameObject top = Child(menuObject, "TopMenu");
			var topMenu = top.AddComponent<UnitLevelUpTopMenuController>()
				.Set("ScrollViewContent", Child(top, "Content"))
				.Set("ContentBase", (GameObject)Resources.Load(UnitNodePrefab));

			GameObject confirm = Child(menuObject, "ConfirmMenu");
			var consumeInfo = new List<UnitNodeContentUnitInfo>();
			// Ten consume slots, "Consume1" to "Consume10", in that list order.
			for (int i = 1; i <= 10; i++)
			{
				consumeInfo.Add(UnitInfoParts(Child(confirm, "Consume" + i)));
			}
			var confirmMenu = confirm.AddComponent<UnitLevelUpConfirmMenuController>()
				.Set("consumeUnitInfo", consumeInfo)
				.Set("lvUpMenuCtrl", menu);

			GameObject select = Child(menuObject, "SelectMenu");
			var selectMenu = select.AddComponent<UnitLevelUpSelectMenuController>().Set("ScrollViewController", UnitNodeList(select, "UnitList"));

			GameObject header = Child(menuObject, "Header");
			GameObject veil = Child(menuObject, "VeilMask");
			veil.SetActive(false);
			menu.Set("TopMenu", topMenu)
				.Set("ConfirmMenu", confirmMenu)
				.Set("SelectMenu", selectMenu)
				.Set("ResultMenu", Child(menuObject, "ResultMenu").AddComponent<UnitLevelUpResultMenuController>())
				.Set("Header", header)
				.Set("HeaderText", Child(header, "HeaderText").AddComponent<Text>())
				.Set("FactoryPrefab", (GameObject)Resources.Load(CharacterFactoryPrefab))
				.Set("VeilMask", veil);
			root.AddComponent<UnitLevelUpScene>().Set("Menu", menu);
			UnitCommonParts(root);
		}

		/// <summary>
		/// 各画面に共通：長押しで開くキャラクター詳細 "CharacterDetailInfo" と共通ダイアログ
		/// </summary>
		static void UnitCommonParts(GameObject root)
		{
			// Runs after each screen's own parts, so the popup and dialog come after the menu in
			// the root's children.
			Child(root, "CharacterDetailInfo").AddComponent<CharacterDetailInfomation>();
			InfoMenuCanvas(root);
		}

		/// <summary>
		/// カードを並べるリスト（カードはプレハブから作る）
		/// </summary>
		static UnitNodeListScrollViewController UnitNodeList(GameObject parent, string name)
		{
			// Cards in the list are made from the prefab registered under UnitNodePrefab, so each
			// has the parts UnitNodeParts adds.
			return Child(parent, name).AddComponent<UnitNodeListScrollViewController>()
				.Set("contentBase", (GameObject)Resources.Load(UnitNodePrefab));
		}

		/// <summary>
		/// ユニットカード：バッジ、ロック、編成情報、進化数は最初は隠れている
		/// </summary>
		static UnitNode UnitNodeParts(GameObject go)
		{
			// References are set first and the four optional objects are deactivated last;
			// children made under them are hidden with them, while the four skill sections stay
			// active.
			UnitNode node = go.AddComponent<UnitNode>();
			GameObject badge = Child(go, "UnitBadgeIcon");
			GameObject veil = Child(go, "LockVeil");
			GameObject setInfo = Child(go, "SetInfoRoot");
			GameObject evolution = Child(go, "UnitEvolutionIcon");
			node.Set("UnitBadgeIcon", badge.AddComponent<Image>())
				.Set("UnitBadgeText", Child(badge, "UnitBadgeText").AddComponent<Text>())
				.Set("LockVeil", veil.AddComponent<Image>())
				.Set("LockText", Child(veil, "LockText").AddComponent<Text>())
				.Set("SetInfoRoot", setInfo)
				.Set("SetInfoText", Child(setInfo, "SetInfoText").AddComponent<Text>())
				.Set("UnitEvolutionIcon", evolution.AddComponent<Image>())
				.Set("UnitEvolutionText", Child(evolution, "UnitEvolutionText").AddComponent<Text>());
			// The artifact section has three texts, each skill section a name and a level text.
			UnitNodeTexts(node, Child(go, "ArtifactSkillRoot"), "ArtifactNameText", "ArtifactEffect01Text", "ArtifactEffect02Text");
			UnitNodeTexts(node, Child(go, "ActiveSkillRoot"), "ActiveSkillText", "ActiveSkillLevelText");
			UnitNodeTexts(node, Child(go, "PassiveSkill01Root"), "PassiveSkill01Text", "PassiveSkill01LevelText");
			UnitNodeTexts(node, Child(go, "PassiveSkill02Root"), "PassiveSkill02Text", "PassiveSkill02LevelText");
			badge.SetActive(false);
			veil.SetActive(false);
			setInfo.SetActive(false);
			evolution.SetActive(false);
			return node;
		}

		/// <summary>
		/// カードの欄ごとのテキスト（欄と一緒に表示・非表示になる）
		/// </summary>
		static void UnitNodeTexts(UnitNode node, GameObject section, params string[] fields)
		{
			// Each field name is both the child's name under the section and the member set on the
			// card: "ActiveSkillText" under "ActiveSkillRoot" fills the card's ActiveSkillText.
			foreach (string field in fields)
			{
				node.Set(field, Child(section, field).AddComponent<Text>());
			}
		}

		/// <summary>
		/// 強化確認の素材枠（コンポーネントではない UnitNodeContentUnitInfo）
		/// </summary>
		static UnitNodeContentUnitInfo UnitInfoParts(GameObject go)
		{
			// The info is created with new and is not a component, so Set is not used and its
			// fields are written by reflection.
			var info = new UnitNodeContentUnitInfo();
			GameObject evolution = Child(go, "UnitEvolutionIcon");
			UnitInfoField(info, "UnitIcon", Child(go, "UnitIcon").AddComponent<Image>());
			UnitInfoField(info, "UnitFrame", Child(go, "UnitFrame").AddComponent<Image>());
			UnitInfoField(info, "UnitAttribute", Child(go, "UnitAttribute").AddComponent<Image>());
			UnitInfoField(info, "UnitLevelText", Child(go, "UnitLevelText").AddComponent<Text>());
			// The evolution text is a child of the evolution icon object.
			UnitInfoField(info, "UnitEvolutionIcon", evolution.AddComponent<Image>());
			UnitInfoField(info, "UnitEvolutionText", Child(evolution, "UnitEvolutionText").AddComponent<Text>());
			return info;
		}

		static void UnitInfoField(object target, string field, object value)
		{
			// Finds a public or non-public instance field by exact name; a misspelled name makes
			// GetField return null and SetValue throw.
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
		}

		/// <summary>
		/// 強化演出：カード、強化対象と素材10体のアイコン（FactoryIcon）、テロップ
		/// </summary>
		static void CharacterFactoryParts(GameObject go)
		{
			GameObject card = Child(go, "CardImage");
			card.AddComponent<SpriteRenderer>();
			// The card's SpriteRenderer is added first so GetComponent can hand it to
			// CharacterCARD3D.
			card.AddComponent<CharacterCARD3D>().card = card.GetComponent<SpriteRenderer>();
			GameObject baseIcon = FactorySprite(go, "BaseCharaIcon");
			// Flash is a child of BaseCharaIcon.
			FactorySprite(baseIcon, "Flash");
			GameObject combineIcon = FactorySprite(go, "CombineCharaIcon");
			GameObject artifactIcon = FactorySprite(go, "ArtifactIcon");
			GameObject telop = FactorySprite(go, "TelopMessage");
			var icons = new List<GameObject>();
			// "CombineCharaIcon1" to "CombineCharaIcon10", each with a FactoryIcon; they are
			// separate from the single CombineCharaIcon above.
			for (int i = 1; i <= 10; i++)
			{
				GameObject icon = FactorySprite(go, "CombineCharaIcon" + i);
				icon.AddComponent<FactoryIcon>();
				icons.Add(icon);
			}
			GameObject skip = Child(go, "SkipButton");
			go.AddComponent<CharacterFactory>()
				.Set("CardImage", card)
				.Set("CombineCharaIcons", icons)
				.Set("BaseCharaIcon", baseIcon)
				.Set("CombineCharaIcon", combineIcon)
				.Set("ArtifactIcon", artifactIcon)
				.Set("TelopMessage", telop)
				.Set("BaseCharaIconAnim", baseIcon.AddComponent<Animator>())
				.Set("CombineCharaIconAnim", combineIcon.AddComponent<Animator>())
				.Set("ArtifactIconAnim", artifactIcon.AddComponent<Animator>())
				.Set("CardImageAnim", card.AddComponent<Animator>())
				.Set("TelopMessageAnim", telop.AddComponent<Animator>())
				.Set("skipButton", skip)
				.Set("skipButtonText", Child(skip, "Text").AddComponent<Text>());
		}

		static GameObject FactorySprite(GameObject parent, string name)
		{
			// Returns the object so callers can add more components or children to it.
			GameObject go = Child(parent, name);
			go.AddComponent<SpriteRenderer>();
			return go;
		}

		/// <summary>
		/// キャラクター詳細：ページ "Page1"（名前とステータス）と "Page2"（シナリオ "Scenario1..4"）、
		/// 矢印、ページ番号、ロック／ロック解除ボタン、立ち絵（最初は閉じている）
		/// </summary>
		static void DetailEntityParts(GameObject go)
		{
			GameObject main = Child(go, "MainMenu");
			GameObject illustration = Child(go, "IllustrationMenu");
			// The illustration view is hidden until opened.
			illustration.AddComponent<RawImage>();
			illustration.SetActive(false);

			GameObject profile = Child(main, "Page1");
			GameObject scenarioPage = Child(main, "Page2");
			var scenarios = new List<ContentScenario>();
			for (int i = 1; i <= 4; i++)
			{
				GameObject scenario = Child(scenarioPage, "Scenario" + i);
				ContentScenario content = scenario.AddComponent<ContentScenario>();
				// Index 0 is the title text, index 1 the note.
				content.texts = new[] { Child(scenario, "Title").AddComponent<Text>(), Child(scenario, "Note").AddComponent<Text>() };
				scenarios.Add(content);
			}
			ContentsPage contents = main.AddComponent<ContentsPage>();
			contents.NameText = Child(profile, "NameText").AddComponent<Text>();
			contents.Status = Child(profile, "Status").AddComponent<UnitNodeDetail>();
			contents.Scenarios = scenarios.ToArray();

			CharacterDetailInfomationEntity entity = go.AddComponent<CharacterDetailInfomationEntity>();
			entity.characterDetailInfomationMainMenu = main;
			entity.characterIllustrationMenu = illustration;
			// In page order: index 0 animates Page1, index 1 Page2.
			entity.pageAnim = new[] { profile.AddComponent<Animator>(), scenarioPage.AddComponent<Animator>() };
			entity._pageArrow = Child(main, "PageArrow").AddComponent<pageArrow>();
			entity._pageCounter = Child(main, "PageCounter").AddComponent<pageCounter>();
			entity._contentsPage = contents;
			// The lock and unlock buttons are plain objects with no components added here.
			entity.LockButton = Child(main, "LockButton");
			entity.UnlockButton = Child(main, "UnlockButton");
		}
	}
}
