/*
 * Plain data for one stage as built by StageArea.MakeStageData. It holds the pack of normal
 * enemies, the boss and the bonus enemy, each an EnemyData with its own display scale, plus the
 * stage's HP, gold and fairy reward values. HP and gold use BigInteger, so they can exceed the
 * range of the built-in integer types.
 */
using System.Collections.Generic;
using System.Numerics;
using Game.Application.Master;

namespace Game.Application
{
    public class EnemyData
    {
        public EnemyData()
        {
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string FileName { get; set; }

        public Common.AttributeType Attribution { get; set; }

        public float Scale { get; set; }

        public bool IsBonus { get; set; }
    }

    public class StageData
    {
        public StageData()
        {
        }

        public List<EnemyData> Zako { get; set; }

        public EnemyData Boss { get; set; }

        public EnemyData Bonus { get; set; }

        public BigInteger ZakoHP { get; set; }

        public BigInteger BossHP { get; set; }

        public BigInteger ZakoGold { get; set; }

        public BigInteger BossGold { get; set; }

        public float ZakoScale { get; set; }

        public float BossScale { get; set; }

        public BigInteger FairyGold { get; set; }

        public uint FairyGoldNum { get; set; }

        public BigInteger FairyAdsGold { get; set; }

        public uint FairyAdsGoldNum { get; set; }

        /// <summary>
        /// Stage is the global stage number; StageLocal is its zero-based index within the area.
        /// </summary>
        public int Stage { get; set; }

        public int StageLocal { get; set; }
    }
}
