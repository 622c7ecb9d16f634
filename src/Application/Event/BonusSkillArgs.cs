/*
 * Carries a bonus skill event kind and the skill slot it applies to. SetStartParameter and
 * SetEndParameter overwrite both values, so one instance can be reused for a start notification
 * and then an end notification. The parameterless constructor sets the kind to None and the slot
 * to 0.
 */
using System;

namespace Game.Application.Event
{
    /// <summary> スキルボーナス獲得のイベント </summary>
    public class BonusSkillArgs : EventArgs
    {
        #region Variable

        /// <summary> イベントの種類 </summary>
        public enum EventKind
        {
            None,       // 無し
            Start,      // ボーナス獲得
            End,        // ボーナス終了
        }

        /// <summary> イベントの種類 </summary>
        public EventKind Event { get; private set; }

        /// <summary>
        /// The slot number passed by the constructor or the setter methods; 0 when the
        /// parameterless constructor is used.
        /// </summary>
        public int SkillSlotNo { get; private set; }

        #endregion

        #region Method

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BonusSkillArgs()
        {
            this.Event = EventKind.None; 
            this.SkillSlotNo = 0;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BonusSkillArgs(EventKind eventKind, int slotNo)
        {
            this.Event = eventKind;
            this.SkillSlotNo = slotNo;
        }

        public void SetStartParameter(int slotNo)
        {
            this.Event = EventKind.Start;
            this.SkillSlotNo = slotNo;
        }

        public void SetEndParameter(int slotNo)
        {
            this.Event = EventKind.End;
            this.SkillSlotNo = slotNo;
        }

        #endregion
    }

}
