/*
 * Tests for the game's utility layer: number formatting and big-integer math, resource paths, IDs,
 * the server clock, voice names, CSV master data, pooled effects, voice volume and screen capture.
 * Most tests first call TestGame.Bare(), which returns a directory that the CSV test writes into.
 * Tests whose result depends on elapsed time advance it with Engine.Run. Tests that change shared
 * global state (Engine.ResourcesDir, CultureInfo.CurrentCulture) put it back in a finally block so
 * later tests see the original value.
 */
using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using StandIn;
using UnityEngine;
using Game.Application;
using Game.Application.Common;
using Game.Application.Utility;
using Game.System;
using Game.System.Utility;
using PathologicalGames;
using Xunit;

namespace Game.Application.Tests
{
	using Main = Game.Application.Main;

	/// <summary>
	/// The public utility calls, each on input made here.
	/// </summary>
	public class UtilityTests
	{
		[Fact]
		public void BigIntegerExtensionsWriteJapaneseUnitsAndExponents()
		{
			TestGame.Bare();
			// A 1 followed by 52 zeros is expected to split into mantissa "1.00" and a unit name,
			// and the shrink form keeps only the unit's first character.
			string big = "1" + new string('0', 52);
			string number, unit;
			big.ConvertToNumerationJPN(out number, out unit);

			// 123456789 is shown as 1.23 with the 10^8 unit, while a negative decimal input is
			// expected back unchanged.
			Assert.Equal("1.23億", "123456789".ConvertToNumerationJPN());
			Assert.Equal("-1234.5", "-1234.5".ConvertToNumerationJPN());
			Assert.Equal("1.00", number);
			Assert.Equal("恒河沙", unit);
			Assert.Equal("1.00恒", big.ConvertToShrinkNumerationJPN());
			// Converting back gives 123990000, which is 1.2399 × 10^8 written out in full.
			Assert.Equal("1.2399E+8", BigIntegerExtensions.ConvertDecimalToExponentNotation("123456789"));
			Assert.Equal("123990000", BigIntegerExtensions.ConvertExponentNotationToDecimal("1.2399E+8"));
			Assert.Equal(string.Empty, "".ConvertToNumerationJPN());
		}

		[Fact]
		public void MathExPowersAndBounds()
		{
			Assert.Equal(new BigInteger(7), MathEx.Max(3, 7));
			Assert.Equal(new BigInteger(3), MathEx.Min(3, 7));
			Assert.Equal(1000, MathEx.PowLight(10, 3));
			// A negative exponent yields 0 from PowLight.
			Assert.Equal(0, MathEx.PowLight(10, -1));
			// 1.5^2 = 2.25 is expected as the BigInteger 2, so the fractional part is dropped.
			Assert.Equal(new BigInteger(2), MathEx.Pow(1.5f, 2));
			Assert.Equal(new BigInteger(1024), MathEx.Pow(2f, 10));
			// PowScale returns its result as a pair: 0.4^-1 = 2.5, given here as 2500 with scale
			// 1000.
			MathEx.PowScale(0.4f, -1, out BigInteger reciprocal, out BigInteger scale);
			Assert.Equal(new BigInteger(2500), reciprocal);
			Assert.Equal(new BigInteger(1000), scale);
		}

		[Fact]
		public void PathGeneratorNamesShippedAndMasterBasedPaths()
		{
			TestGame.Bare();
			// Id 0 maps to a blank frame, and id 12 is expected in the Powerup folder with suffix
			// 0004, which is 8 less than the id.
			Assert.Equal("_DesignAct/cmn_unitframe_square_blank", PathGenerator.GetUnitIconImagePath(0));
			Assert.Equal("Sprite/Stage/Icons/Grow_S/ICON_CH_GROW_0004", PathGenerator.GetUnitIconImagePath(4));
			Assert.Equal("Sprite/Stage/Icons/Powerup/ICON_CH_POWERUP_R_0004", PathGenerator.GetUnitIconImagePath(12));
			Assert.Equal("Sprite/Stage/Icons/Artifact/ICON_ARTIFACT_0003", PathGenerator.GetArtifactImagePath(3));
			Assert.Equal("Prefabs/Enemy/EN0002", PathGenerator.GetEnemyFilePath(2));
			// Checks that the generated path names a TextAsset that actually exists under
			// Resources.
			Assert.NotNull(Resources.Load<TextAsset>(PathGenerator.GetPassiveSkillGoldStaticData(PassiveSkillGoldType.SR_L1)));
		}

		[Fact]
		public void UuidIsAPrefixedHexStringAndNew()
		{
			string a = UUID.Generate();
			// Expected shape is the letter A followed by 32 lowercase hex digits, and two calls
			// must differ.
			Assert.Matches("^A[0-9a-f]{32}$", a);
			Assert.NotEqual(a, UUID.Generate());
		}

		[Fact]
		public void ServerTimeRunsOnFromTheServerClock()
		{
			TestGame.Bare();
			ServerTime time = new GameObject("ServerTime").AddComponent<ServerTime>();
			Assert.InRange(time.GetNow(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

			// After setting the server time and running 1.5 s, GetNow is expected to read exactly
			// one second later.
			time.SetServerTime(new DateTime(2020, 1, 1, 9, 0, 0));
			Engine.Run(1.5f);

			Assert.Equal(new DateTime(2020, 1, 1, 9, 0, 1), time.GetNow());
		}

		[Fact]
		public void VoiceSelectorNamesTheGivenOrAPartyCharacter()
		{
			TestGame.Bare();
			Assert.Equal("CH0007_voice_levelup_01", VoiceSelector.getVoiceName(VoiceSelector.VoiceSelectType.levelup, 7));
			// With no character id passed and no leader set, revive gives an empty name.
			Assert.Equal(string.Empty, VoiceSelector.getVoiceName(VoiceSelector.VoiceSelectType.revive));
			Assert.StartsWith("CH0012_voice_attack_0", VoiceSelector.getAttackVoiceName(12));

			// Registers a unit and makes it the leader of alliance slot 2, and the revive name
			// then uses that unit; the expected CH0005 matches the argument 5.
			var unit = new UnitData("obj", Main.Registry.UnitData.GenerateUID(), 5, 0, 0, 0f, 0, "atf", 1, 0f, 0, 1f, 1f, false, 0, 0, 0);
			Main.Registry.UnitData.AddUnitData(unit);
			Main.Registry.Deck.Data.Alliance[2].LeaderID = unit.UID;
			Assert.Equal("CH0005_voice_revive_01", VoiceSelector.getVoiceName(VoiceSelector.VoiceSelectType.revive));
		}

		[Fact]
		public void LoadCsvSkipsMalformedRowsAndExpandsExponents()
		{
			string dir = TestGame.Bare();
			Directory.CreateDirectory(Path.Combine(dir, "T"));
			// The CSV has a header, a valid row, a two-column row, an empty line and an exponent
			// value, and only 5 and 123990000 are expected to load.
			File.WriteAllText(Path.Combine(dir, "T", "Values.csv"), "value\r\n5\r\nbroken,row\r\n\r\n1.2399E+8\r\n");
			string resources = Engine.ResourcesDir;
			// Pointing resources at the test directory makes LoadCSV read the file just written.
			Engine.ResourcesDir = dir;
			try
			{
				var table = new MasterDataTable<StaticDataValue>();
				table.LoadCSV("T/Values");
				Assert.Equal(new[] { new BigInteger(5), new BigInteger(123990000) }, table.Get().ConvertAll(x => x.value));
			}
			finally
			{
				Engine.ResourcesDir = resources;
			}
		}

		[Fact]
		public void MasterDataDecimalsReadTheSameUnderACommaLocale()
		{
			TestGame.Bare();
			CultureInfo culture = CultureInfo.CurrentCulture;
			// German culture uses a decimal comma, yet the parameter must still read as 0.05.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Assert.Equal(0.05f, new MasterDataManager().GetTroopsCommonParameter().crt_prob_base);
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void LoadManagerGivesAPathAsEachTypeAskedFor()
		{
			TestGame.Bare();
			string path = PathGenerator.GetCardImagePath(1);
			// The same path must load both as a Sprite and as a Texture2D.
			Assert.NotNull(Main.LoadManager.Load<Sprite>(path));
			Assert.NotNull(Main.LoadManager.Load<Texture2D>(path));
		}

		[Fact]
		public void APooledEffectStaysForTheDurationOfAParticleSystemUnderItsSecondChild()
		{
			TestGame.Bare();
			SpawnPool pool = new GameObject("Effects").AddComponent<SpawnPool>();
			GameObject effect = new GameObject("Effect");
			effect.SetActive(false);
			// Child order matters here: the ParticleSystem is placed second, after Glow.
			new GameObject("Glow").transform.SetParent(effect.transform);
			new GameObject("Sparks").AddComponent<ParticleSystem>().transform.SetParent(effect.transform);
			effect.AddComponent<ParticleAutoDestroyForPoolObject>().SetPoolName("Effects");
			pool.CreatePrefabPool(new PrefabPool(effect.transform) { preloadAmount = 0 });

			Transform spawned = pool.Spawn("Effect");
			// The effect must still be active after 1 s and inactive after 5.5 s in total.
			Engine.Run(1f);
			Assert.True(spawned.gameObject.activeSelf);
			Engine.Run(4.5f);
			Assert.False(spawned.gameObject.activeSelf);
		}

		[Fact]
		public void VoicePlayerPlaysAtFullVolumeBeforeAnyVolumeChange()
		{
			TestGame.Bare();
			var voice = new VoicePlayer(new GameObject("Voice"));
			// A new VoicePlayer is expected to play at volume 1.
			Assert.Equal(1f, voice.Play("CH0001_voice_gacha_01", 0).volume);
		}

		[Fact]
		public void ScreenCaptureLeavesNoRenderTextureActive()
		{
			TestGame.Bare();
			new GameObject("ScreenManager").AddComponent<ScreenManager>().CaptureScreen();
			// CaptureScreen is expected to leave RenderTexture.active null afterwards.
			Assert.Null(RenderTexture.active);
		}
	}
}
