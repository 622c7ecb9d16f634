/*
 * Builds and tracks battle progress as an area number, a global stage, a stage index within the
 * area and a wave, read from and written back to the registry's battle status. Area numbers grow
 * without bound while master area rows are reused, so CalcAreaInfo maps an area number to an area
 * id, a lap count and the number of stages before it. MakeAreaData turns that into an AreaData
 * holding one StageData per stage, kept for the previous, current and next area. AddStage and
 * AddWave advance the position, and passing the current area's last stage shifts those three areas
 * along.
 */
using System;
using System.Collections.Generic;
using Game.Application.Utility;
using UnityEngine;
using Game.Application.Common;
using Game.Application.Master;
using Game.Application.Event;
using Game.Application.Save;

namespace Game.Application
{
    /// <summary>
    /// One area as built by MakeAreaData. LastStage is the global number of its final stage, and
    /// StageData holds one entry per stage in order.
    /// </summary>
    public class AreaData
    {
        public AreaData()
        {
        }

        public int AreaId { get; set; }

        public int StageNum { get; set; }

        public int WaveNum { get; set; }

        public int LastStage { get; set; }

        public string AreaName { get; set; }

        public int AreaImageNo { get; set; }

        public string BgFileName { get; set; }

        public List<StageData> StageData { get; set; }
    }

    public class StageArea
    {
        /// <summary>
        /// CalcAreaInfo looks up area ids 1 to this count, so the area master table's ids must be
        /// exactly those.
        /// </summary>
        private int areaMax;
        private Dictionary<int, AreaMaster> areaDataCache;
        private List<BossorderMaster> bossOrderDataCache;
        private StageCommonParameter stageParamCache;

        /// <summary>
        /// When true, stage and area changes are applied without sending events.
        /// </summary>
        private bool isSimulationMode;

        /// <summary>
        /// The position comes from the registry, then the current, next and previous areas are
        /// built; the previous one is null in area 1.
        /// </summary>
        public StageArea()
        {
            this.Initialize();
            this.AreaData = this.MakeAreaData(0);
            this.NextAreaData = this.MakeAreaData(1);
            this.BeforeAreaData = this.MakeAreaData(-1);
        }

        /// <summary>
        /// Takes the other instance's position but rebuilds its own area data from it instead of
        /// sharing the other's objects.
        /// </summary>
        public StageArea(StageArea area)
        {
            this.Initialize();
            this.AreaNum = area.AreaNum;
            this.StageNum = area.StageNum;
            this.LocalStageNum = area.LocalStageNum;
            this.WaveNum = area.WaveNum;
            this.AreaData = this.MakeAreaData(0);
            this.NextAreaData = this.MakeAreaData(1);
            this.BeforeAreaData = this.MakeAreaData(-1);
        }

        public AreaData AreaData { get; private set; }

        public AreaData NextAreaData { get; private set; }

        public AreaData BeforeAreaData { get; private set; }

        public int AreaNum { get; private set; }

        public int StageNum { get; private set; }

        public int LocalStageNum { get; private set; }

        public int WaveNum { get; private set; }

        /// <summary>
        /// Returns to area 1, stage 1, writes that to the registry and always sends an area update,
        /// even in simulation mode.
        /// </summary>
        public void Reset()
        {
            this.AreaNum = 1;
            this.StageNum = 1;
            this.LocalStageNum = 0;
            this.WaveNum = 0;
            this.AreaData = this.MakeAreaData(0);
            this.NextAreaData = this.MakeAreaData(1);
            this.BeforeAreaData = this.MakeAreaData(-1);
            this.UpdateRegistry();
            Main.EventManager.SendUpdateArea(this, null);
        }

        public void SetSimulationMode(bool flag)
        {
            this.isSimulationMode = flag;
        }

        /// <summary>
        /// Returns null when the offset reaches area 0 or below, for example offset -1 from area 1.
        /// </summary>
        public AreaData MakeAreaData(int areaOffset = 0)
        {
            if (this.AreaNum + areaOffset <= 0)
            {
                return null;
            }

            var areaData = new AreaData();
            int areaId, round, stageBase;
            this.CalcAreaInfo(this.AreaNum + areaOffset, out areaId, out round, out stageBase);
            areaData.AreaId = areaId;
            areaData.StageNum = this.areaDataCache[areaId].area_stage;
            areaData.AreaName = MakeAreaText(areaId, round);
            areaData.AreaImageNo = this.areaDataCache[areaId].area_image_no;
            areaData.BgFileName = this.areaDataCache[areaId].area_file;
            // The master wave count can be raised by skills in the battle status.
            areaData.WaveNum = this.areaDataCache[areaId].area_wave.BoostWaveNumBySkill(Main.Registry.BattleStatus.SkillData);
            areaData.StageData = new List<StageData>();
            for (int i = 0; i < areaData.StageNum; i++)
            {
                // Stage numbers are global. With stageBase 12 and 5 stages they run 13 to 17, only
                // stage 17 is flagged last, and LastStage becomes 17.
                var lastOne = i + 1 == areaData.StageNum;
                var stageData = this.MakeStageData(areaId, round, stageBase + (i + 1), i, lastOne);
                areaData.StageData.Add(stageData);
            }
            areaData.LastStage = stageBase + areaData.StageNum;

            return areaData;
        }

        /// <summary>
        /// Counts one wave, capped at the area's wave count, so IsLastWave stays true once that
        /// count is reached.
        /// </summary>
        public void AddWave()
        {
            var areaData = this.areaDataCache[this.AreaData.AreaId];
            this.WaveNum += 1;
            this.WaveNum = Math.Min(this.AreaData.WaveNum, this.WaveNum);
            this.UpdateRegistry();
        }

        /// <summary>
        /// Resets the wave and moves both the global and local stage forward. UpdateAreaNum then
        /// advances at most one area, and the stage event is sent only outside simulation mode.
        /// </summary>
        public void AddStage(int value = 1)
        {
            this.WaveNum = 0;
            this.StageNum += value;
            this.LocalStageNum += value;
            this.UpdateAreaNum();
            this.UpdateRegistry();
            if (!this.isSimulationMode)
            {
                var args = new Event.StageArgs(this.StageNum);
                Main.EventManager.SendUpdateStage(this, args);
            }
        }

        /// <summary>
        /// True once the wave counter reaches the area's wave count; the cap in AddWave keeps it
        /// from going past.
        /// </summary>
        public bool IsLastWave()
        {
            return this.AreaData.WaveNum <= this.WaveNum;
        }

        public bool IsLastStage()
        {
            return this.AreaData.LastStage <= this.StageNum;
        }

        /// <summary>
        /// LocalStageNum is a zero-based index into the current area's stages.
        /// </summary>
        public StageData GetLocalStageData()
        {
            return this.AreaData.StageData[this.LocalStageNum];
        }

        public EnemyData GetEnemyRandom(bool isCheckBonus = false)
        {
            if (isCheckBonus)
            {
                // With a base rate of 0.01 and no skill boost, rateG becomes 1 and then 100.
                // Random.Range(0, 10000) returns 0 to 9999, so 100 of 10000 values, or 1 percent,
                // return the bonus enemy. Any skill boost applies to the middle, percentage value.
                var rateG = Main.MasterDataManager.GetStageCommonParameter().goldgolem_base_rate * 100f;
                rateG = rateG.BoostBonusEnemyRateBySkill(Main.Registry.BattleStatus.SkillData);
                rateG *= 100f;
                if (UnityEngine.Random.Range(0, 10000) < rateG)
                {
                    return this.GetLocalStageData().Bonus;
                }
            }
            var zakoMax = this.AreaData.StageData[this.LocalStageNum].Zako.Count;
            // The integer overload of Range excludes zakoMax, so each listed enemy is equally
            // likely; the stage must have at least one enemy.
            var select = UnityEngine.Random.Range(0, zakoMax);
            return this.GetLocalStageData().Zako[select];
        }

        /// <summary>
        /// Reads the saved position and caches the area rows by id, the boss order rows and the
        /// common stage parameters. Later area building looks these up in the caches.
        /// </summary>
        private void Initialize()
        {
            this.AreaNum = Main.Registry.BattleStatus.Status.Area;
            this.StageNum = Main.Registry.BattleStatus.Status.Stage;
            this.LocalStageNum = Main.Registry.BattleStatus.Status.LocalStage;
            this.WaveNum = Main.Registry.BattleStatus.Status.Wave;
            this.areaMax = 0;

            this.areaDataCache = new Dictionary<int, AreaMaster>();
            this.bossOrderDataCache = new List<BossorderMaster>();
            foreach (var area in Main.MasterDataManager.GetAreaMasterTable().Get())
            {
                this.areaMax++;
                this.areaDataCache[area.area_id] = area;
            }
            foreach (var order in Main.MasterDataManager.GetBossorderMasterTable().Get())
            {
                this.bossOrderDataCache.Add(order);
            }
            this.stageParamCache = Main.MasterDataManager.GetStageCommonParameter();

            this.isSimulationMode = false;
        }

        /// <summary>
        /// Once the global stage passes the current LastStage, the next area becomes current and a
        /// new next area is built. For example, with LastStage 17, stage 18 moves on with local
        /// stage 0.
        /// </summary>
        private void UpdateAreaNum()
        {
            if (this.AreaData.LastStage < this.StageNum)
            {
                this.LocalStageNum = 0;
                this.AreaNum += 1;
                this.BeforeAreaData = this.AreaData;
                this.AreaData = this.NextAreaData;
                this.NextAreaData = this.MakeAreaData(1);
                if (!this.isSimulationMode)
                {
                    Main.EventManager.SendUpdateArea(this, null);
                }
            }
        }

        /// <summary>
        /// Walks the areas from number 1 up to areaNum, at each step choosing a master row whose
        /// requirement range holds the running area number. It returns the last chosen id, how many
        /// times that id has been chosen so far, and how many stages come before it.
        /// </summary>
        private void CalcAreaInfo(int areaNum, out int outAreaId, out int outRound, out int outStageNum)
        {
            outAreaId = 0;
            outRound = 0;
            outStageNum = 0;

            // Times each area id has been chosen, indexed by id minus one.
            var cacheRound = new int[this.areaMax];

            var round = 1;
            var area = 1;
            // Each pass scans cyclically from the row after the previous pick and takes the first
            // row whose range accepts the running number.
            for (int i = 0; i < areaNum; i++)
            {
                for (int j = area; j <= this.areaMax; j++)
                {
                    if (round >= this.areaDataCache[j].area_requirement1 && round <= this.areaDataCache[j].area_requirement2)
                    {
                        outAreaId = j;
                        outRound = ++cacheRound[j - 1];
                        outStageNum += this.areaDataCache[j].area_stage;
                        // The running number is capped at 9999, so all later areas are checked
                        // against 9999.
                        if (++round > 9999)
                        {
                            round = 9999;
                        }
                        if (++area > this.areaMax)
                        {
                            area = 1;
                        }
                        break;
                    }
                    // When the scan wraps, j is set to 0 so the loop's increment restarts it at id
                    // 1. The scan ends only once some row's range accepts the number.
                    if (++area > this.areaMax)
                    {
                        area = 1;
                        j = 0;
                    }
                }
            }
            // With three rows of 5 stages each, all accepting every number, areaNum 4 picks ids 1,
            // 2, 3, 1. That gives id 1, round 2, and 20 minus 5, so 15 stages before it.
            outStageNum -= this.areaDataCache[outAreaId].area_stage;
        }

        /// <summary>
        /// The normal enemy scale grows linearly with the global stage. With min 1, max 2 and
        /// max_stg 100, stage 50 gives 1.5, and nothing clamps it past max_stg. The boss scale
        /// multiplies this by rate3 on the area's last stage and by rate2 otherwise.
        /// </summary>
        private StageData MakeStageData(int areaId, int areaRound, int stageNum, int stageLocalNum, bool isLastStage)
        {
            var stageData = new StageData();
            stageData.Zako = new List<EnemyData>();
            stageData.Stage = stageNum;
            stageData.StageLocal = stageLocalNum;

            var delta = this.stageParamCache.emy2d_max_rate - this.stageParamCache.emy2d_min_rate;
            var rate = (float)stageNum / (float)this.stageParamCache.emy2d_max_stg;
            stageData.ZakoScale = this.stageParamCache.emy2d_min_rate + delta * rate;
            var bossRate = isLastStage ? this.stageParamCache.emy2d_rate3 : this.stageParamCache.emy2d_rate2;
            stageData.BossScale = stageData.ZakoScale * bossRate;
            int[] emyList = new int[10];
            emyList[0] = this.areaDataCache[areaId].area_emy1;
            emyList[1] = this.areaDataCache[areaId].area_emy2;
            emyList[2] = this.areaDataCache[areaId].area_emy3;
            emyList[3] = this.areaDataCache[areaId].area_emy4;
            emyList[4] = this.areaDataCache[areaId].area_emy5;
            emyList[5] = this.areaDataCache[areaId].area_emy6;
            emyList[6] = this.areaDataCache[areaId].area_emy7;
            emyList[7] = this.areaDataCache[areaId].area_emy8;
            emyList[8] = this.areaDataCache[areaId].area_emy9;
            emyList[9] = this.areaDataCache[areaId].area_emy10;
            int emyMax = 0;
            int i;
            // Counts the leading non-zero enemy slots; the first 0 ends the list.
            for (i = 0; i < 10; i++)
            {
                if (emyList[i] == 0)
                {
                    break;
                }
                emyMax++;
            }

            // Picks poolNum enemies in rotation. The round shifts the starting slot within the
            // area's enemy list so that each lap of the area shows a different lineup.
            int poolNum = this.stageParamCache.area_enemy_pack_num;
            // Math.Max keeps the modulo valid for an area with no enemies. With 4 enemies and
            // round 3, idx starts at 2, so a pack of 3 takes slots 2, 3 and 0.
            var idx = (areaRound - 1) % Math.Max(1, emyMax);
            int j, k;
            for (j = 0; j < poolNum; j++)
            {
                for (k = idx; k < emyMax; ++k)
                {
                    if (emyList[k] != 0)
                    {
                        var emy = Main.MasterDataManager.GetEnemyMasterData(emyList[k]);
                        var zako = new EnemyData();
                        zako.Id = emyList[k];
                        zako.Name = Main.TextManager.GetText(emy.emy_text_id);
                        zako.FileName = emy.emy_file;
                        zako.Attribution = (AttributeType)emy.emy_attr;
                        zako.Scale = emy.emy_scale * stageData.ZakoScale;
                        zako.IsBonus = false;
                        stageData.Zako.Add(zako);
                        if (++idx >= emyMax)
                        {
                            idx = 0;
                        }
                        break;
                    }
                    // idx stays below emyMax, so this is only reached by an area with no enemies,
                    // which leaves Zako empty.
                    idx = 0;
                }
            }
            // A boss order row for this global stage sets the boss; 0 means there is no row, and
            // another choice is used.
            var bossEnemyId = this.GetOrderBoss(stageNum);
            if (bossEnemyId == 0)
            {
                if (isLastStage)
                {
                    // The area's last stage cycles through the three boss columns by lap, so
                    // rounds 1, 2, 3 and 4 use boss1, boss2, boss3 and boss1.
                    var posIdx = (areaRound - 1) % 3;
                    switch (posIdx)
                    {
                        case 0:
                            bossEnemyId = this.areaDataCache[areaId].area_boss1;
                            break;

                        case 1:
                            bossEnemyId = this.areaDataCache[areaId].area_boss2;
                            break;

                        case 2:
                            bossEnemyId = this.areaDataCache[areaId].area_boss3;
                            break;
                    }
                }
                else
                {
                    // Zako holds poolNum entries whenever the area has enemies, so any index Range
                    // returns below poolNum is valid.
                    var posIdx = UnityEngine.Random.Range(0, poolNum);
                    bossEnemyId = stageData.Zako[posIdx].Id;
                }
            }
            var emyboss = Main.MasterDataManager.GetEnemyMasterData(bossEnemyId);
            var boss = new EnemyData();
            boss.Id = bossEnemyId;
            boss.Name = Main.TextManager.GetText(emyboss.emy_text_id);
            boss.FileName = emyboss.emy_file;
            boss.Attribution = (AttributeType)emyboss.emy_attr;
            boss.Scale = emyboss.emy_scale * stageData.BossScale;
            boss.IsBonus = false;
            stageData.Boss = boss;

            // Enemy id 2 always fills the bonus slot, scaled like a normal enemy and marked
            // IsBonus; GetEnemyRandom returns it.
            var emygold = Main.MasterDataManager.GetEnemyMasterData(2);
            var gold = new EnemyData();
            gold.Id = 2;
            gold.Name = Main.TextManager.GetText(emygold.emy_text_id);
            gold.FileName = emygold.emy_file;
            gold.Attribution = (AttributeType)emygold.emy_attr;
            gold.Scale = emygold.emy_scale * stageData.ZakoScale;
            gold.IsBonus = true;
            stageData.Bonus = gold;

            stageData.ZakoHP = BattleCalculator.CalcEnemyHp(EnemyType.Normal, stageNum);
            stageData.ZakoGold = BattleCalculator.CalcEnemyGold(EnemyType.Normal, stageNum);

            stageData.BossHP = BattleCalculator.CalcEnemyHp(EnemyType.StageBoss, stageNum);
            // Only the boss HP is boosted by skills; normal HP and all gold values come straight
            // from BattleCalculator.
            stageData.BossHP = stageData.BossHP.BoostBossEnemyHpBySkill(Main.Registry.BattleStatus.SkillData);
            stageData.BossGold = BattleCalculator.CalcEnemyGold(EnemyType.StageBoss, stageNum);

            // Each fairy value is computed twice, with the flag false and true, for the plain and
            // ads variants; fairy gold is derived from the normal enemy gold.
            stageData.FairyGoldNum = BattleCalculator.CalcFairyGoldNum(false);
            stageData.FairyAdsGoldNum = BattleCalculator.CalcFairyGoldNum(true);
            stageData.FairyGold = BattleCalculator.CalcFairyGold(stageData.ZakoGold, false);
            stageData.FairyAdsGold = BattleCalculator.CalcFairyGold(stageData.ZakoGold, true);

            return stageData;
        }

        /// <summary>
        /// Returns sp_boss_pos from the first boss order row whose stage_num equals the global
        /// stage, or 0 when none matches.
        /// </summary>
        private int GetOrderBoss(int stageNum)
        {
            for (int i = 0; i < this.bossOrderDataCache.Count; i++)
            {
                if (stageNum == this.bossOrderDataCache[i].stage_num)
                {
                    return this.bossOrderDataCache[i].sp_boss_pos;
                }
            }

            return 0;
        }

        private string MakeAreaText(int areaId, int round)
        {
            var areaName = Main.TextManager.GetText(this.areaDataCache[areaId].area_text_id);
            // The round is appended only from the second lap on: round 1 gives the plain name, and
            // round 3 gives the name followed by 3.
            var rd = round != 1 ? round.ToString() : string.Empty;
            return areaName + rd;
        }

        private void UpdateRegistry()
        {
            // Writing the position back to the battle status lets later StageArea instances start
            // from it in Initialize.
            Main.Registry.BattleStatus.Status.UpdateAreaParameter(this.AreaNum, this.StageNum, this.LocalStageNum, this.WaveNum);
        }
    }
}
