using System;
using System.Linq;
using System.Text.RegularExpressions;
using NCMB;
using StandIn;
using Game.Application;
using Game.Application.Common;
using Game.System;
using Xunit;

namespace Game.Application.Tests
{
	/// <summary>
	/// The gacha (scene "Gacha", from the stage menu) and the present box (scene "PresentBox", from the home menu).
	/// </summary>
	public class GachaTests
	{
		const string Ok = "press InfoMenuCanvas/InfomationMenu.OnOkButton";
		const string StageLoaded = "[scene] loaded Stage";

		static NCMBObject Player()
		{
			// Single throws unless there is exactly one Player row, so every helper here assumes
			// one player.
			return NCMBServer.Rows("Player").Single();
		}

		/// <summary>
		/// The played game (1 unit, 300 diamonds in the box) started again with these diamonds on the
		/// server (and other server changes), at the stage.
		/// </summary>
		static TestGame AtStage(int freeDiamond, Action edit = null)
		{
			return TestGame.AtStage(game =>
			{
				Player()["freeDiamond"] = freeDiamond;
				edit?.Invoke();
				// Saved after every edit so that the restarted game reads the changed rows.
				NCMBServer.Save();
			});
		}

		/// <summary>A copy of the first row of the class, with these fields changed.</summary>
		static NCMBObject AddRow(string className, params (string key, object value)[] fields)
		{
			// The GUID's "N" form is 32 hex digits without dashes, and the first 16 of them become
			// the id.
			var row = new NCMBObject(className) { ObjectId = Guid.NewGuid().ToString("N").Substring(0, 16) };
			foreach (string date in new[] { "CreateDate", "UpdateDate" })
			{
				// Both dates are set to now, so the new row reads as just created.
				typeof(NCMBObject).GetProperty(date).SetValue(row, DateTime.UtcNow);
			}
			// The row copies every field of row 0, so the class must already hold at least one row
			// or the index throws.
			foreach (var pair in NCMBServer.Rows(className)[0].estimatedData)
			{
				row[pair.Key] = pair.Value;
			}
			// The named fields are applied last, so they override the copied values.
			foreach (var (key, value) in fields)
			{
				row[key] = value;
			}
			NCMBServer.Rows(className).Add(row);
			return row;
		}

		/// <summary>Opens the gacha screen from the stage menu and the first gacha's sheet.</summary>
		static void OpenGacha(TestGame game)
		{
			game.Run("press StageMenuController.OnGachaButton");
			Assert.True(game.WaitFor("GachaContent(Clone)"));
			game.Run("press GachaContent.onClick", "wait 0.5");
		}

		static int Count(string text, string part)
		{
			// Escaping makes brackets and parentheses, as in "[PresentBoxNode]" or "(Clone)",
			// match literally; the count is of non-overlapping matches.
			return Regex.Matches(text, Regex.Escape(part)).Count;
		}

		static int Characters()
		{
			return NCMBServer.Rows("Character").Count(c => (string)c["playerId"] == Player().ObjectId);
		}

		[Fact]
		public void Gacha_TenDrawsRevealEachCardAndAddTheUnits()
		{
			var game = AtStage(3300);
			OpenGacha(game);
			Assert.Contains("diaCountText text=\"3300\"", game.Screen());
			game.Run("press GachaPortal.onClickBuy10Button");
			// Ten draws cost 3000, and the dialog shows that price next to the 3300 held.
			Assert.Contains("[dialog] スタートダッシュガチャを利用します。 よろしいですか？ １０回ガチャ：3000ダイヤ 所持ダイヤ：3300ダイヤ", game.Log);
			game.Run(Ok, "wait 0.5");

			// Indexed by the rarity's integer value; indices 0 and 1 give empty text.
			var rarityText = new[] { "", "", "レアＧＥＴ！", "スーパーレアＧＥＴ！", "ウルトラレアＧＥＴ！" };
			for (int i = 1; i <= 10; i++)
			{
				int logged = game.Log.Length;
				game.Run("press ShowGacha.onClickTap", "wait 1.2");
				// The player already owns the unit at index 0, so the i-th revealed card is
				// UnitList[i]. An ID of 9 prints as "0009".
				UnitData unit = Main.Registry.UnitData.UnitList[i];
				string id = unit.ID.ToString("0000");
				Assert.Contains("cardRearity text=\"" + rarityText[(int)unit.Rarity] + "\"", game.Screen());
				Assert.Contains("icon sprite=ICON_CH_GROW_" + id, game.Screen());
				// Only the log written since this tap is searched, so each card's sounds are
				// checked on their own.
				string heard = game.Log.Substring(logged);
				// Rarities below SR share the R sound, while an SR card plays SE_GACHA_SR_0001.
				Assert.Contains("[audio] play SE_GACHA_" + (unit.Rarity < RarityType.SR ? "R" : unit.Rarity.ToString()) + "_0001", heard);
				Assert.Contains("[audio] play CH" + id + "_voice_gacha_01", heard);
			}
			game.Run("press ShowGacha.onClickTap", "wait 0.5");
			Assert.Equal(10, Count(game.Screen(), "CharaICON(Clone)"));
			game.Run("press AcquiredViewer.onClickClose", "wait 0.5");

			// 1 + 10 = 11 units, and 3300 − 3000 = 300 free diamonds are left; the server holds
			// the count as a long.
			Assert.Equal(11, Main.Registry.UnitData.UnitList.Count);
			Assert.Equal(11, Characters());
			Assert.Equal(300L, Player()["freeDiamond"]);
			Assert.Contains("diaCountText text=\"300\"", game.Screen());
			Assert.Contains("Buy10Button_price", game.Screen());
		}

		[Fact]
		public void Gacha_LineupShowsTheRatesAndEachCharacterOfTheTable()
		{
			var game = AtStage(10);
			OpenGacha(game);
			game.Run("press GachaPortal.onClickLineupButton", "wait 0.5");
			Assert.Contains("ratioText text=\"UR:2% SR:8% R:30%\"", game.Screen());
			Assert.Equal(10, Count(game.Screen(), "CharaICON(Clone)"));

			// The wait covers the lineup menu's closing before its absence is checked.
			game.Run("press LineupMenu.onClickClose", "wait 1.5");
			Assert.DoesNotContain("lineupMenu", game.Screen());
		}

		[Fact]
		public void GachaList_ShowsOnlyRunningGachasThisAppVersionCanUse()
		{
			var game = AtStage(10, () =>
			{
				// banner_new requires 1.0.1 and stays hidden, banner_old at 0.9.0 shows, and
				// banner_soon starts five hours from now and stays hidden.
				AddRow("GachaSchedule", ("banner", "banner_new"), ("appVersion", "1.0.1"));
				AddRow("GachaSchedule", ("banner", "banner_old"), ("appVersion", "0.9.0"));
				AddRow("GachaSchedule", ("banner", "banner_soon"), ("startDate", DateTime.UtcNow.AddHours(5)));
			});
			game.Run("press StageMenuController.OnGachaButton");
			Assert.True(game.WaitFor("GachaContent(Clone)"));

			string screen = game.Screen();
			Assert.Contains("image=banner_001", screen);
			Assert.Contains("image=banner_old", screen);
			Assert.DoesNotContain("banner_new", screen);
			Assert.DoesNotContain("banner_soon", screen);
			Assert.DoesNotContain("banner_000", screen);
		}

		[Fact]
		public void DiamondSpending_FreeDiamondsGoFirstAndTooFewAreRefused()
		{
			var game = AtStage(200, () => Player()["diamondGooglePlay"] = 200);
			OpenGacha(game);
			// One draw costs 300: the 200 free diamonds go first, then 100 of the 200 paid ones,
			// which leaves 100 in total.
			game.Run("press GachaPortal.onClickBuy1Button", Ok, "wait 0.5", "press ShowGacha.onClickSkip", "wait 0.5", "press AcquiredViewer.onClickClose", "wait 0.5");
			Assert.Equal(0L, Player()["freeDiamond"]);
			Assert.Equal(100L, Player()["diamondGooglePlay"]);
			Assert.Equal(100, Main.Registry.UserInfo.GetDiamondTotal());

			// The next draw needs 300 with only 100 held, so it is refused; the character count
			// and the paid diamonds stay unchanged.
			game.Run("press GachaPortal.onClickBuy1Button", Ok, "wait 0.5");
			Assert.Contains("[dialog] ダイヤ ダイヤが不足しています。", game.Log);
			Assert.Equal(2, Characters());
			Assert.Equal(100L, Player()["diamondGooglePlay"]);
		}

		[Fact]
		public void UnitLimit_OverflowGoesToThePresentBoxAndAFullListRefusesTheDraw()
		{
			var game = AtStage(3000);
			// 198 added rows plus the one owned unit make 199. The ten-draw then brings the list
			// to 200, and the other 9 go to the present box.
			for (int i = 0; i < 198; i++)
			{
				AddRow("Character");
			}
			NCMBServer.Save();
			OpenGacha(game);
			game.Run("press GachaPortal.onClickBuy10Button", Ok, "wait 0.5", "press ShowGacha.onClickSkip", "wait 0.5", "press AcquiredViewer.onClickClose", "wait 0.5");
			Assert.Contains("[dialog] キャラクターの所持上限数を超えた分は プレゼントＢＯＸに送りました。", game.Log);
			Assert.Equal(200, Characters());
			Assert.Equal(9, NCMBServer.Rows("Present").Count(p => (string)p["item"] == "character"));

			// After the restart the player owns 200, so a single draw is refused before its
			// confirm dialog, which would contain "１回ガチャ", ever appears.
			game.Restart();
			Assert.True(game.WaitFor(StageLoaded));
			OpenGacha(game);
			game.Run("press GachaPortal.onClickBuy1Button");
			Assert.Contains("[dialog] キャラクターの所持上限を超えるため開けません。", game.Log);
			Assert.DoesNotContain("１回ガチャ", game.Log);
		}

		[Fact]
		public void Gacha_EndedWhileOpenIsRefused()
		{
			var game = AtStage(300);
			OpenGacha(game);
			// Moving server time past the gacha's end after the sheet has opened makes the
			// purchase fail, so no character is added and no diamond is spent.
			SingletonMonoBehaviour<ServerTime>.Instance.SetServerTime(new DateTime(2100, 1, 1));
			game.Run("press GachaPortal.onClickBuy1Button", Ok, "wait 0.5");
			Assert.Contains("[dialog] このガチャは現在利用できません。", game.Log);
			Assert.Equal(1, Characters());
			Assert.Equal(300L, Player()["freeDiamond"]);
		}

		[Fact]
		public void Gacha_ScheduleFailureShowsTheConnectionErrorAndGoesBackUntilTheNextVisit()
		{
			var game = AtStage(10);
			// With the network unreachable the schedule fetch fails, the connection error appears,
			// and confirming it returns to Stage.
			Engine.NetworkReachable = false;
			game.Run("press StageMenuController.OnGachaButton");
			Assert.True(game.WaitFor("[dialog] 接続エラー"));
			game.Run(Ok, "wait 2");
			Assert.Contains("scene Stage (active)", game.Screen());
			Assert.DoesNotContain("GachaPortal", game.Screen());

			// the next visit asks again
			Engine.NetworkReachable = true;
			game.Run("press StageMenuController.OnGachaButton");
			Assert.True(game.WaitFor("GachaContent(Clone)"));
		}

		/// <summary>Opens the present box from the home menu.</summary>
		static void OpenPresentBox(TestGame game)
		{
			game.Run("press TopMenuCanvas/CommonMenuController.Open", "press MainMenuController.OnPresentBoxButton");
			Assert.True(game.WaitFor("PresentBoxScene"));
			game.Run("wait 0.5");
		}

		[Fact]
		public void PresentBox_ReceivesOneAndAllIntoTheHistoryUntilNothingIsLeft()
		{
			var game = AtStage(10, () =>
			{
				NCMBObject schedule = AddRow("PresentSchedule", ("title", "キャラクター"), ("item", "character"), ("num", 1), ("char_id", 9));
				schedule.ObjectId = "presentSchedul02";
			});
			OpenPresentBox(game);
			// Two presents are listed: the 300-diamond starting gift and the character added from
			// the schedule.
			Assert.Equal(2, Count(game.Screen(), "[PresentBoxNode]"));
			Assert.Contains("ダイヤ300個\\nゲーム開始記念プレゼント", game.Screen());

			// the newest (the character) is listed first
			game.Run("press PresentBoxNode.OnReceiveButton", "wait 0.5", Ok);
			Assert.Equal(2, Characters());
			// The received character becomes the second unit, after the starting one.
			Assert.Equal(9, Main.Registry.UnitData.UnitList[1].ID);
			Assert.Equal(1, Count(game.Screen(), "[PresentBoxNode]"));

			game.Run("press PresentBoxScene.OnReceiveAllButton", "wait 0.5", Ok);
			// 10 held + 300 received = 310.
			Assert.Equal(310, Main.Registry.UserInfo.GetDiamondTotal());
			Assert.Equal(0, Count(game.Screen(), "[PresentBoxNode]"));
			Assert.Contains("受け取れるプレゼントはありません。", game.Screen());
			game.Run("press PresentBoxScene.OnReceiveAllButton");
			Assert.Contains("[dialog] 受け取れるプレゼントはありません。", game.Log);
			game.Run(Ok);

			game.Run("press PresentBoxScene.OnHistoryButton", "wait 0.5");
			// The history lists the character line first, then the diamonds; the dump shows the
			// line break as a literal backslash-n.
			Assert.Matches("HistoryText text=\".*キャラクター.*\\\\n.*ダイヤ300個 ゲーム開始記念プレゼント\"", game.Screen());

			game.Run("press PresentBoxScene.OnBattleButton", "wait 1.5");
			Assert.Contains("scene Stage (active)", game.Screen());
		}

		[Fact]
		public void Presents_AReceivedSchedulePresentIsNotGivenAgain()
		{
			var game = AtStage(10);
			OpenPresentBox(game);
			game.Run("press PresentBoxScene.OnReceiveAllButton", "wait 0.5", Ok);

			game.Restart();
			Assert.True(game.WaitFor(StageLoaded));
			// After the restart only one Present row exists; a second row would mean the received
			// schedule present had been given again.
			Assert.Single(NCMBServer.Rows("Present"));
			Assert.Equal(310L, Player()["freeDiamond"]);
		}
	}
}
