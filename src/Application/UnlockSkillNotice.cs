/*
 * Tracks, for each of five alliance slots, when the leader's active skill and two passive skills
 * become affordable to unlock, and lights notice images. Three parallel lists hold one status per
 * slot. Start and CreateSkillNoticeList build them from the deck and battle status. Update
 * promotes LOCK to UNLOCK and enables an image. The Check methods hide images, and Close turns
 * UNLOCK into CHECK so the notice is not raised again. Deck fix-updates and prestige rebuild the
 * lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.Application.Utility;
using Game.System.Utility;

namespace Game.Application
{
    public class UnlockSkillNotice : MonoBehaviour
    {
        public enum CheckStatus
        {
            /// <summary>
            /// An empty slot, or a skill whose level is already above 0; Update never changes it.
            /// </summary>
            NO,
            /// <summary>
            /// A level-0 skill waiting to become affordable; the only status Update acts on.
            /// </summary>
            LOCK,
            /// <summary>
            /// Set by Update when the unlock became possible and the notice image was turned on.
            /// </summary>
            UNLOCK,
            /// <summary>
            /// Set by Close from UNLOCK and kept until the lists are rebuilt, so the same skill
            /// does not notify again.
            /// </summary>
            CHECK,
        }
        // チェック状態
        private List<CheckStatus> activeSkillUnlockCheck;
        /// <summary>
        /// Index d in each list is alliance slot d, from 0 to 4.
        /// </summary>
        private List<CheckStatus> passiveSkill1UnlockCheck;
        private List<CheckStatus> passiveSkill2UnlockCheck;

        /// <summary>
        /// Found in Start under the root's child named Scene; Update reads its GoldManager.
        /// </summary>
        private StageScene stageScene = null;

        [SerializeField]
        private Image activeSkillUnlockNoticeImage;
        [SerializeField]
        private Image passiveSkillUnlockNoticeImage;

        private void Start()
        {
            Transform t = transform.GetRootTransform();
            this.stageScene = t.Find( "Scene" ).GetComponent<StageScene>();

            // Both handlers rebuild the lists; subscribing in Start means events from before Start
            // are not seen.
            Main.EventManager.OnUpdateDeck += this.HandleUpdateDeck;
            Main.EventManager.OnPrestige += this.HandlePrestige;

            this.activeSkillUnlockCheck = new List<CheckStatus>();
            this.passiveSkill1UnlockCheck = new List<CheckStatus>();
            this.passiveSkill2UnlockCheck = new List<CheckStatus>();
            // ゲーム開始時にスキル開放済個数を取得
            for ( int d = 0; d < 5; ++d )
            {
                // The loop assumes Alliance has at least five entries.
                var leaderData = Main.Registry.Deck.Data.Alliance[ d ];

                // リーダーに顕現者がいない
                if ( leaderData.LeaderID == 0 )
                {
                    // An empty slot gets NO in all three lists so that indices stay aligned by
                    // slot.
                    this.activeSkillUnlockCheck.Add( CheckStatus.NO );
                    this.passiveSkill1UnlockCheck.Add( CheckStatus.NO );
                    this.passiveSkill2UnlockCheck.Add( CheckStatus.NO );
                    continue;
                }
                // 同盟ごとに所持スキル数取得
                if ( Main.Registry.BattleStatus.Status.GetActiveSkillLevel( d ) == 0 )
                {
                    // Only a skill still at level 0 starts as LOCK and can later trigger a notice.
                    this.activeSkillUnlockCheck.Add( CheckStatus.LOCK );
                } else
                {
                    this.activeSkillUnlockCheck.Add( CheckStatus.NO );
                }
                // Passive indices 0 and 1 fill the first and second passive lists.
                if ( Main.Registry.BattleStatus.Status.GetPassiveSkillLevel( d, 0 ) == 0 )
                {
                    this.passiveSkill1UnlockCheck.Add( CheckStatus.LOCK );
                } else
                {
                    this.passiveSkill1UnlockCheck.Add( CheckStatus.NO );
                }
                if ( Main.Registry.BattleStatus.Status.GetPassiveSkillLevel( d, 1 ) == 0 )
                {
                    this.passiveSkill2UnlockCheck.Add( CheckStatus.LOCK );
                } else
                {
                    this.passiveSkill2UnlockCheck.Add( CheckStatus.NO );
                }
            }
        }

        private void Update()
        {
            for ( int d = 0; d < 5; ++d )
            {
                // Empty slots are skipped, so the leader lookups below only run for occupied
                // slots.
                PartyData partyData = Main.Registry.Deck.Data.Alliance[ d ];
                if ( partyData.LeaderID == 0 && this.activeSkillUnlockCheck != null )
                {
                    continue;
                }

                // スキル開放可能か
                if ( Main.Registry.BattleStatus.Status.Alliancelevel >= Main.MasterDataManager.GetActiveSkillMaster( Main.Registry.UnitData.GetUnitData( partyData.LeaderID ).ActiveSkillIDs[ 0 ] ).act_skill_rels_unitlv &&
                    this.stageScene.GoldManager.HaveGold( BattleCalculator.CalcActiveSkillNextLevelGold( Main.MasterDataManager.GetCharacterMasterData( Main.Registry.UnitData.GetUnitData( partyData.LeaderID ).ID ).char_act_skill_id, 0 ) ) &&
                    this.activeSkillUnlockCheck[ d ] == CheckStatus.LOCK
                    )
                {
                    // The active unlock needs three things: the alliance level must reach
                    // act_skill_rels_unitlv of the leader's first active skill, there must be
                    // enough gold for the level-0 step, and the status must be LOCK. For example,
                    // level 10 against a requirement of 12 stays LOCK.
                    this.activeSkillUnlockNoticeImage.enabled = true;
                    this.activeSkillUnlockCheck[ d ] = CheckStatus.UNLOCK;
                }
                // Passive unlocks check only gold for the level-0 step of char_psv_skill1, with no
                // level requirement.
                if ( this.stageScene.GoldManager.HaveGold( BattleCalculator.CalcPassiveSkillNextLevelGold( Main.MasterDataManager.GetCharacterMasterData( Main.Registry.UnitData.GetUnitData( partyData.LeaderID ).ID ).char_psv_skill1, 0 ) ) &&
                    this.passiveSkill1UnlockCheck[ d ] == CheckStatus.LOCK )
                {
                    // One image is shared by both passive skills, so either passive skill turns it
                    // on.
                    this.passiveSkillUnlockNoticeImage.enabled = true;
                    this.passiveSkill1UnlockCheck[ d ] = CheckStatus.UNLOCK;
                }
                // Same gold-only check for char_psv_skill2 against the second passive list.
                if ( this.stageScene.GoldManager.HaveGold( BattleCalculator.CalcPassiveSkillNextLevelGold( Main.MasterDataManager.GetCharacterMasterData( Main.Registry.UnitData.GetUnitData( partyData.LeaderID ).ID ).char_psv_skill2, 0 ) ) &&
                    this.passiveSkill2UnlockCheck[ d ] == CheckStatus.LOCK )
                {
                    this.passiveSkillUnlockNoticeImage.enabled = true;
                    this.passiveSkill2UnlockCheck[ d ] = CheckStatus.UNLOCK;
                }
            }
        }

        // アクティブスキル確認時の処理
        public void CheckActiveSkill()
        {
            // Hides the image only; statuses stay UNLOCK until Close.
            this.activeSkillUnlockNoticeImage.enabled = false;
        }

        // パッシブスキル確認時の処理
        public void CheckPassiveSkill()
        {
            this.passiveSkillUnlockNoticeImage.enabled = false;
        }

        // 閉じるボタン処理
        public void Close()
        {
            for ( int d = 0; d < 5; ++d )
            {
                // Only UNLOCK entries change; LOCK entries can still notify later.
                if ( this.activeSkillUnlockCheck[ d ] == CheckStatus.UNLOCK )
                {
                    this.activeSkillUnlockCheck[ d ] = CheckStatus.CHECK;
                }
                if ( this.passiveSkill1UnlockCheck[ d ] == CheckStatus.UNLOCK )
                {
                    this.passiveSkill1UnlockCheck[ d ] = CheckStatus.CHECK;
                }
                if ( this.passiveSkill2UnlockCheck[ d ] == CheckStatus.UNLOCK )
                {
                    this.passiveSkill2UnlockCheck[ d ] = CheckStatus.CHECK;
                }
            }
        }

        /// <summary>
        /// Builds the lists the same way Start does, replacing the old ones and discarding any
        /// UNLOCK or CHECK marks.
        /// </summary>
        private void CreateSkillNoticeList()
        {
            if ( this.activeSkillUnlockCheck != null )
            {
                this.activeSkillUnlockCheck.Clear();
            }
            if ( this.passiveSkill1UnlockCheck != null )
            {
                this.passiveSkill1UnlockCheck.Clear();
            }
            if ( this.passiveSkill2UnlockCheck != null )
            {
                this.passiveSkill2UnlockCheck.Clear();
            }

            this.activeSkillUnlockCheck = new List<CheckStatus>();
            this.passiveSkill1UnlockCheck = new List<CheckStatus>();
            this.passiveSkill2UnlockCheck = new List<CheckStatus>();
            for ( int d = 0; d < 5; ++d )
            {
                var leaderData = Main.Registry.Deck.Data.Alliance[ d ];
                // リーダーに顕現者がいない
                if ( leaderData.LeaderID == 0 )
                {
                    this.activeSkillUnlockCheck.Add( CheckStatus.NO );
                    this.passiveSkill1UnlockCheck.Add( CheckStatus.NO );
                    this.passiveSkill2UnlockCheck.Add( CheckStatus.NO );
                    continue;
                }

                if ( Main.Registry.BattleStatus.Status.GetActiveSkillLevel( d ) == 0 )
                {
                    this.activeSkillUnlockCheck.Add( CheckStatus.LOCK );
                } else
                {
                    this.activeSkillUnlockCheck.Add( CheckStatus.NO );
                }
                if ( Main.Registry.BattleStatus.Status.GetPassiveSkillLevel( d, 0 ) == 0 )
                {
                    this.passiveSkill1UnlockCheck.Add( CheckStatus.LOCK );
                } else
                {
                    this.passiveSkill1UnlockCheck.Add( CheckStatus.NO );
                }
                if ( Main.Registry.BattleStatus.Status.GetPassiveSkillLevel( d, 1 ) == 0 )
                {
                    this.passiveSkill2UnlockCheck.Add( CheckStatus.LOCK );
                } else
                {
                    this.passiveSkill2UnlockCheck.Add( CheckStatus.NO );
                }
            }
        }

        // 編成更新イベント時にスキル開放可能リスト生成
        private void HandleUpdateDeck( object sender, Event.DeckArgs e )
        {
            // Only FixUpdate deck events rebuild the lists; other kinds leave the statuses as they
            // are.
            if ( e.Event == Event.DeckArgs.EventKind.FixUpdate )
            {
                this.CreateSkillNoticeList();
            }
        }

        // プレステージ時にスキル開放可能リスト生成
        private void HandlePrestige( object sender, global::System.EventArgs e )
        {
            // This is a reference comparison, so only the EventArgs.Empty instance itself triggers
            // the rebuild.
            if ( e == global::System.EventArgs.Empty )
            {
                this.CreateSkillNoticeList();
                // Unlike a deck update, prestige also hides both notice images.
                this.activeSkillUnlockNoticeImage.enabled = false;
                this.passiveSkillUnlockNoticeImage.enabled = false;
            }
        }
    }
}
