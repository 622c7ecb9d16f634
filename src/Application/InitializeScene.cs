/*
 * First scene. It finds the LogoController in Awake, asks for the "Loading" scene in Start, and on
 * each SceneUpdate starts the logo sequence. It calls AllowNextScene only once the logos have
 * finished.
 */
using UnityEngine;
using Game.System;
using Game.Application.Utility;

namespace Game.Application
{
    public class InitializeScene : SceneBase
    {
		// ロゴをスキップ（データを作る初回だけ）
		[SerializeField]
		private bool IsSkipLogo;

		// ロゴコントローラー
		private LogoController logoController;

        /// <summary>
        /// 初期化
        /// </summary>
        private void Awake()
        {
            // ロゴコントローラー取得
            logoController = GameObject.Find("LogoCanvas").GetComponent<LogoController>();
        }

        /// <summary>
        /// 開始
        /// </summary>
        private void Start()
        {
			// The next scene is requested at once; SceneUpdate permits the change only after the
			// logos end.
			RequestLoadScene("Loading");
		}

		/// <summary>
		/// 更新
		/// </summary>
		protected override void SceneUpdate ()
		{
			// ロゴ再生開始
			logoController.UpdateStart();

			// ロゴが終わったら、ロード中シーンへ
			if (logoController.IsEnd())
			{
				// This is called again on every update once the logo state reaches End.
				AllowNextScene();
			}
		}	
    }
}
