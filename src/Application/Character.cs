/*
 * Drives one player-side Spine character, either the main character or a support character, and
 * handles its attack and skill animations, sound, effects, bullets and a pooled shadow. Attacks
 * arrive through NotifyAttack, which plays the sound, the animation, the effect and the bullet in
 * that order. A support character also calls NotifyAttack by itself on a timer, and the bokosuka
 * events pause and resume that timer. The Spine Complete callback returns every attack and the
 * skill to a looping Idle, which lets the next attack or skill play. Start must run before any
 * attack, because it loads the animation parameters, the skeleton and the shadow.
 */
using System;
using UnityEngine;
using Game.Application.Event;

namespace Game.Application
{
    public class Character : MonoBehaviour
    {
        /// <summary>
        /// The value is also passed as the channel to PlaySeOverwrite, so Main uses 0 and Sub uses
        /// 1.
        /// </summary>
        public enum Mode
        {
            Main, // メインキャラ
            Sub, // サポートキャラ
        }

        /// <summary>
        /// The order of these values is relied on: Attack1 to Attack3 are 1 to 3 for the random
        /// pick, and playAttackEffect uses value minus 1 as the effect index, so Skill (4) maps to
        /// index 3.
        /// </summary>
        private enum State
        {
            Idle = 0,
            Attack1,
            Attack2,
            Attack3,
            Skill,

            Max,
        }

        [SerializeField]
        private string HitEffect; //HIT時のエフェクト

        [SerializeField]
        private string[] AttackEffect; //攻撃エフェクトのリスト

        [SerializeField]
        private string AttackSe; //攻撃SE

        [SerializeField]
        private string bullet;//弾の種類

        /// <summary>切り替え生成した方のスキルエフェクト</summary>
        public string _skillEffectPrefabNameSSR;
        /// <summary>切り替え生成した方のスキルエフェクト</summary>
        public string _skillEffectPrefabName;
        /// <summary>
        /// ワンショットのスキルバフエフェクト
        /// </summary>
        public string _skillOneshotBuffEffectPrefabName;

        /// <summary>
        /// Only this prefab's name, rotation and scale are used, to spawn a pooled copy in Start.
        /// </summary>
        [SerializeField]
        private GameObject shadow;

        private int id;
        private int slotNo;
        private Mode mode;
        private State state;

        private SpineAnimParamData animParam;
        private Spine.Unity.SkeletonAnimation skeletonAnimation;

        /// <summary>
        /// Seconds since the last attack animation actually started, compared against
        /// cancelFrameTime.
        /// </summary>
        private float cancelFrameTimer;
        private float cancelFrameTime;

        /// <summary>
        /// Used only in Sub mode: the seconds between automatic attacks, the time gathered toward
        /// the next one, and a pause flag set by bokosuka events.
        /// </summary>
        private float attackInterval = 0.0f;
        private float attackIntervalTimer = 0.0f;
        private bool isAttackStop = false;

        private void Start()
        {
            state = State.Attack1;
            animParam = Main.LoadManager.Load<SpineAnimParamData>(Game.Application.Utility.PathGenerator.GetSpineAnimParamDataPath());
            skeletonAnimation = GetComponent<Spine.Unity.SkeletonAnimation>();
            skeletonAnimation.state.Complete += ThrowComplete;
            skeletonAnimation.state.Event += ThrowEvent;
            callbackSkillEnd = null;
            Main.EventManager.OnBokosukaEvent += HandleBokosuka;

            // Converts the cancel frame count at 60 fps into seconds; for example, 30 frames gives
            // 0.5 s. Only param[0] is read, so every character shares one setting.
            cancelFrameTime = (1.0f / 60.0f) * animParam.param[0].cancelFrame;

            // The shadow lives in the "CharaEffect" pool, not under this object, so it has to be
            // shown, hidden and despawned by hand.
            shadowInstance = PathologicalGames.PoolManager.Pools["CharaEffect"].Spawn(shadow.name, this.transform.position, Quaternion.identity);
            shadowInstance.transform.rotation = shadow.transform.rotation;
            shadowInstance.transform.localScale = Vector3.Scale(this.transform.localScale, shadow.transform.localScale);
        }

        private void Update()
        {
            // UpdateSubMode may start an attack, which resets cancelFrameTimer to zero; the later
            // UpdateCancelFrame then adds this frame's delta.
            UpdateSubMode();
            UpdateCancelFrame();
        }
        private void OnDestroy()
        {
            // The event manager can already be gone during teardown, so the handler is removed
            // only when it still exists.
            if (Main.EventManager != null)
            {
                Main.EventManager.OnBokosukaEvent -= HandleBokosuka;
            }

            if (skeletonAnimation != null)
            {
                skeletonAnimation.state.Complete -= ThrowComplete;
                skeletonAnimation.state.Event -= ThrowEvent;
            }
        }

        /// <summary>
        /// Sets the id, slot and mode. In Sub mode it also loads the attack interval from master
        /// data for that id, so the id has to be assigned first.
        /// </summary>
        public void Initialize(int id, int slotNo, Mode mode)
        {
            this.id = id;
            this.slotNo = slotNo;
            this.mode = mode;

            if (this.mode == Mode.Sub)
            {
                InitializeSubMode();
            }
        }

        Transform shadowInstance;

        /// <summary>
        /// Returns the shadow to its pool and clears the reference, so a second call does nothing.
        /// The character's own GameObject is left as it is.
        /// </summary>
        public void Destroy()
        {
            if (shadowInstance != null)
            {
                PathologicalGames.PoolManager.Pools["CharaEffect"].Despawn(shadowInstance);
                shadowInstance = null;
            }
        }
        public void VisibleShadow()
        {
            if (shadowInstance != null)
            {
                shadowInstance.gameObject.SetActive(true);
            }
        }
        public void HiddenShadow()
        {
            if (shadowInstance != null)
            {
                shadowInstance.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 攻撃通知を受け取る
        /// </summary>
        public void NotifyAttack()
        {
            // The sound, the effect and the bullet play even when PlayAttackAnimation declines. In
            // that case the effect uses whatever state was set before.
            playAttackSe();

            PlayAttackAnimation();

            playAttackEffect();

            ShootBullet();

        }

        /// <summary>
        /// The shadow is a separate pooled object, so it is toggled together with this GameObject.
        /// </summary>
        public void setVisible(bool active)
        {
            this.gameObject.SetActive(active);

            if (active)
            {
                VisibleShadow();
            }
            else
            {
                HiddenShadow();
            }

        }


        /// <summary>
        /// サポートキャラのモードを初期化
        /// </summary>
        public void InitializeSubMode()
        {
            var characterData = Main.MasterDataManager.GetCharacterMasterData(this.id);

            // 攻撃間隔の設定
            this.isAttackStop = false;
            this.attackInterval = characterData.char_atk_intvl;
            // A random starting phase inside one interval keeps several support characters from
            // attacking on the same frame.
            this.attackIntervalTimer = UnityEngine.Random.Range(0.0f, this.attackInterval);
        }

        /// <summary>
        /// サポートキャラのモードの更新
        /// </summary>
        private void UpdateSubMode()
        {
            if (this.mode != Mode.Sub)
            {
                return;
            }

            if (this.isAttackStop)
            {
                return;
            }

            this.attackIntervalTimer += Time.deltaTime;

            if (this.attackInterval < this.attackIntervalTimer)
            {
                // Subtracting the interval, rather than resetting to zero, keeps the overshoot.
                // For example, with an interval of 1.0 and a timer of 1.02, the next attack counts
                // from 0.02. At most one attack fires per frame.
                this.attackIntervalTimer -= this.attackInterval;

                NotifyAttack();

                SupportStatusArgs eventData = new SupportStatusArgs(SupportStatusArgs.EventKind.Attack, this.slotNo);
                // Reports the automatic attack, tagged with this character's slot, to other
                // listeners.
                Main.EventManager.SendUpdateSupportStatus(this, eventData);
            }
        }


        /// <summary>
        /// キャンセルフレームの更新
        /// </summary>
        private void UpdateCancelFrame()
        {
            cancelFrameTimer += Time.deltaTime;
        }

        /// <summary>
        /// 攻撃アニメーションを再生できる状態か
        /// </summary>
        private bool CanPlayAttackAnimation()
        {
            // A running skill blocks attacks until ThrowComplete sets the state back to Idle.
            if (state == State.Skill)
            {
                return false;
            }

            // キャンセルフレームが使われていた場合
            if (animParam.param[0].isUseCancelFrame)
            {
                // Blocks a new attack until the cancel time has passed since the last attack
                // started.
                if (cancelFrameTimer < cancelFrameTime)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 攻撃指示アニメーションを再生
        /// キャンセルフレームが使用されるキャラの場合、
        /// 指示されたアニメーションがすぐ再生されない場合があります
        /// </summary>
        private void PlayAttackAnimation()
        {
            if (!CanPlayAttackAnimation())
            {
                return;
            }

            // A random attack state is picked each time, so the same attack can repeat.
            ChangeAnimationState();

            switch (state)
            {
                case State.Attack1:
                    {
                        skeletonAnimation.state.SetAnimation(0, "Attack1", false);
                    }
                    break;

                case State.Attack2:
                    {
                        skeletonAnimation.state.SetAnimation(0, "Attack2", false);
                    }
                    break;

                case State.Attack3:
                    {
                        skeletonAnimation.state.SetAnimation(0, "Attack3", false);
                    }
                    break;
            }

            // The timer restarts only when an animation was actually started.
            cancelFrameTimer = 0.0f;
        }

        /// <summary>
        /// アニメーションの状態を遷移させる
        /// </summary>
        private void ChangeAnimationState()
        {
            // The integer Range excludes its maximum, so the +1 makes the result 1, 2 or 3, which
            // is Attack1 to Attack3.
            int random = UnityEngine.Random.Range((int)State.Attack1, (int)State.Attack3+1);
            state = (State)global::System.Enum.ToObject(typeof(State), random);
        }

        /// <summary>
        /// スキルアニメーションを再生
        /// </summary>
        private Action callbackSkillEnd;
        /// <summary>
        /// Switching to Skill blocks attacks until the Skill animation completes. The callback runs
        /// from ThrowComplete at that point.
        /// </summary>
        public void PlaySkillAnimation(Action callback)
        {
            state = State.Skill;

            PlaySkillAuraEffect();

            skeletonAnimation.state.SetAnimation(0, "Skill", false);

            callbackSkillEnd = callback;
        }

        /// <summary>
        /// 攻撃SEのの再生
        /// </summary>
        private void playAttackSe()
        {
            if (!string.IsNullOrEmpty(AttackSe))
            {
                Main.AudioManager.PlaySeOverwrite(AttackSe, (int)mode);
            }

        }

        /// <summary>
        /// アニメーションの完了通知
        /// </summary>
        private void ThrowComplete(Spine.TrackEntry trackEntry)
        {
            // Any attack or skill that finishes hands control back to a looping Idle, which also
            // lets the next attack or skill play.
            if (trackEntry.Animation.Name == "Attack1" || trackEntry.Animation.Name == "Attack2" || trackEntry.Animation.Name == "Attack3" || trackEntry.Animation.Name == "Skill")
            {
                state = State.Idle;
                skeletonAnimation.state.SetAnimation(0, "Idle", true);
            }

            if (trackEntry.Animation.Name == "Skill")
            {
                if (callbackSkillEnd != null)
                    callbackSkillEnd();
            }
        }



        /// <summary>
        /// イベント通知
        /// </summary>
        private void ThrowEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            // Every Spine event on an attack animation spawns a hit effect, whatever the event's
            // name is.
            if (trackEntry.Animation.Name == "Attack1" || trackEntry.Animation.Name == "Attack2" || trackEntry.Animation.Name == "Attack3")
            {
                PlayHitEffect();
            }
        }

        /// <summary>
		/// HITエフェクトを再生
		/// </summary>
        private void PlayHitEffect()
        {
            if (string.IsNullOrEmpty(HitEffect))
            {
                return;
            }

            // The scene object is looked up again on each hit.
            StageScene stageScene = GameObject.Find("Scene").GetComponent<StageScene>();
            // The flag tells the controller whether the hit comes from the main character, and the
            // slot identifies which support character it is.
            stageScene.GetComponent<HitEffectController>().SpawnHitEffect(HitEffect, GetHitEffectPos(), this.mode == Mode.Main, slotNo);
        }

        /// <summary>
        /// スキルオーラのエフェクトの再生
        /// </summary>
        private void PlaySkillAuraEffect()
        {
            Vector3 pos = this.transform.position;
            // The aura spawns 0.35 units above the character's position.
            Vector3 offset = new Vector3(pos.x, this.transform.position.y + 0.35f, this.transform.position.z);

            PathologicalGames.PoolManager.Pools["Particles"].Spawn("2D_Buff_01", offset, Quaternion.identity);
        }

        /// <summary>
        /// レベルアップエフェクトの再生
        /// </summary>
        public void LevelUpEffect()
        {
            Vector3 pos = this.transform.position;
            Vector3 offset = new Vector3(pos.x, this.transform.position.y, this.transform.position.z);

            PathologicalGames.PoolManager.Pools["Particles"].Spawn("2D_Buff_03", offset, Quaternion.identity);
        }

        /// <summary>
        /// 覚醒エフェクトの再生
        /// </summary>
        public void KAKUSEIEffect()
        {
            Vector3 pos = this.transform.position;
            Vector3 offset = new Vector3(pos.x, this.transform.position.y, this.transform.position.z);

            PathologicalGames.PoolManager.Pools["Particles"].Spawn("2D_Buff_04", offset, Quaternion.identity);
        }

        /// <summary>
        /// 出現エフェクトの再生
        /// </summary>
        public void Spawnffect()
        {
            Vector3 pos = this.transform.position;
            Vector3 offset = new Vector3(pos.x, this.transform.position.y, this.transform.position.z);

            Transform effect = PathologicalGames.PoolManager.Pools["Particles"].Spawn("2D_Spawn_01", offset, Quaternion.identity);

            // Copies y into z and scales the result by 0.6. For example, a scale of (2, 2, 1)
            // becomes (1.2, 1.2, 1.2).
            var scale = this.transform.localScale; scale.z = scale.y;
            var supScale = new Vector3(0.6f, 0.6f, 0.6f);
            effect.transform.localScale = Vector3.Scale(scale, supScale);
        }

        /// <summary>
        /// キャラクター表示
        /// </summary>
        public void PopupCharacter()
        {
            Spawnffect();
            // The object is shown 0.35 s after the spawn effect starts. The method is called by
            // its string name, so renaming delayPopupCharacter stops this call.
            Invoke("delayPopupCharacter", 0.35f);

        }
        /// <summary>
        /// ディレイしてキャラクター表示
        /// </summary>
        public void delayPopupCharacter()
        {
            this.gameObject.SetActive(true);
            VisibleShadow();
        }

        /// <summary>
        /// HITエフェクトの発生位置取得
        /// </summary>
        /// <returns>HITエフェクトの発生位置</returns>
        private Vector3 GetHitEffectPos()
        {
            //結果戻し変数
            Vector3 resultPos = new Vector3(0,0);
            //シーン情報
            StageScene stageScene = GameObject.Find("Scene").GetComponent<StageScene>();


            //該当する場所情報が取れたら
            if (stageScene != null)
            {
                // The sign of the local x decides the side. The main character uses areas 1 and 2,
                // and a support character uses 0 and 3.
                var lr = this.transform.localPosition;  //右寄りか左寄りか
                bool isL = lr.x < 0;

                switch (mode)
                {
                    case Mode.Main: resultPos = stageScene.getHitEffectPos(isL ? 1 : 2); break; //敵から見たメインの場合は左右入れ替え
                    case Mode.Sub: resultPos = stageScene.getHitEffectPos(isL ? 0 : 3); break;  //敵から見たサポートの場合は左右入れ替え
                }
            }

            //結果戻す
            return resultPos;
        }


        /// <summary>
        /// 攻撃エフェクトの再生
        /// </summary>
        private void playAttackEffect()
        {
            // Attack1 to Attack3 map to indices 0 to 2, and Skill maps to 3. Idle gives -1 and
            // plays nothing.
            int index = (int)(state) - 1;

            // An effect plays only when the array is long enough for that index; otherwise this
            // step is skipped.
            if (index >= 0 && AttackEffect.Length >= index + 1)
            {

                var effect = PathologicalGames.PoolManager.Pools["CharaEffect"].Spawn(AttackEffect[index],
                    this.transform.position, Quaternion.identity);
                if (effect != null)
                {

                    // z takes y's value, so the effect scales evenly with the character.
                    var scale = this.transform.localScale; scale.z = scale.y;
                    effect.transform.localScale = scale;


                    //CharaEffect
                    string layerName = skeletonAnimation.GetComponent<MeshRenderer>().sortingLayerName;
                    int layerOrder = skeletonAnimation.GetComponent<MeshRenderer>().sortingOrder;
                    // One order above the character's mesh, so the effect draws in front of it.
                    SetSortingLayerAllFamily(effect.transform, layerName, layerOrder + 1);
                }
            }
        }

        /// <summary>
        /// エフェクト用に親のレンダラーのソートレイヤーを指定する
        /// </summary>
        /// <param name="parent">Parent.</param>
        private void SetSortingLayerAllFamily(Transform parent, string sortingLayerName, int sortingOrder)
        {

            // Walks every descendant, but only renderers that sit on a ParticleSystem change; the
            // root passed in keeps its own settings.
            if (parent.childCount > 0)
            {
                foreach (Transform child in parent)
                {
                    var ps = child.GetComponent<ParticleSystem>();
                    if (ps != null)
                    {
                        ps.GetComponent<Renderer>().sortingLayerName = sortingLayerName;
                        ps.GetComponent<Renderer>().sortingOrder = sortingOrder;
                    }

                    SetSortingLayerAllFamily(child.transform, sortingLayerName, sortingOrder);

                }
            }
        }

        /// <summary>
        /// 弾を発射する
        /// </summary>
        private void ShootBullet()
        {
            // No bullet is fired when the bullet name is empty.
            if (!string.IsNullOrEmpty(bullet))
            {
                //オブジェクト取得
                var att = GetComponent<SpineAttacher>();
                // The bullet starts at the transform supplied by SpineAttacher and is always shot
                // along +y.
                Transform BulletAttach = att.getTransform();
                Vector3 direction = new Vector3(0, 1);
                //弾取得
                var shootBullet = PathologicalGames.PoolManager.Pools["CharaEffect"].Spawn(bullet, BulletAttach.position, Quaternion.identity);

                if (shootBullet != null)
                {
                    shootBullet.GetComponent<BulletControl>().StartShoot(BulletAttach.position, direction);

                }
            }

        }

        private void HandleBokosuka(object sender, OnBokosukaEventArgs e)
        {
            // Only support characters react. Start and Result pause the timer, and TapAlert and
            // Finish resume it; other kinds leave the flag as it is.
            if (this.mode == Mode.Sub)
            {
                if (e.Event == OnBokosukaEventArgs.EventKind.Start)
                {
                    this.isAttackStop = true;
                }
                else if (e.Event == OnBokosukaEventArgs.EventKind.TapAlert)
                {
                    this.isAttackStop = false;
                }
                else if (e.Event == OnBokosukaEventArgs.EventKind.Result)
                {
                    this.isAttackStop = true;
                }
                else if (e.Event == OnBokosukaEventArgs.EventKind.Finish)
                {
                    this.isAttackStop = false;
                }
            }
        }

        public int GetId()
        {
            return this.id;
        }
    }
}
