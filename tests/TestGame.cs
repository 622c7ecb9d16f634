using System;
using System.IO;
using NCMB;
using StandIn;

namespace Game.Application.Tests
{
	/// <summary>
	/// The game started as play/ starts it, on its own data folder, driven by the start's commands.
	/// </summary>
	public sealed class TestGame
	{
		public readonly string DataDir;
		private StringWriter log;

		/// <summary>Starts on a fresh data folder, or on a copy of one (a game saved by an earlier run).</summary>
		public TestGame(string copyOf = null)
		{
			DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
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
