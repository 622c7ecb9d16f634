using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using StandIn;
using PathologicalGames;
using Spine.Unity;
using Game.System;
using Game.Application;
using Game.Application.Utility;

namespace Play
{
	public static partial class SceneTable
	{
		/// <summary>
		/// Other areas' parts of the Stage scene (menus, ranking): each is called with Scene_Root
		/// at the end of the build.
		/// </summary>
		public static readonly List<Action<GameObject>> StageParts = new List<Action<GameObject>>();

		/// <summary>
		/// "Stage"（ホーム画面とバトル）とそのプレハブ、"WebViewPortal"（お知らせ）
		/// </summary>
		static partial void RegisterStage()
		{
			RegisterStagePrefabs();
			Engine.RegisterScene("Stage", BuildStage);
			Engine.RegisterScene("WebViewPortal", () =>
			{
				new GameObject("Scene_Root").AddComponent<WebViewPortalScene>();
			});
		}

		static void BuildStage()
		{
			var root = new GameObject("Scene_Root");
			Child(root, "Main Camera").AddComponent<Camera>();
			Child(root, "btl_bg").AddComponent<SpriteRenderer>();

			// プール：敵とキャラクターが参照する
			Pool(root, "Items", (GameObject)Resources.Load("Prefabs/Object/StageCoin"), (GameObject)Resources.Load("Prefabs/Object/ElementOrb"));
			Pool(root, "Particles", Effect(root, "EFFECT_ENEMY_DEATH_0001", "Particles"), Effect(root, "2D_Spawn_01", "Particles"), Effect(root, "2D_Buff_01", "Particles"),
				Effect(root, "2D_Buff_03", "Particles"), Effect(root, "2D_Buff_04", "Particles"), Effect(root, "2D_AirExplode_01", "Particles"),
				SkillEffect(root, "2D_SkillAttack_01"), SkillEffect(root, "2D_Buff_02"));
			Pool(root, "CharaEffect");
			GameObject numbers = Template(root, "Numbers");
			numbers.AddComponent<Numbers>();
			Pool(root, "TelopCanvasPool", numbers, Effect(root, "BossAlert", "TelopCanvasPool"), Effect(root, "BokosukaTapAlert", "TelopCanvasPool"));
			Pool(root, "Bokosuka", BokosukaEnemies(root));
			Pool(root, "Buff", Template(root, "Aura_06_Loop"));
			Pool(root, "Cutin", SkillCutIn(root));

			// 入力は Scene_Root の外：ステージが隠れている間も他の画面がタッチを受ける
			GameObject touch = new GameObject("TouchManager");
			TouchManager touchManager = touch.AddComponent<TouchManager>();
			touch.AddComponent<MultiTouchDetector>().Set("DetectionCount", 5).Set("InvalidPeriod", 0.05f);
			touch.AddComponent<MultiTouchDevice>();

			GameObject fairy = Child(root, "FairyManager");
			fairy.AddComponent<ads>();
			fairy.AddComponent<FairyManager>();
			GameObject loginBonus = Child(root, "LoginBonus");
			GameObject bonusWindow = Child(loginBonus, "window");
			loginBonus.AddComponent<LoginBonusController>().Set("window", bonusWindow).Set("bonusText", Child(bonusWindow, "bonusText").AddComponent<Text>());
			Child(root, "stageInfoBox").AddComponent<StageInfomationController>();
			InfoMenuCanvas(root);

			// バトル："Scene" が StageScene とステージの各マネージャーを持つ
			GameObject sceneObject = Child(root, "Scene");
			StageScene scene = sceneObject.AddComponent<StageScene>();
			GameObject restBonus = Child(root, "RestBonusButton");
			GameObject ranking = Child(root, "RankingButton");
			ranking.SetActive(false);
			GameObject bokosukaButton = Child(Child(root, "MenuIcons"), "BokosukaButton");
			bokosukaButton.AddComponent<BokosukaButton>();
			bokosukaButton.SetActive(false);
			GameObject offTouch = Child(sceneObject, "bokosukaOffTouchScreen");
			offTouch.SetActive(false);
			scene.Set("TouchController", sceneObject.AddComponent<StageTouchController>().Set("touchManager", touchManager))
				.Set("MenuController", StageMenu(root))
				.Set("MainCharacterController", Child(sceneObject, "MainCharacters").AddComponent<StageMainCharacterController>())
				.Set("SubCharacterController", Child(sceneObject, "SubCharacters").AddComponent<StageSubCharacterController>())
				.Set("EnemyController", sceneObject.AddComponent<StageEnemyController>())
				.Set("DpsCounter", sceneObject.AddComponent<DpsCounter>())
				.Set("eventManager", sceneObject.AddComponent<StageEventManager>())
				.Set("goldManager", sceneObject.AddComponent<StageGoldManager>())
				.Set("elementOrbManager", sceneObject.AddComponent<StageElementOrbManager>())
				.Set("inventory", sceneObject.AddComponent<StageInventory>())
				.Set("SupportInfoController", Child(root, "SupportInfo").AddComponent<SupportInfoController>())
				.Set("cutinManager", sceneObject.AddComponent<CutinManager>())
				.Set("skillEffectManager", sceneObject.AddComponent<SkillEffectManager>())
				.Set("bokosukaOffTouchScreen", offTouch)
				.Set("restBonusButton", restBonus.AddComponent<RestBonusButton>())
				.Set("rankingButton", ranking.AddComponent<RankingButtonManager>())
				.Set("bokosukaButton", bokosukaButton)
				.Set("bokosukaShowAnime", new Animator[0])
				.Set("bokosuka_showEnemyName", new List<BokosukaShowList>())
				.Set("_BokosukaDestroyCounter", Child(root, "BokosukaDestroyCounter").AddComponent<BokosukaDestroyCounter>());
			sceneObject.AddComponent<HitEffectController>();
			sceneObject.AddComponent<BgChangeControler>();
			sceneObject.AddComponent<StageUtility>();

			// アクティブとパッシブのスキル解禁の "new" アイコン（初めは消えている）
			GameObject notice = Child(root, "UnlockSkillNotice");
			Image activeNew = Child(notice, "ActiveSkillNew").AddComponent<Image>();
			Image passiveNew = Child(notice, "PassiveSkillNew").AddComponent<Image>();
			activeNew.enabled = false;
			passiveNew.enabled = false;
			notice.AddComponent<UnlockSkillNotice>().Set("activeSkillUnlockNoticeImage", activeNew).Set("passiveSkillUnlockNoticeImage", passiveNew);

			foreach (Action<GameObject> part in StageParts)
			{
				part(root);
			}
		}

		/// <summary>
		/// メニュー：パーティ5枠×パッシブスキル2つの強化ノード "PassiveSkill_{枠}_{スキル}"、ボス再戦ボタン
		/// </summary>
		static StageMenuController StageMenu(GameObject root)
		{
			GameObject menu = Child(root, "StageMenu");
			var nodes = new List<StageMenuPassiveSkillLevelUpNodeController>();
			for (int slot = 0; slot < 5; slot++)
			{
				for (int skill = 0; skill < 2; skill++)
				{
					GameObject node = Child(menu, "PassiveSkill_" + slot + "_" + skill);
					GameObject disc = Child(node, "DiscText");
					disc.AddComponent<RectTransform>();
					disc.AddComponent<TextScrollController>().text = Child(disc, "Text").AddComponent<Text>();
					nodes.Add(node.AddComponent<StageMenuPassiveSkillLevelUpNodeController>().Set("DiscText", disc.GetComponent<TextScrollController>()));
				}
			}
			return menu.AddComponent<StageMenuController>().Set("passiveSkillNodes", nodes.ToArray()).Set("bossButton", Child(menu, "BossButton"));
		}

		/// <summary>
		/// 名前で出すプレハブを持つプール
		/// </summary>
		static void Pool(GameObject root, string name, params GameObject[] prefabs)
		{
			SpawnPool pool = Child(root, name).AddComponent<SpawnPool>();
			pool.poolName = name;
			foreach (GameObject prefab in prefabs)
			{
				pool._perPrefabPoolOptions.Add(new PrefabPool(prefab.transform) { preloadAmount = 0 });
			}
		}

		/// <summary>
		/// シーンの外に置くプールのひな形（非表示）
		/// </summary>
		static GameObject Template(GameObject root, string name)
		{
			GameObject template = Child(root, name);
			template.SetActive(false);
			return template;
		}

		/// <summary>
		/// 再生し終わるとプールに戻るエフェクト
		/// </summary>
		static GameObject Effect(GameObject root, string name, string poolName)
		{
			GameObject effect = Template(root, name);
			effect.AddComponent<ParticleSystem>();
			effect.AddComponent<ParticleAutoDestroyForPoolObject>().SetPoolName(poolName);
			return effect;
		}

		/// <summary>
		/// スキルのカットイン：Animatorの "Open" を見せ、顔と台詞を出す
		/// </summary>
		static GameObject SkillCutIn(GameObject root)
		{
			GameObject cutin = Template(root, "SkillCutIn");
			cutin.AddComponent<SkillCutIn>().Set("Animator", cutin.AddComponent<Animator>());
			return cutin;
		}

		/// <summary>
		/// キャラクターの位置に出すスキルのエフェクト（再生し終わるとプールに戻る）
		/// </summary>
		static GameObject SkillEffect(GameObject root, string name)
		{
			GameObject effect = Effect(root, name, "Particles");
			effect.AddComponent<SkillEffectControl>();
			return effect;
		}

		/// <summary>
		/// ボコスカの結果発表で吹き飛ぶ敵（敵のプレハブ名、少しで消える）
		/// </summary>
		static GameObject[] BokosukaEnemies(GameObject root)
		{
			var enemies = new MasterDataTable<EnemyMasterData>();
			enemies.LoadCSV("MasterData/Enemy");
			return enemies.Get().ConvertAll(enemy => Effect(root, enemy.emy_file, "Bokosuka")).ToArray();
		}

		[Serializable]
		class SpineAnimParamJson
		{
			public List<SpineAnimParam> param;
		}

		static void RegisterStagePrefabs()
		{
			Engine.RegisterPrefab("Prefabs/EnemyPool", go => go.AddComponent<SpawnPool>().poolName = "Enemy");
			Engine.RegisterPrefab("Prefabs/Object/StageCoin", go => { });
			Engine.RegisterPrefab("Prefabs/Object/ElementOrb", go => { });
			Engine.RegisterPrefab("Prefabs/Object/Fairy", go => go.AddComponent<SpriteRenderer>());
			Engine.RegisterPrefab(PathGenerator.GetSpineAnimParamDataPath(), go =>
			{
				// the prefab takes the path, so its data file is read directly
				string json = File.ReadAllText(Path.Combine(Engine.ResourcesDir, PathGenerator.GetSpineAnimParamDataPath() + ".json"));
				go.AddComponent<SpineAnimParamData>().param = JsonUtility.FromJson<SpineAnimParamJson>(json).param;
			});

			var enemies = new MasterDataTable<EnemyMasterData>();
			enemies.LoadCSV("MasterData/Enemy");
			foreach (EnemyMasterData enemy in enemies.Get())
			{
				Engine.RegisterPrefab("Prefabs/Enemy/" + enemy.emy_file, go =>
				{
					go.AddComponent<SkeletonAnimation>();
					go.AddComponent<MeshRenderer>();
					go.AddComponent<Enemy>().hitEffectCircle_Radius = 2f;
				});
			}
			var characters = new MasterDataTable<CharacterMasterData>();
			characters.LoadCSV("MasterData/Character");
			foreach (CharacterMasterData character in characters.Get())
			{
				Engine.RegisterPrefab(PathGenerator.GetCharacterFilePath(character.char_id), go =>
				{
					// 攻撃のアニメーションは中ほどで "hit" を出す
					SkeletonAnimation skeleton = go.AddComponent<SkeletonAnimation>();
					foreach (string attack in new[] { "Attack1", "Attack2", "Attack3" })
					{
						skeleton.midEvents.Add(new SkeletonAnimation.MidEvent { animation = attack, name = "hit" });
					}
					go.AddComponent<MeshRenderer>();
					Character chara = go.AddComponent<Character>();
					chara._skillEffectPrefabName = "2D_SkillAttack_01";
					chara._skillOneshotBuffEffectPrefabName = "2D_Buff_02";
				});
			}
		}
	}
}
