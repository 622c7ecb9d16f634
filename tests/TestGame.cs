using System;
using System.IO;
using System.Text.Json.Nodes;
using NCMB;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Application.Tests
{
	/// <summary>
	/// The game started as play/ starts it, on its own data folder, driven by the start's commands.
	/// </summary>
	public sealed class TestGame
	{
		private const string StageLoaded = "[scene] loaded Stage";

		/// <summary>The data folder of <see cref="Played"/>, made once for all the tests.</summary>
		private static string played;

		public readonly string DataDir;
		private StringWriter log;

		/// <summary>Starts on a fresh data folder, or on a copy of one (a game saved by an earlier run).</summary>
		public TestGame(string copyOf = null)
		{
			DataDir = NewDataDir();
			Directory.CreateDirectory(DataDir);
			if (copyOf != null)
			{
				foreach (string file in Directory.GetFiles(copyOf))
				{
					File.Copy(file, Path.Combine(DataDir, Path.GetFileName(file)));
				}
			}
			Start();
		}

		/// <summary>
		/// Quits and starts again on the same data folder; a new install loses the device's
		/// PlayerPrefs but keeps the server's data.
		/// </summary>
		public void Restart(bool newInstall = false)
		{
			if (newInstall)
			{
				File.Delete(Path.Combine(DataDir, "PlayerPrefs.json"));
			}
			Start();
		}

		/// <summary>A new player: accepts the terms, starts a new game under this name, up to the loaded stage.</summary>
		public static TestGame NewPlayer(string name = "勇者1")
		{
			var game = new TestGame();
			Assert.True(game.WaitFor("RulesDialog"));
			game.Run("press LoadingScene.OnRulesDialogButtonOK");
			Assert.True(game.WaitFor("AccountTakeoverConfirmDialog"));
			game.Run("press LoadingScene.OnAccountTakeoverButtonNewGame", "type NameEntryInputField " + name,
				"press LoadingScene.OnNameEntryButtonOK", "press InfoMenuCanvas/InfomationMenu.OnOkButton");
			Assert.True(game.WaitFor(StageLoaded));
			return game;
		}

		/// <summary>Waits for the day's news shown after the stage loads and closes it.</summary>
		public void CloseNews()
		{
			Assert.True(WaitFor("[webview] https://news.example/news"));
			Run("wait 1", "press WebViewPortalScene.OnCloseButton", "wait 1.5");
		}

		/// <summary>A data folder where a new player (勇者1) has reached the stage and closed the day's news.</summary>
		public static string Played()
		{
			if (played == null)
			{
				TestGame game = NewPlayer();
				game.CloseNews();
				played = game.DataDir;
			}
			return played;
		}

		/// <summary>
		/// The returning player at the stage (no news the same day), on a copy of <see cref="Played"/>;
		/// the set-up runs after the start, before the first frame.
		/// </summary>
		public static TestGame AtStage(Action<TestGame> setUp = null)
		{
			var game = new TestGame(Played());
			setUp?.Invoke(game);
			Assert.True(game.WaitFor(StageLoaded));
			game.Run("wait 2");
			return game;
		}

		/// <summary>The returning player at the stage, in battle.</summary>
		public static TestGame InBattle()
		{
			TestGame game = AtStage();
			Assert.Equal(StageScene.State.Battle, GameObject.Find("Scene").GetComponent<StageScene>().state);
			return game;
		}

		/// <summary>Changes the server's stored data (ncmb.json, rows with their dates) before the next call reads it.</summary>
		public void EditServer(Action<JsonObject> edit)
		{
			string file = Path.Combine(DataDir, "ncmb.json");
			JsonObject data = JsonNode.Parse(File.ReadAllText(file)).AsObject();
			edit(data);
			File.WriteAllText(file, data.ToJsonString());
			NCMBServer.Reset();
		}

		/// <summary>The engine alone on a new data folder (not made yet), its output dropped: no game started.</summary>
		public static string Bare()
		{
			string dir = NewDataDir();
			Engine.Reset();
			Engine.DataDir = dir;
			Engine.Out = TextWriter.Null;
			NCMBServer.Reset();
			return dir;
		}

		private static string NewDataDir()
		{
			return Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		}

		private void Start()
		{
			Engine.Reset();
			Engine.DataDir = DataDir;
			Engine.NetworkReachable = true;
			log = new StringWriter();
			Engine.Out = log;
			NCMBServer.Reset();
			Play.Program.Start();
		}

		/// <summary>Everything printed since the last start.</summary>
		public string Log
		{
			get { return log.ToString(); }
		}

		/// <summary>The text of the active object of that name (or path).</summary>
		public static string Text(string objectName)
		{
			return GameObject.Find(objectName).GetComponent<UnityEngine.UI.Text>().text;
		}

		public static string ActiveScene()
		{
			return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		}

		/// <summary>Kills the stage's current enemy at one blow and lets it fall.</summary>
		public void KillEnemy()
		{
			StageScene scene = GameObject.Find("Scene").GetComponent<StageScene>();
			scene.Skill01Test(scene.GetEnemyHp());
			Run("wait 0.7");
		}

		public string Screen()
		{
			return Engine.Screen();
		}

		/// <summary>Runs lines as on the start's standard input.</summary>
		public void Run(params string[] lines)
		{
			foreach (string line in lines)
			{
				Play.Program.Run(line);
			}
		}

		/// <summary>Runs frames until the log or the screen shows the text; false when the time runs out.</summary>
		public bool WaitFor(string text, float seconds = 60f)
		{
			for (int frame = 0; frame < seconds * 60; frame++)
			{
				if (frame % 10 == 0 && (Log.Contains(text) || Screen().Contains(text)))
				{
					return true;
				}
				Engine.Step();
			}
			return false;
		}
	}
}
