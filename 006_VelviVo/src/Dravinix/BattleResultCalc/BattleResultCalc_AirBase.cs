/*
 * Builds an airbase battle result from the raw server dictionary. It reads the "Battle" entry,
 * works out the attack kind from battleId, isAi and challengeStartTime, and fills a
 * BattleResultDataAirbase. On a win it takes experience from the core facility config at
 * centerLevel, splits the parsed rewards into main and extra rewards, and adds season score,
 * challenge coins and key bonus stars. On a loss, only a Challenge attack changes anything: it
 * costs season score. Season score and coins come from the live GameCtl_Airbase, so they are
 * skipped when the battlefield runs another controller type.
 */
using System;
using System.Collections.Generic;
using Photon;
using UnityEngine;
using Dravinix;
using Dravinix.Base;
using Dravinix.Base.EF5;

namespace Dravinix.BattleResultCalc
{
    /// <summary>
    /// Airbase result type; on top of the base result fields it only adds whether the opponent was
    /// an AI.
    /// </summary>
    public class BattleResultDataAirbase : BattleResultDataDrGhost
    {
        public bool IsAI { get; set; }
    };
    
    public static class BattleResultCalc_Airbase
    {
        public static BattleResultData CalcResult(Dictionary<string, object> rawData, int curPlayerHashCode)
        {
            var r = new BattleResultDataAirbase();
            int WaveCount = 0;
            int KillFighterCnt = 0;
            // A missing "Battle" key gives null here, and the victory test below checks for that
            // null before reading "Win".
            Dictionary<string, object> battleData = rawData.TryGetValue("Battle", out var t01) ? t01 as Dictionary<string, object> : null;
            var battleId = DataUtil.TryGetInt(battleData, "battleId",0);
            var startTime = DataUtil.TryGetInt(battleData, "challengeStartTime",0);
            // Any positive battleId marks the battle as a revenge battle.
            bool isRevenge = battleId > 0;
            var centerLevel = DataUtil.TryGetInt(battleData, "centerLevel",0);
            bool victory = battleData != null &&  DataUtil.TryGetInt(battleData, "Win",0) == 1;;
            
            // WaveCount and KillFighterCnt are never changed, so the airbase result always reports
            // 0 waves and 0 kills.
            r.MaxWave = WaveCount;
            r.KillPlaneCnt = KillFighterCnt;
            r.GameResult = victory? GameResult.Win : GameResult.Lose; 
            
            r.IsAI = DataUtil.TryGetInt(battleData, "isAi",0) == 1;

            // The order of these tests sets priority: revenge beats AI, AI beats eviction (start
            // time -4), and only a positive start time means a challenge. For example, battleId 0,
            // isAi 0 and start time -4 gives Eviction, while battleId 0, isAi 0 and start time 0
            // stays Attack.
            AirbaseAttackType curType = AirbaseAttackType.Attack;
            if(isRevenge)
                curType = AirbaseAttackType.Revenge;
            else if(r.IsAI)
                curType = AirbaseAttackType.AiAttack;
            else if(startTime == -4)
                curType = AirbaseAttackType.Eviction;
            else if(startTime > 0)
                curType = AirbaseAttackType.Challenge;

            if (victory)
            {
                //本地计算
                AirbaseFacilityConfig facilityConfig =
                    CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(AirbaseFacilityType.Core, centerLevel);


                r.Exp = facilityConfig.WinExp;

                // A win requires a "rewards" entry in the battle data, because it is read by
                // indexer, not TryGetValue.
                List<RewardContentItem> reward = CfgDataUtils.ParseRewardList(battleData["rewards"].ToString());
                foreach (var rewardi in reward)
                {
                    var rewardId = rewardi.resId;
                    // XP rewards are booked as T1. JS, SY and GC go to the main rewards, and every
                    // other id goes to the extra rewards.
                    if (rewardId == ResId.XP)
                        rewardId = ResId.T1;
                    if (rewardId == ResId.JS || rewardId == ResId.SY || rewardId == ResId.GC)
                        r.AddReward(rewardId, rewardi.amount);
                    else
                        r.AddExtRewards(rewardId, rewardi.amount);
                }
                
                GameController.GameCtl_Airbase airbaseGameCtrl = MonoSingleton<BattlefieldMgr>.Inst.GameController as GameController.GameCtl_Airbase;
                if (airbaseGameCtrl != null)
                {
                    // Revenge wins keep the default score of 1 and get no coins. Other wins take
                    // their score from the core config at the controller's current center facility
                    // level, which can differ from the centerLevel used for experience.
                    int score = 1;
                    int challengeCoin = 0;

                    if (!isRevenge)
                    {
                        int coreLevel = airbaseGameCtrl.CenterFacilityAgent.Level;
                        AirbaseFacilityConfig coreConfig = CfgDataCollection.GetAirbaseFacilityCfgData()
                            .GetConfig(AirbaseFacilityType.Core, coreLevel);
                        score = coreConfig.BattleScore;

                        // Only challenge and eviction wins earn challenge coins; a coin value of 0
                        // adds nothing below.
                        if (curType == AirbaseAttackType.Challenge || curType == AirbaseAttackType.Eviction)
                        {
                            challengeCoin = coreConfig.BattleCoin; //本系统数值
                        }
                    }

                    r.AddExtRewards(ResId.AirbaseSeasonScore, score);
                    GA.GameAnalysis.GA_AirbaseSeasonScore(score);

                    if (challengeCoin > 0)
                    {
                        r.AddExtRewards(ResId.ChallengeCoin, challengeCoin);
                    }
                }

                // Key bonus stars are based on the TeamBattleChallenge base star count and are
                // added only when positive.
                int baseStar = ProfileMgr.KeyBonusPkgProfile.GetBaseStarNum(GameMode.TeamBattleChallenge);
                int bonusStar = ProfileMgr.KeyBonusPkgProfile.GetNewStarNum(baseStar);
                if (bonusStar > 0) {
                    r.AddExtRewards(ResId.KeyBonusStar, bonusStar);
                }
            }
            else
            {
                GameController.GameCtl_Airbase airbaseGameCtrl = MonoSingleton<BattlefieldMgr>.Inst.GameController as GameController.GameCtl_Airbase;
                // Losing a challenge adds the core level's BattleScore as a negative season score:
                // a BattleScore of 30 gives -30. Other losses add nothing.
                if (airbaseGameCtrl != null && curType == AirbaseAttackType.Challenge)
                {
                    int coreLevel = airbaseGameCtrl.CenterFacilityAgent.Level;
                    int score = -CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(AirbaseFacilityType.Core, coreLevel).BattleScore;
                    r.AddExtRewards(ResId.AirbaseSeasonScore, score);
                }
            }

            return r;
        }
    }
    
}
