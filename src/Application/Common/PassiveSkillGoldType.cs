/*
 * Holds four variants for each rarity from N to UR, so each rarity starts at a multiple of 4 and
 * Max is 16.
 */
namespace Game.Application.Common
{
	public enum PassiveSkillGoldType
	{
		N_L1,
		N_L2,
		N_H1,
		N_H2,

        R_L1,
        R_L2,
        R_H1,
        R_H2,

        SR_L1,
        SR_L2,
        SR_H1,
        SR_H2,

        UR_L1,
        UR_L2,
        UR_H1,
        UR_H2,
        Max,
    }
}
