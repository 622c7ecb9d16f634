using UnityEngine;
using UnityEngine.UI;
using StandIn;
using Game.System;
using Game.Application;

namespace Play
{
	public static partial class SceneTable
	{
		/// <summary>
		/// "Loading"：LoadingScene と進行バー、起動時の各ダイアログ（最初は閉じている）、共通ダイアログ
		/// </summary>
		static partial void RegisterLoading()
		{
			Engine.RegisterScene("Loading", () =>
			{
				// サーバー時刻はこの先のシーンでも使う
				var serverTime = new GameObject("ServerTime");
				serverTime.AddComponent<ServerTime>();
				Object.DontDestroyOnLoad(serverTime);

				var root = new GameObject("Scene_Root");
				var scene = root.AddComponent<LoadingScene>();
				scene.ProgressBar = Child(root, "ProgressBar").AddComponent<Slider>();
				scene.PercentageText = Child(root, "PercentageText").AddComponent<Text>();

				GameObject confirm = Dialog(root, "AccountTakeoverConfirmDialog", "データ引き継ぎ\n引き継ぎコードをお持ちの方はコード入力へ");
				GameObject code = Dialog(root, "AccountTakeoverCodeDialog", "引き継ぎコードを入力して下さい");
				GameObject nameEntry = Dialog(root, "NameEntryDialog", "プレイヤーネームを入力して下さい");
				scene.Set("AccountTakeoverConfirmDialog", confirm)
					.Set("AccountTakeoverCodeDialog", code)
					.Set("AccountCodeInputFieldText", Child(code, "AccountCodeInputFieldText").AddComponent<Text>())
					.Set("AppVerDialog", Dialog(root, "AppVerDialog", "新しいバージョンがあります。\nアップデートして下さい。"))
					.Set("MaintenanceDialog", Dialog(root, "MaintenanceDialog", "ただいまメンテナンス中です。"))
					.Set("RulesDialog", Dialog(root, "RulesDialog", "利用規約が更新されました。\n同意してはじめて下さい。"))
					.Set("NameEntryDialog", nameEntry)
					.Set("NameEntryInputField", Child(nameEntry, "NameEntryInputField").AddComponent<InputField>());

				InfoMenuCanvas(root);
			});
		}

		/// <summary>
		/// 閉じた状態のダイアログ（見出しの Text つき）
		/// </summary>
		static GameObject Dialog(GameObject parent, string name, string message)
		{
			GameObject dialog = Child(parent, name);
			Child(dialog, "Message").AddComponent<Text>().text = message;
			dialog.SetActive(false);
			return dialog;
		}

		/// <summary>
		/// 共通ダイアログ "InfoMenuCanvas"（InfomationMenu）：どのシーンでも使える
		/// </summary>
		public static GameObject InfoMenuCanvas(GameObject parent)
		{
			GameObject canvas = Child(parent, "InfoMenuCanvas");
			GameObject dialog = Child(canvas, "Dialog");
			canvas.AddComponent<InfomationMenu>()
				.Set("Dialog", dialog)
				.Set("MessageText", Child(dialog, "MessageText").AddComponent<Text>())
				.Set("CancelButton", Child(dialog, "CancelButton"))
				.Set("InputCutVeil", Child(canvas, "InputCutVeil"));
			Child(dialog, "OkButton");
			return canvas;
		}
	}
}
