/*
 * Describes a level change for one target, either alliance, awakening, an active skill or a
 * passive skill, with its level before and after. The constructor leaves everything at None and
 * zero. A caller then picks one Set…Prameter method, which rewrites all five properties so that no
 * slot or skill number from an earlier call is left behind.
 */
using System;

namespace Game.Application.Event
{
    public class OnLevelUpEventArgs : EventArgs
    {
        public enum TargetKind
        {
            None,
            Alliance,
            Awakening,
            ActiveSkill,
            PassiveSkill,
        }

        public OnLevelUpEventArgs()
        {
            Target = TargetKind.None;
            PrevLevel = 0;
            CurrentLevel = 0;
            SlotNo = 0;
            SkillNo = 0;
        }

        public TargetKind Target { get; private set; }
        public int PrevLevel { get; private set; }
        public int CurrentLevel { get; private set; }
        public int SlotNo { get; private set; }
        public int SkillNo { get; private set; }

        /// <summary>
        /// Alliance and awakening changes carry no slot, so SlotNo and SkillNo are reset to 0.
        /// </summary>
        public void SetAlliancePrameter(int prevLevel, int currentLevel)
        {
            Target = TargetKind.Alliance;
            PrevLevel = prevLevel;
            CurrentLevel = currentLevel;
            SlotNo = 0;
            SkillNo = 0;
        }
        public void SetAwakeningPrameter(int prevLevel, int currentLevel)
        {
            Target = TargetKind.Awakening;
            PrevLevel = prevLevel;
            CurrentLevel = currentLevel;
            SlotNo = 0;
            SkillNo = 0;
        }
        /// <summary>
        /// Active-skill changes record the slot, while SkillNo is forced to 0.
        /// </summary>
        public void SetActiveSkillPrameter(int prevLevel, int currentLevel, int slotNo)
        {
            Target = TargetKind.ActiveSkill;
            PrevLevel = prevLevel;
            CurrentLevel = currentLevel;
            SlotNo = slotNo;
            SkillNo = 0;
        }
        /// <summary>
        /// Only passive-skill changes fill both SlotNo and SkillNo.
        /// </summary>
        public void SetPassiveSkillPrameter(int prevLevel, int currentLevel, int slotNo, int skillNo)
        {
            Target = TargetKind.PassiveSkill;
            PrevLevel = prevLevel;
            CurrentLevel = currentLevel;
            SlotNo = slotNo;
            SkillNo = skillNo;
        }
    }//class
}//namespace
