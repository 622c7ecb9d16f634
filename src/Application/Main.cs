/*
 * Gives static access to the game's managers from anywhere. The first use of any accessor finds or
 * creates the "Main" object, keeps it across scene loads, attaches the pause and quit saver and
 * builds the plain managers. Component managers are fetched from that object, or added to it on
 * first request.
 */
using UnityEngine;
using Game.System;

namespace Game.Application
{
	/// <summary>
	/// ゲーム全体のマネージャーへの入口
	/// The managers that are components live on the "Main" object that the Initialize scene holds
	/// and keeps across scenes; the plain ones are made anew whenever that object is.
	/// </summary>
	public static class Main
	{
		private static GameObject root;
		private static Registry registry;
		private static SaveManager saveManager;
		private static MasterDataManager masterDataManager;
		private static NetworkManager networkManager;
		private static SkillManager skillManager;
		private static FlagManager flagManager;
		private static ScenarioManager scenarioManager;
		private static QuestManager questManager;
		private static GameObject eventSystem;

		private static GameObject Root
		{
			get
			{
				// Unity's overloaded == treats a destroyed object as null. So after "Main" is
				// destroyed this branch runs again, and every plain manager below is rebuilt,
				// losing its former state.
				if (root == null)
				{
					// GameObject.Find only finds active objects, so an inactive "Main" in the
					// scene leads to a second one being created.
					root = GameObject.Find("Main");
					if (root == null)
					{
						root = new GameObject("Main");
					}
					Object.DontDestroyOnLoad(root);
					eventSystem = GameObject.Find("EventSystem");
					if (root.GetComponent<ApplicationEvents>() == null)
					{
						root.AddComponent<ApplicationEvents>();
					}
					saveManager = new SaveManager();
					masterDataManager = new MasterDataManager();
					registry = new Registry();
					networkManager = new NetworkManager();
					skillManager = new SkillManager();
					flagManager = new FlagManager();
					scenarioManager = new ScenarioManager();
					questManager = new QuestManager();
				}
				return root;
			}
		}

		private static T Get<T>() where T : MonoBehaviour
		{
			T component = Root.GetComponent<T>();
			// Root has just been evaluated on the line above, so the root field is already set
			// when a missing component is added.
			return component != null ? component : root.AddComponent<T>();
		}

		public static SceneControl SceneControl { get { return Get<SceneControl>(); } }
		public static FadeManager FadeManager { get { return Get<FadeManager>(); } }
		public static AudioManager AudioManager { get { return Get<AudioManager>(); } }
		public static LoadManager LoadManager { get { return Get<LoadManager>(); } }
		public static EventManager EventManager { get { return Get<EventManager>(); } }
		public static TextManager TextManager { get { return Get<TextManager>(); } }
		public static RankingManager RankingManager { get { return Get<RankingManager>(); } }

		/// <summary>
		/// The value read from Root is thrown away; reading it only forces the lazy setup, so the
		/// field returned here is not null on first access.
		/// </summary>
		public static Registry Registry { get { var r = Root; return registry; } }
		public static SaveManager SaveManager { get { var r = Root; return saveManager; } }
		public static MasterDataManager MasterDataManager { get { var r = Root; return masterDataManager; } }
		public static NetworkManager NetworkManager { get { var r = Root; return networkManager; } }
		public static SkillManager SkillManager { get { var r = Root; return skillManager; } }
		public static FlagManager FlagManager { get { var r = Root; return flagManager; } }
		public static ScenarioManager ScenarioManager { get { var r = Root; return scenarioManager; } }
		public static QuestManager QuestManager { get { var r = Root; return questManager; } }

		/// <summary>
		/// アプリの中断・終了を受け取る
		/// </summary>
		private class ApplicationEvents : MonoBehaviour
		{
			void OnApplicationPause(bool pause)
			{
				// Saves only when the app goes into the background, not when it resumes.
				if (pause)
				{
					SaveManager.SaveOnQuit();
				}
			}

			void OnApplicationQuit()
			{
				SaveManager.SaveOnQuit();
			}
		}

		/// <summary>
		/// タッチ入力の有効無効を切り替える（FadeManagerと同じくEventSystemを切り替える）
		/// </summary>
		public static void SetTouchEventUI(bool isEnable)
		{
			// The cached reference is null if no EventSystem existed at setup or if it has been
			// destroyed since, so it is searched for again.
			if (eventSystem == null)
			{
				eventSystem = GameObject.Find("EventSystem");
			}
			// If no active EventSystem is found, the call does nothing. Because Find misses
			// inactive objects, turning input back on depends on the reference cached while the
			// EventSystem was active.
			if (eventSystem != null)
			{
				eventSystem.SetActive(isEnable);
			}
		}
	}
}
