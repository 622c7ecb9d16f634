/*
 * Tests of the Unit menu, each driven through TestGame from the returning player at the stage.
 * Before the first frame, each test adds characters and artifacts to the stored server data and
 * sometimes changes their fields; then it opens the Unit menu and one of its screens. It presses
 * handlers by name and checks the shown texts, the active scene and the server's Character and
 * Unit rows. Server edits must run inside the AtStage set-up, because EditServer rewrites
 * ncmb.json and resets NCMBServer before the game reads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using NCMB;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Game.Application;
using Game.Application.Common;
using Game.Application.Utility;
using Xunit;

namespace Game.Application.Tests
{
	using Main = Game.Application.Main;

	/// <summary>
	/// The Unit menu and its screens: unit list and sort, formation, level-up, character detail.
	/// </summary>
	public class UnitTests
	{
		/// <summary>
		/// Closes the shared info dialog; tests run it after a dialog before pressing anything
		/// else.
		/// </summary>
		const string Ok = "press InfoMenuCanvas/InfomationMenu.OnOkButton";
		/// <summary>
		/// Only the start of the dialog text is compared with this (StartsWith).
		/// </summary>
		const string ConnectionError = "接続エラー";

		/// <summary>
		/// The characters 2, 3, 4, 7, 9 and the materials 11, 12 added to the player on the server
		/// (object ids "c" + character id).
		/// </summary>
		static void AddCharacters(JsonObject data)
		{
			// Takes the first Player row; every added artifact and character is tied to it through
			// playerId.
			string player = (string)data["Player"][0]["objectId"];
			// For each id, an artifact "a" + id and a character "c" + id that points at it are
			// added, so 11 and 12 become character rows too.
			foreach (int id in new[] { 2, 3, 4, 7, 9, 11, 12 })
			{
				// Each added artifact starts at level 1 with 0 exp, skill 1 and both coefficients
				// 1.0; tests change a9 and a2 to make the amulet orders differ.
				data["Artifact"].AsArray().Add(new JsonObject { ["objectId"] = "a" + id, ["playerId"] = player, ["level"] = 1, ["exp"] = 0,
					["atf_skill_id"] = 1, ["atf_skill1_coef"] = 1.0, ["atf_skill2_coef"] = 1.0 });
				// Each added character starts at level 0 with 0 exp, unlocked, with three skill
				// levels of 0.
				data["Character"].AsArray().Add(new JsonObject { ["objectId"] = "c" + id, ["playerId"] = player, ["char_id"] = id, ["artifactId"] = "a" + id,
					["exp"] = 0, ["level"] = 0, ["evolution"] = 0, ["prestige"] = 0, ["lock"] = false, ["skillLevel"] = new JsonArray(0, 0, 0) });
			}
		}

		/// <summary>The returning player, with the added characters, in the Unit menu opened from the home menu.</summary>
		static TestGame InUnitMenu(Action<JsonObject> editServer = null)
		{
			// The set-up runs after the start but before the first frame, so the game loads the
			// edited data. AddCharacters goes first so that editServer can change the rows it
			// added.
			TestGame game = TestGame.AtStage(start =>
			{
				start.EditServer(AddCharacters);
				if (editServer != null)
				{
					start.EditServer(editServer);
				}
			});
			// Opens the common menu and then the Unit button; the wait lets the Unit scene load
			// before its name is checked.
			game.Run("press TopMenuCanvas/CommonMenuController.Open", "press MainMenuController.OnUnitButton", "wait 1");
			Assert.Equal("Unit", TestGame.ActiveScene());
			return game;
		}

		/// <summary>
		/// handler names a UnitScene method, and scene is the name the active scene must then have.
		/// </summary>
		static TestGame InScreen(string handler, string scene, Action<JsonObject> editServer = null)
		{
			TestGame game = InUnitMenu(editServer);
			game.Run("press UnitScene." + handler, "wait 1.5");
			Assert.Equal(scene, TestGame.ActiveScene());
			return game;
		}

		/// <summary>The active unit cards under that object, in their shown order.</summary>
		static List<UnitNode> Cards(string parent)
		{
			// GetComponentsInChildren leaves out inactive cards by default and returns the rest in
			// hierarchy order, which is the order they are shown in.
			return GameObject.Find(parent).GetComponentsInChildren<UnitNode>().ToList();
		}

		static UnitNode Card(string parent, string objectId)
		{
			// Single fails the test when no card, or more than one, has that object id.
			return Cards(parent).Single(n => n.GetUnitData().ObjectID == objectId);
		}

		static string CardText(UnitNode card, string path)
		{
			// Returns null when the text object is hidden, so tests can check that a badge or lock
			// label is not shown with Assert.Null.
			Transform t = card.transform.Find(path);
			return t.gameObject.activeInHierarchy ? t.GetComponent<Text>().text : null;
		}

		static NCMBObject Character(string objectId)
		{
			// SingleOrDefault gives null once the row is deleted, as happens to materials used up
			// by a level-up.
			return NCMBServer.Rows("Character").SingleOrDefault(r => r.ObjectId == objectId);
		}

		static object Slot(int party, int place)
		{
			// The Unit table holds a single row; its field "slot" + party is an ArrayList of
			// object ids, with "" for an empty place. Party and place both count from 0 and place
			// 0 is the leader: Slot(1, 0) is Party2's leader and Slot(0, 2) is Party1's Member2.
			return ((global::System.Collections.ArrayList)NCMBServer.Rows("Unit").Single()["slot" + party])[place];
		}

		static string Dialog()
		{
			return TestGame.Text("InfoMenuCanvas/Dialog/MessageText");
		}

		static void SetCharacter(JsonObject data, string objectId, string field, JsonNode value)
		{
			// Sets one field of the stored character row with that object id.
			data["Character"].AsArray().Single(r => (string)r["objectId"] == objectId)[field] = value;
		}

		/// <summary>
		/// Each order sorts by its key (rarity, attack, boost rate, power-up level, amulet rarity,
		/// amulet effect, amulet level); equal keys keep the older unit first.
		/// </summary>
		[Fact]
		public void UnitList_ShowsEveryUnitCyclesTheFourteenOrdersAndLeaves()
		{
			// c9: UR, attack 80, boost 0, amulet N at level 5; c2: N, attack 13, boost 30, amulet UR at level 1
			TestGame game = InScreen("OnUnitListButton", "UnitList", data =>
			{
				// c2 gets level 3 and 300 exp, a9 gets level 5, and a2 gets skill 4 with
				// coefficient 2.0, so that c9 and c2 differ in every sort key.
				SetCharacter(data, "c2", "level", 3);
				SetCharacter(data, "c2", "exp", 300);
				JsonArray artifacts = data["Artifact"].AsArray();
				artifacts.Single(r => (string)r["objectId"] == "a9")["level"] = 5;
				JsonNode a2 = artifacts.Single(r => (string)r["objectId"] == "a2");
				a2["atf_skill_id"] = 4;
				a2["atf_skill1_coef"] = 2.0;
			});
			// Eight cards: the seven added rows and the one the saved game already had.
			Assert.Equal(8, Cards("Menu/UnitList").Count);
			Assert.Equal(RarityType.UR, Cards("Menu/UnitList")[0].GetUnitData().Rarity);
			Assert.Equal("レアリティ降順", TestGame.Text("Sort/SortText"));

			var labels = new List<string>();
			string c9First = "";
			// Fourteen presses go through every order and back to the first. After each press the
			// label is kept, along with whether c9 is shown before c2.
			for (int i = 0; i < 14; i++)
			{
				game.Run("press UnitNodeListSortController.OnPushSortButton");
				labels.Add(TestGame.Text("Sort/SortText"));
				List<string> ids = Cards("Menu/UnitList").Select(n => n.GetUnitData().ObjectID).ToList();
				// For example, the first press gives rarity ascending, which puts the N character
				// c2 before the UR c9 and adds "2".
				c9First += ids.IndexOf("c9") < ids.IndexOf("c2") ? "9" : "2";
				if (i == 0)
				{
					Assert.Equal(RarityType.N, Cards("Menu/UnitList")[0].GetUnitData().Rarity);
				}
			}
			// Position i is the order after press i + 1; the last "9" is rarity descending again,
			// with the UR c9 first.
			Assert.Equal("29229292992929", c9First);
			Assert.Equal("レアリティ昇順", labels[0]);
			Assert.Equal(14, labels.Distinct().Count());
			Assert.Equal("レアリティ降順", labels[13]);
			List<UnitData> shown = Cards("Menu/UnitList").Select(n => n.GetUnitData()).ToList();
			// OrderByDescending is stable and ThenBy breaks ties on UID, so this holds only if
			// equal rarities are shown lowest UID first.
			Assert.Equal(shown.OrderByDescending(u => u.Rarity).ThenBy(u => u.UID), shown);

			// Back unloads the UnitList scene and returns to Unit; the Battle button on the list
			// goes straight to the stage.
			game.Run("press UnitListMenuController.OnBackButton", "wait 1");
			Assert.Equal("Unit", TestGame.ActiveScene());
			Assert.Contains("[scene] unloaded UnitList", game.Log);
			game.Run("press UnitScene.OnUnitListButton", "wait 1.5", "press UnitListMenuController.OnBattleButton", "wait 1");
			Assert.Equal("Stage", TestGame.ActiveScene());
		}

		[Fact]
		public void Formation_PicksALeaderAndAMemberAndLeavingSavesTheDeckForTheStage()
		{
			// Party1's leader is the saved game's own character.
			TestGame game = InScreen("OnFormationButton", "UnitFormation");
			Assert.Equal("アリス", TestGame.Text("Party1/Leader/TitleText"));

			game.Run("press Party2/PartyNode.OnPushLeader", "wait 0.5");
			Assert.Equal("入れ替えるキャラクターを選択して下さい。", TestGame.Text("Menu/HeaderText"));
			// Cards in the select list are found by object id and pressed directly, because they
			// have no fixed object path.
			Card("SelectMenu/Content", "c9").OnPushUnitIcon();
			game.Run("press UnitFormationConfirmMenuController.OnPushButtonOK");
			Assert.Equal("ガイア", TestGame.Text("Party2/Leader/TitleText"));

			game.Run("press Party1/Member1/UnitNode.OnPushUnitIcon", "wait 0.5");
			Card("SelectMenu/Content", "c4").OnPushUnitIcon();
			game.Run("press UnitFormationConfirmMenuController.OnPushButtonOK");
			Assert.Equal("カグラ", TestGame.Text("Party1/Member1/TitleText"));

			// Leaving through Battle saves the deck; Slot then reads the stored Unit row, not the
			// screen.
			game.Run("press UnitFormationMenuController.OnBattleButton", "wait 1");
			Assert.Equal("Stage", TestGame.ActiveScene());
			Assert.Equal("c9", Slot(1, 0));
			Assert.Equal("c4", Slot(0, 1));
			// the stage's next support to unlock is the new member
			Assert.Equal(Path.GetFileName(PathGenerator.GetUnitIconImagePathForPlayable(4)), GameObject.Find("SupportInfo/faceImage").GetComponent<Image>().sprite.name);
		}

		/// <summary>
		/// The select list offers only the free playable units; picking the unit already in a slot
		/// empties it, except the leader of slot 1.
		/// </summary>
		[Fact]
		public void Formation_DeckChangeRules()
		{
			TestGame game = InScreen("OnFormationButton", "UnitFormation");
			// The leader is read before the removal attempt so the test can show it is unchanged
			// afterwards.
			int leader = Main.Registry.Deck.Data.Alliance[0].LeaderID;
			game.Run("press Party1/PartyNode.OnPushLeader", "wait 0.5");
			// Only the five added playable characters are offered: neither the materials 11 and 12
			// nor the leader already in the deck appear. The ids are sorted first because the
			// shown order is not under test here.
			Assert.Equal(new[] { "c2", "c3", "c4", "c7", "c9" }, Cards("SelectMenu/Content").Select(n => n.GetUnitData().ObjectID).OrderBy(id => id));
			// TargetUnitNode is the unit already in the slot, and picking it asks to empty that
			// slot.
			game.Run("press SelectMenu/TargetUnitNode/UnitNode.OnPushUnitIcon", "press UnitFormationConfirmMenuController.OnPushButtonOK");
			Assert.Contains("スロットNo1に登録されているメインキャラクターは外す事が出来ません。", Dialog());
			Assert.Equal(leader, Main.Registry.Deck.Data.Alliance[0].LeaderID);

			// Closes the dialog, cancels the confirm and backs out of the select list before
			// trying Party2.
			game.Run(Ok, "press UnitFormationConfirmMenuController.OnPushButtonCancel", "press UnitFormationMenuController.OnBackButton");
			game.Run("press Party2/PartyNode.OnPushLeader", "wait 0.5");
			Card("SelectMenu/Content", "c2").OnPushUnitIcon();
			game.Run("press UnitFormationConfirmMenuController.OnPushButtonOK");
			Assert.Equal("ミズハ", TestGame.Text("Party2/Leader/TitleText"));
			// Picking Party2's own leader again empties the slot: the title shows 未設定 and LeaderID
			// becomes 0.
			game.Run("press Party2/PartyNode.OnPushLeader", "wait 0.5", "press SelectMenu/TargetUnitNode/UnitNode.OnPushUnitIcon", "press UnitFormationConfirmMenuController.OnPushButtonOK");
			Assert.Equal("未設定", TestGame.Text("Party2/Leader/TitleText"));
			Assert.Equal(0, Main.Registry.Deck.Data.Alliance[1].LeaderID);
		}

		[Fact]
		public void Formation_AFailedSaveKeepsTheScreenAndBackSavesLater()
		{
			TestGame game = InScreen("OnFormationButton", "UnitFormation");
			game.Run("press Party1/Member2/UnitNode.OnPushUnitIcon", "wait 0.5");
			Card("SelectMenu/Content", "c3").OnPushUnitIcon();
			game.Run("press UnitFormationConfirmMenuController.OnPushButtonOK");
			// The network is cut only for the save made when leaving, after the change is
			// confirmed on screen.
			Engine.NetworkReachable = false;
			game.Run("press UnitFormationMenuController.OnBackButton", "wait 1");
			// The failed save keeps the UnitFormation scene and removes the veil so the screen
			// takes input again; the server slot stays empty.
			Assert.StartsWith(ConnectionError, Dialog());
			Assert.Equal("UnitFormation", TestGame.ActiveScene());
			Assert.Null(GameObject.Find("Menu/VeilMask"));
			Assert.Equal("", Slot(0, 2));

			Engine.NetworkReachable = true;
			// After the dialog, Back saves again and this time stores c3 in Party1's place 2.
			game.Run(Ok, "press UnitFormationMenuController.OnBackButton", "wait 1");
			Assert.Equal("Unit", TestGame.ActiveScene());
			Assert.Equal("c3", Slot(0, 2));
			game.Run("press UnitScene.OnBackButton", "wait 1");
			Assert.Equal("Stage", TestGame.ActiveScene());
		}

		/// <summary>Chooses the target and the materials and confirms.</summary>
		static void PowerUp(TestGame game, string target, params string[] materials)
		{
			// The target is chosen from the top list and the materials from the select list, in
			// the order given. With no materials, the final OK shows a dialog instead of powering
			// up.
			Card("TopMenu/Content", target).OnPushUnitIcon();
			game.Run("press UnitLevelUpConfirmMenuController.OnPushUnitSelectButton", "wait 0.5");
			foreach (string id in materials)
			{
				Card("SelectMenu/UnitList", id).OnPushUnitIcon();
			}
			game.Run("press UnitLevelUpSelectMenuController.OnPushOkButton", "press UnitLevelUpConfirmMenuController.OnPushButtonOK");
		}

		[Fact]
		public void LevelUp_FeedsMaterialsAndShowsTheResult()
		{
			TestGame game = InScreen("OnLevelUpButton", "UnitLevelUp");
			PowerUp(game, "c2", "c3", "c11");
			game.Run("wait 1");
			// 100 exp from an N character, 300 from the N material: boost level 4
			Assert.Equal(400L, Convert.ToInt64(Character("c2")["exp"]));
			// 400 exp gives power-up level 4.
			Assert.Equal(4L, Convert.ToInt64(Character("c2")["level"]));
			// Consumed units are deleted both from the server and from the local unit list.
			Assert.Null(Character("c3"));
			Assert.Null(Character("c11"));
			Assert.DoesNotContain(Main.Registry.UnitData.UnitList, u => u.ObjectID == "c3" || u.ObjectID == "c11");
			// DamageBoost follows the stored level.
			Assert.Equal(4, Main.Registry.UnitData.GetUnitData("c2").DamageBoost);

			// the effect ends with a touch, then the result
			game.Run("wait 12", "tap 375 667", "wait 1");
			// The result screen repeats the gained exp and the gained boost levels.
			Assert.Equal("+400経験値を獲得しました。", TestGame.Text("ResultMenu/ExpText"));
			Assert.Equal("+4強化しました。", TestGame.Text("ResultMenu/LevelUpText"));
			Assert.Equal("+4", TestGame.Text("ResultMenu/AddBoostText"));
		}

		[Fact]
		public void LevelUp_AsksForAMaterialAndRefusesAUnitAtItsLimit()
		{
			// character 4 (R) at its limit of 20
			TestGame game = InScreen("OnLevelUpButton", "UnitLevelUp", data => SetCharacter(data, "c4", "level", 20));
			// No materials are given, so the confirm is refused and the exp is unchanged.
			PowerUp(game, "c2");
			Assert.Equal("一つ以上消費するキャラクターを選択して下さい。", Dialog());
			Assert.Equal(0L, Convert.ToInt64(Character("c2")["exp"]));

			// Tapping the unit at its limit shows the limit dialog, and the header stays on
			// choosing a target.
			game.Run(Ok, "press UnitLevelUpMenuController.OnBackButton");
			Card("TopMenu/Content", "c4").OnPushUnitIcon();
			Assert.Contains("強化の上限に達しています。", Dialog());
			Assert.Equal("強化するキャラクターを選択して下さい。", TestGame.Text("Header/HeaderText"));
		}

		/// <summary>
		/// Exp past the limit is warned of even with no rare material, and the level stops at
		/// the limit (10 for an N character) while the server keeps the exp.
		/// </summary>
		[Fact]
		public void LevelUp_WarnsOfExpPastTheLimitAndStopsAtIt()
		{
			TestGame game = InScreen("OnLevelUpButton", "UnitLevelUp", data =>
			{
				// c2 is N at level 9 with 900 exp. 100 more exp reaches the limit (900 + 100 =
				// 1000), and the materials give 400, so 1300 is stored while the level stops at
				// 10.
				SetCharacter(data, "c2", "exp", 900);
				SetCharacter(data, "c2", "level", 9);
			});
			PowerUp(game, "c2", "c3", "c11");
			Assert.Contains("上限まで：100\n獲得経験値：400", Dialog());
			game.Run(Ok, "wait 1");
			Assert.Equal(1300L, Convert.ToInt64(Character("c2")["exp"]));
			UnitData unit = Main.Registry.UnitData.GetUnitData("c2");
			Assert.Equal(10, unit.DamageBoost);
			Assert.Equal(1300f, unit.UnitExp);
		}

		/// <summary>
		/// Up to ten materials; locked units and party members are refused; tapping a chosen one
		/// again takes it out and renumbers the rest.
		/// </summary>
		[Fact]
		public void LevelUp_MaterialSelectionRules()
		{
			// Ten extra units, m0 to m9, each a copy of the N character c3.
			string[] extra = Enumerable.Range(0, 10).Select(i => "m" + i).ToArray();
			TestGame game = InScreen("OnLevelUpButton", "UnitLevelUp", data =>
			{
				SetCharacter(data, "c7", "lock", true);
				foreach (string id in extra)
				{
					// The copy is made through a JSON string because a JsonNode that already has a
					// parent cannot be added to a second array.
					JsonNode copy = JsonNode.Parse(data["Character"].AsArray().Single(r => (string)r["objectId"] == "c3").ToJsonString());
					copy["objectId"] = id;
					data["Character"].AsArray().Add(copy);
				}
			});
			Card("TopMenu/Content", "c2").OnPushUnitIcon();
			game.Run("press UnitLevelUpConfirmMenuController.OnPushUnitSelectButton", "wait 0.5");
			// alice is the object id of Party1's leader; as a party member her card is labelled
			// "Unit".
			string alice = Main.Registry.UnitData.GetUnitData(Main.Registry.Deck.Data.Alliance[0].LeaderID).ObjectID;
			Assert.Equal("Lock", CardText(Card("SelectMenu/UnitList", "c7"), "LockVeil/LockText"));
			Assert.Equal("Unit", CardText(Card("SelectMenu/UnitList", alice), "LockVeil/LockText"));

			// c7 (locked) and alice (in a party) are refused, and m0 to m9 fill all ten places.
			// The first c4 is refused because the list is full. Tapping m0 again takes it out and
			// moves m1 to 1, so the last c4 becomes 10.
			foreach (string id in new[] { "c7", alice }.Concat(extra).Concat(new[] { "c4", "m0", "c4" }))
			{
				Card("SelectMenu/UnitList", id).OnPushUnitIcon();
			}
			var badges = Cards("SelectMenu/UnitList").Where(n => CardText(n, "UnitBadgeIcon/UnitBadgeText") != null)
				.ToDictionary(n => n.GetUnitData().ObjectID, n => CardText(n, "UnitBadgeIcon/UnitBadgeText"));
			Assert.Equal(10, badges.Count);
			Assert.Equal("1", badges["m1"]);
			Assert.Equal("10", badges["c4"]);
			game.Run("press UnitLevelUpSelectMenuController.OnPushOkButton");
			// nine N characters (100 each) and an R one (200)
			Assert.Equal("1100", TestGame.Text("ConfirmMenu/ExpText"));
		}

		[Fact]
		public void Detail_FlipsPagesLocksAndPlaysAnOpenScenario()
		{
			// The character detail opens on a long press of a card in the level-up select list.
			TestGame game = InScreen("OnLevelUpButton", "UnitLevelUp");
			Card("TopMenu/Content", "c2").OnPushUnitIcon();
			game.Run("press UnitLevelUpConfirmMenuController.OnPushUnitSelectButton", "wait 0.5");
			UnitNode card = Card("SelectMenu/UnitList", "c7");
			card.OnLongPressUnitIcon();
			game.Run("wait 0.5");
			Assert.Equal("ホムラ", TestGame.Text("Page1/NameText"));
			Assert.Equal("1", TestGame.Text("PageCounter/CounterText"));
			game.Run("press CharacterDetailInfomationEntity.onClickRIGHT", "wait 0.5");
			Assert.Equal("2", TestGame.Text("PageCounter/CounterText"));
			// On the last page the right arrow is hidden.
			Assert.Null(GameObject.Find("PageArrow/RightArrow"));
			// pressing on past the last page leaves touch input on
			game.Run("press CharacterDetailInfomationEntity.onClickRIGHT", "wait 0.5");
			Assert.NotNull(GameObject.Find("EventSystem"));

			// Lock and unlock change both the stored lock flag and the card's lock label at once.
			game.Run("press CharacterDetailInfomationEntity.onClickLockButton", "wait 0.5");
			Assert.True((bool)Character("c7")["lock"]);
			Assert.Equal("Lock", CardText(card, "LockVeil/LockText"));
			game.Run("press CharacterDetailInfomationEntity.onClickUnlockButton", "wait 0.5");
			Assert.False((bool)Character("c7")["lock"]);
			Assert.Null(CardText(card, "LockVeil/LockText"));

			// Scenario 2 shows its opening rule instead of a button.
			Assert.Equal("進化1回でシナリオ開放", TestGame.Text("Scenario2/Note"));
			Assert.Null(GameObject.Find("Scenario2/Button"));
			game.Run("press Scenario1/ContentScenario.onClick");
			// Playing scenario 1 ends with ch0007_01 and returns to UnitLevelUp with the same
			// detail still showing.
			Assert.True(game.WaitFor("[scenario] end ch0007_01"));
			game.Run("wait 1");
			Assert.Equal("UnitLevelUp", TestGame.ActiveScene());
			Assert.Equal("ホムラ", TestGame.Text("Page1/NameText"));
		}
	}
}
