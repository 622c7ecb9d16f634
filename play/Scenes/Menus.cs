using UnityEngine;
using UnityEngine.UI;
using StandIn;
using Game.Application;

namespace Play
{
	public static partial class SceneTable
	{
		/// <summary>
		/// "Settings"（サウンドと通知）、"GooglePlayGames"、ステージのホームメニューとオプションメニュー
		/// </summary>
		static partial void RegisterMenus()
		{
			Engine.RegisterScene("Settings", () =>
			{
				var root = new GameObject("Scene_Root");
				root.AddComponent<SettingsScene>();
				GameObject sound = Child(root, "SoundMenu");
				sound.AddComponent<SettingsSoundMenu>()
					.Set("BgmButton", SettingsOnOff(sound, "Bgm"))
					.Set("SeButton", SettingsOnOff(sound, "Se"))
					.Set("VoiceButton", SettingsOnOff(sound, "Voice"));
				GameObject notification = Child(root, "NotificationMenu");
				notification.AddComponent<SettingsNotificationMenu>().Set("NotificationButton", SettingsOnOff(notification, "Notification"));
			});
			Engine.RegisterScene("GooglePlayGames", () =>
			{
				new GameObject("Scene_Root").AddComponent<GooglePlayGamesScene>();
			});
			StageParts.Add(MenuStageParts);
		}

		/// <summary>
		/// ON/OFF の二つのボタン "{name}On" "{name}Off"：選ばれた方が白、もう一方が灰色
		/// </summary>
		static SettingsMenuButton SettingsOnOff(GameObject parent, string name)
		{
			GameObject pair = Child(parent, name + "Button");
			return pair.AddComponent<SettingsMenuButton>()
				.Set("OnButton", SettingsButton(pair, name + "On"))
				.Set("OffButton", SettingsButton(pair, name + "Off"))
				.Set("OnColor", Color.white)
				.Set("OffColor", Color.gray);
		}

		static GameObject SettingsButton(GameObject parent, string name)
		{
			GameObject button = Child(parent, name);
			button.AddComponent<Image>();
			button.AddComponent<Button>();
			return button;
		}

		/// <summary>
		/// ホームメニュー "TopMenu" とオプションメニュー "OptionMenu"（閉じている）。
		/// 各キャンバスの CommonMenuController が開閉する
		/// </summary>
		static void MenuStageParts(GameObject root)
		{
			StageScene scene = root.transform.Find("Scene").GetComponent<StageScene>();

			GameObject topCanvas = Child(root, "TopMenuCanvas");
			GameObject topMenu = Child(topCanvas, "TopMenu");
			CommonMenuController top = topCanvas.AddComponent<CommonMenuController>().Set("Menu", topMenu);
			GameObject optionCanvas = Child(root, "OptionMenuCanvas");
			GameObject optionMenu = Child(optionCanvas, "OptionMenu");
			CommonMenuController option = optionCanvas.AddComponent<CommonMenuController>().Set("Menu", optionMenu);

			topMenu.AddComponent<MainMenuController>()
				.Set("StageScene", scene)
				.Set("ParentMenuController", top)
				.Set("OptionMenuController", option);

			GameObject diamond = Child(optionMenu, "DiamondDialog");
			diamond.AddComponent<DiamondDialogController>().Set("DigitText", Child(diamond, "DigitText").AddComponent<Text>());
			diamond.SetActive(false);
			GameObject link = Child(optionMenu, "AccountLinkDialog");
			link.AddComponent<AccountLinkDialogController>()
				.Set("GameIdText", Child(link, "GameIdText").AddComponent<Text>())
				.Set("CodeText", Child(link, "CodeText").AddComponent<Text>())
				.Set("ValidatedPeriodText", Child(link, "ValidatedPeriodText").AddComponent<Text>());
			link.SetActive(false);
			optionMenu.AddComponent<OptionMenuController>()
				.Set("StageScene", scene)
				.Set("ParentMenuController", option)
				.Set("AccountButton", Child(optionMenu, "AccountButton"))
				.Set("DiamondDialog", diamond)
				.Set("AccountLinkDialog", link)
				.Set("VerText", Child(optionMenu, "VerText").AddComponent<Text>());

			topMenu.SetActive(false);
			optionMenu.SetActive(false);
		}
	}
}
