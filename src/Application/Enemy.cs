/*
 * Controls a pooled enemy that has arbitrary-size HP and gold amounts. Initialize sets up each
 * spawn, and NotifyDamage lowers HP. When HP reaches zero, NotifyDamage plays the death effect,
 * drops gold and element orbs, plays a sound and reports a boss kill. After that, Update fades the
 * materials out and sends a Despawned event once DEATH_TIME has passed. Bokosuka tap events
 * briefly play Damage and then freeze the skeleton. The pool hooks OnSpawned and OnDespawned add
 * and remove the event handlers on each reuse.
 */
using System;
using UnityEngine;
using Game.System;
using Game.System.Utility;
using Game.Application.Utility;
using Game.Application.Common;
using Game.System.Http.Network;
using Game.Application.Event;
using Mr;

namespace Game.Application
{
    /// <summary>
    /// 敵
    /// </summary>
    public class Enemy : MonoBehaviour
    {
		/// <summary>
		/// The color fade below loses 2 per second, so it reaches zero after exactly this half
		/// second.
		/// </summary>
		private const float DEATH_TIME = 0.5f;

		[SerializeField]
		private GameObject shadow;

		// 体力
		public global::System.Numerics.BigInteger HP_MAX { get; private set; }
		/// <summary>
		/// Zero or less counts as dead: Update starts fading, and NotifyDamage ignores further
		/// hits.
		/// </summary>
		public global::System.Numerics.BigInteger HP { get; private set; }
		public global::System.Numerics.BigInteger Gold { get; private set; }
		public int GoldNum { get; private set; }

		public string Name{ get; private set;}

		private Spine.Unity.SkeletonAnimation skeletonAnimation;


        /// <summary>
        /// Describe the hit circle in unscaled units. Awake and getHitEffectPos multiply them by
        /// the local scale.
        /// </summary>
        public Vector2 hitEffectCircle_Offset;
        public float hitEffectCircle_Radius;

        /// <summary>モンスタータイプ</summary>
        private EnemyType type;

        /// <summary>ボスフラグ</summary>
        private bool isBoss;

        /// <summary>ボーナスフラグ</summary>
        private bool isBonus;

        /// <summary>属性</summary>
        private AttributeType attribute;
        
		private StageGoldManager goldManager;
		private StageElementOrbManager elementOrbManager;


        // フェードように色データを格納する
        private Color fadeColor;

        /// <summary>
        /// テクスチャーのフェード値
        /// </summary>
        private float textureFadeOut;

        // 削除完了までの時間
        private float deathTimer;
        // 完全に敵の削除処理を行うかのフラグ
        private bool isFixDead;

        /// <summary>
        /// Resets the scale, the fade and the dead flag, because pooled instances come back with
        /// the values from their last life.
        /// </summary>
        void OnSpawned()
        {
            isFixDead = false;

            this.transform.localScale = Vector3.one;
            fadeColor = new Color(1f, 1f, 1f, 1f);
            textureFadeOut = 0;
            // Sets every material's color and texture fade back to fully visible.
            for (int i = 0; i < GetComponent<MeshRenderer>().materials.Length; i++)
            {
                GetComponent<MeshRenderer>().materials[i].SetColor("_Color", fadeColor);
                GetComponent<MeshRenderer>().materials[i].SetFloat("_TextureFade", textureFadeOut);
            }

			// Awake also subscribes, so the handler is removed first and each spawn holds it once,
			// until the despawn hook removes it.
			Main.EventManager.OnBokosukaEvent -= HandleBokosukaEvent;
			Main.EventManager.OnBokosukaEvent += HandleBokosukaEvent;

			// This subscription is added on each spawn and removed in OnDespawned, so it is held
			// once per life.
			skeletonAnimation.state.Complete += ThrowComplete;

			RestartAnimation();
        }

        private void OnDespawned()
        {
			Main.EventManager.OnBokosukaEvent -= HandleBokosukaEvent;

			skeletonAnimation.state.Complete -= ThrowComplete;
        }

		private void OnDestroy()
		{
			if(Main.EventManager != null)
			{
				Main.EventManager.OnBokosukaEvent -= HandleBokosukaEvent;
			}

			skeletonAnimation.state.Complete -= ThrowComplete;

		}

		/// <summary>
		/// Caches the scene managers and publishes this enemy's hit circle to StageUtility. For
		/// example, an offset of (0, 1), a scale of (2, 2) and a radius of 3 give the local
		/// position plus (0, 2), with a radius of 3.
		/// </summary>
		private void Awake()
		{
			this.skeletonAnimation = GetComponent<Spine.Unity.SkeletonAnimation>();

			goldManager = GameObject.Find("Scene").GetComponent<StageGoldManager>();
			elementOrbManager = GameObject.Find("Scene").GetComponent<StageElementOrbManager>();

			this.fadeColor = new Color(1f, 1f, 1f, 1f);
            this.textureFadeOut = 0;
			Main.EventManager.OnBokosukaEvent += HandleBokosukaEvent;


			StageUtility stageUtil = GameObject.Find("Scene").GetComponent<StageUtility>();
			if (stageUtil != null)
			{
				Vector3 addOffset = new Vector3(hitEffectCircle_Offset.x * this.transform.localScale.x, hitEffectCircle_Offset.y * this.transform.localScale.y);
				stageUtil.enemyCollidorCirclePos = this.transform.localPosition + addOffset;
				stageUtil.enemyCollidorCircleRadius= this.transform.localScale.x* (hitEffectCircle_Radius / 2);
			}

		}

        /// <summary>
        /// While dead, the color falls by 2 per second until it reaches zero at 0.5 s, and the
        /// texture fade rises by 3 per second until it reaches 1 at about 0.33 s. Once DEATH_TIME
        /// is reached, isFixDead stops this branch, so the Despawned event is sent once.
        /// </summary>
        void Update()
        {
            //削除処理中か
            if (HP <= 0 && !isFixDead)
            {

                //死亡したらフェードして削除
                fadeColor.r -= Time.deltaTime * 2f;
                fadeColor.g -= Time.deltaTime * 2f;
                fadeColor.b -= Time.deltaTime * 2f;
                fadeColor.a -= Time.deltaTime * 2f;
                textureFadeOut += Time.deltaTime * 3;
                fadeColor.r = Math.Max(0, fadeColor.r);
                fadeColor.g = Math.Max(0, fadeColor.g);
                fadeColor.b = Math.Max(0, fadeColor.b);
                fadeColor.a = Math.Max(0, fadeColor.a);
                // The clamps keep the values in the 0 to 1 range when a long frame overshoots.
                textureFadeOut = Math.Min(1f, textureFadeOut);

                for (int i = 0; i < GetComponent<MeshRenderer>().materials.Length; i++)
                {
                    GetComponent<MeshRenderer>().materials[i].SetColor("_Color", fadeColor);
                    GetComponent<MeshRenderer>().materials[i].SetFloat("_TextureFade", textureFadeOut);
                }
                //時間で削除
                deathTimer += Time.deltaTime;
                if (DEATH_TIME <= deathTimer)
                {
                    //完全に削除実行
                    isFixDead = true;

                    // A despawn has no damage amount, so the default value is passed.
                    EnemyStatusArgs eventData = new EnemyStatusArgs(EnemyStatusArgs.EventKind.Despawned, this.type, this.attribute, this.isBonus, default);
                    Main.EventManager.SendUpdateEnemyStatus(this, eventData);
                }
            }

        }

        /// <summary>
        /// 敵モンスター初期化
        /// </summary>
        /// <param name="id"></param>
        public void Initialize(string name, EnemyType type, global::System.Numerics.BigInteger hp, global::System.Numerics.BigInteger gold, int goldNum, float scale, bool isBonus, AttributeType attribute)
        {
			Name = name;

            HP_MAX = hp;
            HP = hp;

            Gold = gold;
            GoldNum = goldNum;

            this.type = type;
            // Every type other than Normal counts as a boss.
            this.isBoss = (type == EnemyType.Normal) ? false : true;
            this.isBonus = isBonus;
            this.attribute = attribute;

            //大きさを変更する
            this.transform.localScale = new Vector3(scale * this.transform.localScale.x, scale * this.transform.localScale.y, 1.0f);

            // OnSpawned reset the scale to one, so the line above applies the scale factor from 1;
            // z is forced to 1.
            skeletonAnimation.state.SetAnimation(0, "Idle", true);

            //影
            Transform trans = PathologicalGames.PoolManager.Pools["CharaEffect"].Spawn(shadow.name, this.transform.position, Quaternion.identity);
            // The shadow copies the prefab's rotation and takes its scale multiplied by this
            // enemy's scale.
            trans.transform.rotation = shadow.transform.rotation;
            trans.transform.localScale = new Vector2(shadow.transform.localScale.x * this.transform.localScale.x, shadow.transform.localScale.y * this.transform.localScale.y);

        }


		/// <summary>
		/// ダメージ通知
		/// </summary>
		/// <param name="damage">Damage.</param>
		public void NotifyDamage(global::System.Numerics.BigInteger damage, bool isCritical = false, bool isReaction = true, bool isDispDamage = true, bool isSendDamageEvent = true) 
		{

            // Returns early when already dead, so rewards and death events happen only once.
            if (HP <= 0)
			{
				return;
			}

            //ダメージログ出力
            if (isSendDamageEvent)
            {
                // The damage event carries the raw damage, before HP is clamped.
                EnemyStatusArgs eventData = new EnemyStatusArgs(EnemyStatusArgs.EventKind.Damaged, this.type, this.attribute, this.isBonus, damage);
                Main.EventManager.SendUpdateEnemyStatus(this, eventData);
            }

            //HP
            HP = HP - damage;

			// Clamps at zero, so overkill damage never leaves HP negative.
			HP = MathEx.Max(0, HP);

            if (isDispDamage)
            {
                // The number pops up at the screen point of world position (0, 1.5), not over this
                // enemy.
                Vector2 telopPos = (Vector2)Camera.main.WorldToScreenPoint(new Vector2(0, 1.5f));
                var telop = PathologicalGames.PoolManager.Pools["TelopCanvasPool"].Spawn("Numbers", telopPos, Quaternion.identity);
                string damageCallout;
                string damageMagnitudeOrder;
                // The damage text is split into two parts, which are joined for display.
                damage.ToString().ConvertToNumerationJPN(out damageCallout, out damageMagnitudeOrder);
                Numbers.DamageType dmgType = isCritical ? Numbers.DamageType.Critical : Numbers.DamageType.Normal;
                telop.gameObject.GetComponent<Numbers>().setDamage( damageCallout + damageMagnitudeOrder, dmgType);
            }


            if (HP <= 0)
            {
				//死亡フラグ
                deathTimer = 0.0f;
                //死亡エフェクト
                float size = this.transform.localScale.x;

                var effect = PathologicalGames.PoolManager.Pools["Particles"].Spawn("EFFECT_ENEMY_DEATH_0001");
                float scaleFactor = 2.0f;
                // The effect scales with the enemy. For example, a size of 1.5 gives a scale of 3,
                // placed 3.75 units above the enemy.
                effect.transform.localScale = Vector3.one * size * scaleFactor;

                float offsetY = 2.5f;
                effect.transform.localPosition = this.transform.localPosition + new Vector3(0.0f, size * offsetY, 0.0f);

                //落とすゴールド
                Gold = BattleCalculator.BoostGoldBySkill(Gold, Main.Registry.BattleStatus.SkillData, isBoss, isBonus);                
			    Vector2 pos1 = this.gameObject.transform.position;
			    pos1.y += 1.25f;
                // The gold is shared across GoldNum pieces, spawned 1.25 units above the enemy.
                goldManager.CreateGolds(pos1, (uint)GoldNum, Gold);

                 //落とすエレメント
			    Vector2 pos2 = this.gameObject.transform.position;
			    pos2.y += 1.25f;

                float dropElementProb = BattleCalculator.CalcDropElementProbability(Main.Registry.BattleStatus.SkillData);
                // Each full 100 of probability gives one orb for certain, and the rest is a single
                // roll. For example, 250 rolls at 250, 150 and 50, which gives 2 orbs plus a 50
                // percent chance of a third. A value of 0 or less drops nothing.
                for (; 0.0f < dropElementProb; dropElementProb -= 100.0f)
                {
                    float rand = UnityEngine.Random.Range(0.0f, 100.0f);
                    if (rand <= dropElementProb)
                    {
                        AttributeType element = BattleCalculator.CalcDropElementType();
                        elementOrbManager.CreateElementOrb(pos2, 1.0f, element);
                    }
                }

				// SE
				string seName = string.Empty;
				// A bonus enemy's sound takes priority over a boss's, and a boss's over a normal
				// enemy's.
				if(isBonus)
				{
					seName = "SE_BTL_BONUSDEATH_0001";
				}
				else if(isBoss)
				{
					seName = "SE_BTL_BOSSDEATH_0001";
				}
				else
				{
					seName = "SE_BTL_DEATH_0001";
				}
				Main.AudioManager.PlaySe(seName);

				// ぼこすか終了
				BokosukaStopAnimation();

                // Only bosses report a successful boss battle.
                if (isBoss)
                {
                    Main.EventManager.SendSuccessfulBossBattle(this, EventArgs.Empty);
                }
            }
            else
            {
				// A surviving enemy plays Damage only when a reaction is requested; ThrowComplete
				// returns it to Idle.
				if(isReaction)
				{
					skeletonAnimation.state.SetAnimation(0, "Damage", false);
				}
			}
		}

		/// <summary>
		/// ステージがクリアした場合のアニメーションの停止
		/// </summary>
		public void StopAnimation()
		{
			// The time scale is set to zero before Idle is set, so the skeleton freezes on Idle's
			// first pose.
			skeletonAnimation.state.TimeScale = 0.0f;
			skeletonAnimation.state.SetAnimation(0, "Idle", true);
		}

		public void SetAnimationTimescaleZero()
		{
			skeletonAnimation.state.TimeScale = 0.0f;
		}

        public void BokosukaStopAnimation()
        {
            skeletonAnimation.state.TimeScale = 1f;
            skeletonAnimation.state.SetAnimation(0, "Damage", false);
            // Damage plays at normal speed for 0.08 to 0.15 s and then freezes in mid pose. The
            // freeze is called by its string name, so renaming that method stops it.
            Invoke("SetAnimationTimescaleZero", UnityEngine.Random.Range( 0.08f, 0.15f)); 
        }

        /// <summary>
        /// ボスの出現時にアニメーションのスピードをリセットする
        /// </summary>
        public void RestartAnimation()
        {
            skeletonAnimation.state.TimeScale = 1f;
        }

        /// <summary>
        /// 引数のエリアのドロップ位置を返す
        /// 敵の場合は、当たり判定の座標ベースにして返す
        /// </summary>
        /// <returns>ドロップ座標</returns>
        public Vector2 getHitEffectPos(int area)
		{
            Vector2 resultPos;
			// 中心点
			Vector3 scale = new Vector3(this.transform.localScale.x, this.transform.localScale.y) * (hitEffectCircle_Radius / 2f);

			// 円のオフセット
			Vector3 addOffset = new Vector3( hitEffectCircle_Offset.x* this.transform.localScale.x, hitEffectCircle_Offset.y*this.transform.localScale.y);

			//四分円の範囲をベクター外のリストで用意
			Vector2[] quarter = { new Vector2(0.0f, 0.25f), new Vector2(0.25f, 0.5f), new Vector2(0.5f, 0.75f), new Vector2(0.75f, 1.0f) };
			// The square root of a uniform value spreads the points evenly over the circle's area
			// instead of bunching them at the center. The radius is the x scale times half of
			// hitEffectCircle_Radius.
			double randR = Math.Sqrt(UnityEngine.Random.Range(0f, 1f)) * scale.x;
			// Each area is one quarter turn. An area outside 0 to 3 goes past the end of the
			// array.
			float ramdA = UnityEngine.Random.Range(quarter[area].x, quarter[area].y) * 2f * Mathf.PI;
			float ranX = Mathf.Sin(ramdA) * (float)randR;
			// x uses the sine and y the cosine, so the angle runs clockwise from +y. Area 0 is
			// upper right, 1 lower right, 2 lower left and 3 upper left.
			float ranY = Mathf.Cos(ramdA) * (float)randR;
			// The result is the circle offset plus the random point; the transform's position is
			// not added.
			resultPos =new Vector2(ranX + addOffset.x, ranY + addOffset.y);

            return resultPos;
        }

        private void ThrowComplete(Spine.TrackEntry trackEntry)
        {
            // Only the Damage animation returns to a looping Idle when it ends.
            if (trackEntry.Animation.Name == "Damage")
            {
                skeletonAnimation.state.SetAnimation(0, "Idle", true);
            }
        }

        /// <summary>
        /// ぼこすか関連のイベントが飛んできたら動作を停止させる
        /// </summary>
        private void HandleBokosukaEvent(object sender, OnBokosukaEventArgs e)
        {
            // Reacts only to Tap events whose value is exactly 1.0.
            if (e.Event == OnBokosukaEventArgs.EventKind.Tap && e.value == 1.0f)
            {
                BokosukaStopAnimation();
            }
        }
    }
}
