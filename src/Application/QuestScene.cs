/*
 * Sets up the quest scene on each enable: it fades in, saves quest clear data and loads the
 * background named by the QuestSceneArg. The back button and the battle button both save again,
 * fade out and load Stage.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using Game.Application;
using Game.Application.InAppPurchase;
using Game.Application.Utility;

using Game.Network;
using Game.Network.VO;
using Game.System;

namespace Game.Application
{
	public class QuestScene : MonoBehaviour
	{
		[SerializeField]
		public SpriteRenderer BG;

		private void OnEnable()
		{
			// フェードイン
			Main.FadeManager.FadeIn(0.1f);
			
			Main.QuestManager.SaveQuestClearData();

			// 背景設定
			QuestSceneArg arg = (QuestSceneArg)Main.SceneControl.arg;
			// Needs SceneControl.arg to be a non-null QuestSceneArg, because both the cast and the
			// BgFileName read depend on it.
			BG.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetBgImagePath(arg.BgFileName));
		}

		public void OnBackButton()
		{
			GoBackScene();
		}

		public void OnBattleButton()
		{
			// The battle button takes the same path as the back button.
			GoBackScene();
		}

		private void GoBackScene()
		{
			Main.QuestManager.SaveQuestClearData();

			// フェードアウト
			Main.FadeManager.FadeOut(0.1f);
			// ステージシーンに遷移
			Main.SceneControl.loadScene("Stage", LoadSceneMode.Additive);
		}
	}
}
