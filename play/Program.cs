using System;
using System.Globalization;
using StandIn;

namespace Play
{
	/// <summary>
	/// ゲームの起動プログラム：エンジンの代わりに最初のシーンを読み込み、フレームを進め、
	/// 標準入力のコマンドを一行ずつ実行する。
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			NCMB.NCMBServer.SeedPath = Environment.GetEnvironmentVariable("GAME_SEED") ?? NCMB.NCMBServer.SeedPath;
			Start();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (!Run(line))
				{
					break;
				}
			}
			Engine.Quit();
			return 0;
		}

		/// <summary>
		/// シーン表を登録して最初のシーン "Initialize" を読み込む
		/// </summary>
		public static void Start()
		{
			SceneTable.Register();
			Engine.LoadFirstScene("Initialize");
		}

		/// <summary>
		/// コマンドを一つ実行する。quit なら false
		/// </summary>
		public static bool Run(string line)
		{
			string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
			{
				return true;
			}
			string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
			string error = null;
			switch (words[0])
			{
				case "wait":
					Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
					break;
				case "press":
					error = Engine.Press(rest);
					break;
				case "tap":
					string[] xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					Engine.Tap(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
					Engine.Step();
					break;
				case "key":
					Engine.Key(rest);
					Engine.Step();
					break;
				case "type":
					string[] target = rest.Split(' ', 2);
					error = Engine.Type(target[0], target.Length > 1 ? target[1] : string.Empty);
					break;
				case "screen":
					Engine.Out.Write(Engine.Screen());
					break;
				case "quit":
					return false;
				default:
					error = "unknown command: " + words[0];
					break;
			}
			if (error != null)
			{
				Engine.Out.WriteLine("[play] " + error);
			}
			return true;
		}
	}
}
