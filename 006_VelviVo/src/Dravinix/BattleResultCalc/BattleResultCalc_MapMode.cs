/*
 * Computes the result of a single-player map battle. The mode name in the raw data and the mission
 * id pick a level config. That level's reward scale multiplies the gold paid for kill and rescue
 * events. A win grants the level rewards, then experience by mode and level, and any key-bonus
 * stars. On boss maps a win also grants the boss rewards and box level and updates the
 * map-building profile. Duel maps also report the kill count against the player's "_dc" value as
 * scores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.Base;
using Dravinix.Base.EF5;

namespace Dravinix.BattleResultCalc
{
    public static class BattleResultCalc_MapMode
    {
        public static BattleResultData CalcResult(Dictionary<string, object> rawData, int curPlayerHashCode)
        {
            BattleResultDataMapMode battleResultData = new BattleResultDataMapMode();
            // Enum.Parse needs the GameMode entry to match a GameMode name exactly. The parsed
            // mode drives both the level lookup and the mode-specific branches below.
            GameMode gameMode = (GameMode) Enum.Parse(typeof(GameMode), rawData["GameMode"].ToString());
            
            var players = rawData["Players"] as Dictionary<string, object>;
            List<object> events = rawData.TryGetValue("Events", out var varEvents) ? varEvents as List<object> : null;

            int missionID = rawData.Get("MissionID", 0);
            string posID = rawData["PosID"].ToString();
            var player = players?[curPlayerHashCode.ToString()] as Dictionary<string, object>;

            int killPlaneCnt = 0;
            
            // Modes that GetLevelData does not handle also give null here.
            var levelData = GetLevelData(gameMode, missionID);
            if (levelData == null)
            {
                Debug.LogError($"游戏结算数据错误! gameMode = {gameMode} , {missionID}");
                // With no level data, the result is returned with no rewards, counts or game
                // result filled in.
                return battleResultData;
            }
            
            float rewardScale = levelData.rewardScale;
            bool gameResult = false;

            AIPlaneGoldCfgData aiPlaneGoldCfgData = CfgDataCollection.GetAIPlaneGoldCfgData();

            if (events != null)
            {
                foreach (var varEvent in events)
                {
                    var eventData = varEvent as Dictionary<string, object>;
                    if (eventData != null)
                    {
                        // 奖励
                        int e = eventData.Get("e", 0);
                        int m = eventData.Get("m", 0);

                        if (e == (int)RuleEvent.RE_KILL_PLANE)
                        {
                            int gold = aiPlaneGoldCfgData.GetAIPlaneGold(m);
                            // Scaled gold is rounded down: 25 gold at scale 1.5 gives 37.
                            gold = Mathf.FloorToInt(gold * rewardScale);
                            battleResultData.AddReward("gold", gold);
                            killPlaneCnt++;
                        }
                        // This rescue kind is priced from the AI plane gold table and also adds to
                        // KillPlaneCnt, the same as a kill.
                        if (e == (int) RuleEvent.RE_RESCUE_ADER)
                        {
                            int gold = aiPlaneGoldCfgData.GetAIPlaneGold(m);
                            gold = Mathf.FloorToInt(gold * rewardScale);
                            battleResultData.AddReward("gold", gold);
                            killPlaneCnt++;
                        }
                        if (e == (int) RuleEvent.RE_RESCUE_DOCTOR)
                        {
                            // The other rescue kinds price their gold by unit type through
                            // EtcUnitAttrUtils and do not change the kill count.
                            int gold = EtcUnitAttrUtils.GetKillEtcUnitRewardGold(SpecificType.SPE_RESCUE_DOCTOR, m);
                            gold = Mathf.FloorToInt(gold * rewardScale);
                            battleResultData.AddReward("gold", gold);
                        }
                        if (e == (int) RuleEvent.RE_RESCUE_PILOT)
                        {
                            int gold = EtcUnitAttrUtils.GetKillEtcUnitRewardGold(SpecificType.SPE_RESCUE_PILOT, m);
                            gold = Mathf.FloorToInt(gold * rewardScale);
                            battleResultData.AddReward("gold", gold);
                        }
                        if (e == (int) RuleEvent.RE_RESCUE_ENGINEER)
                        {
                            int gold = EtcUnitAttrUtils.GetKillEtcUnitRewardGold(SpecificType.SPE_RESCUE_ENGINEER, m);
                            gold = Mathf.FloorToInt(gold * rewardScale);
                            battleResultData.AddReward("gold", gold);
                        }
                        if (e == (int) RuleEvent.RE_RESCUE_SSO)
                        {
                            int gold = EtcUnitAttrUtils.GetKillEtcUnitRewardGold(SpecificType.SPE_RESCUE_SSO, m);
                            gold = Mathf.FloorToInt(gold * rewardScale);
                            battleResultData.AddReward("gold", gold);
                        }

                        // A win needs a game-result event with m equal to 1; without one the
                        // battle is a loss.
                        if (e == (int)RuleEvent.RE_GAME_RESULT && m == 1)
                        {
                            gameResult = true;
                        }
                    }
                }
            }

            if (gameResult)
            {
                int gold = 0;
                // Level rewards are granted without scaling. Their gold entries are also summed
                // for VicGold.
                for (int i = 0; i < levelData.reward.Count; i++)
                {
                    var reward = levelData.reward[i];
                    if (reward.CostType == "gold")
                    {
                        gold += reward.CostValue;
                    }

                    battleResultData.AddReward(reward);
                }

                // Experience is looked up by mission id, unless a boss map supplies its display
                // level instead.
                int lev = missionID;
                if (gameMode == GameMode.Map_Boss)
                {
                    Map_BossData boss = levelData as Map_BossData;
                    if (boss != null)
                    {
                        lev = boss.displayLev;
                        // Every entry in bossReward is granted here.
                        for (int i = 0; i < boss.bossReward.Count; i++)
                        {
                            var reward = boss.bossReward[i];
                            if (reward.CostType == "gold")
                            {
                                gold += reward.CostValue;
                            }

                            battleResultData.AddReward(reward);
                        }
                    }

                    if (boss != null)
                    {
                        battleResultData.BoxLevel = boss.box;
                    }
                    
                    // Reached only on a boss-map win. The profile call takes the position and
                    // mission id, and its return value is stored as ResType.
                    battleResultData.ResType = ProfileMgr.MapBuildingProfile.WinBoss(posID, missionID);
                }

                // Exp and VicGold are set only when positive; a zero or negative value leaves them
                // unassigned.
                int exp = CfgDataCollection.GetExpCfgData().GetRewardExp(gameMode, lev);
                if (exp > 0)
                {
                    battleResultData.Exp = exp;
                }

                if (gold > 0)
                {
                    battleResultData.VicGold = gold;
                }
            }

            if (gameMode == GameMode.Map_Duel)
            {
                // In duels, the player's own kill count is the team score and the player entry's
                // "_dc" value is the opponent score. This is the only place the player entry is
                // read.
                int opponentScore = player.Get("_dc", 0);
                battleResultData.TeammateScore = killPlaneCnt;
                battleResultData.OpponentScore = opponentScore;
            }
            
            battleResultData.GameResult = gameResult ? GameResult.WIN : GameResult.LOSE;
            battleResultData.KillPlaneCnt = killPlaneCnt;
            
            if (gameResult)
            {
                // Key-bonus stars are given only after a win, and only when the profile returns a
                // positive count.
                var starNum = CalcKeyBonusStar(gameMode);
                if (starNum > 0)
                {
                    battleResultData.AddExtRewards(BattleExtRewards.KeyBonusStar, starNum);
                }
            }
            
            return battleResultData;
        }

        /// <summary>
        /// Maps each of nine map modes to its config manager and fetches that mission's level data.
        /// Any other mode gives null.
        /// </summary>
        private static Map_BasicLevelData GetLevelData(GameMode gameMode, int missionID)
        {
            Map_BasicLevelData levelData = null;
            if (gameMode == GameMode.Map_AirRaid)
            {
                levelData = CfgDataCollection.GetMapAirRaidDataMgr().GetAirRaidData(missionID);
            }
            else if (gameMode == GameMode.Map_Blitz)
            {
                levelData = CfgDataCollection.GetMapBlitzDataMgr().GetBlitzData(missionID);
            }
            else if (gameMode == GameMode.Map_Boss)
            {
                levelData = CfgDataCollection.GetMapBossDataMgr().GetBossData(missionID);
            }
            else if (gameMode == GameMode.Map_Defence)
            {
                levelData = CfgDataCollection.GetMapDefenceDataMgr().GetDefenceData(missionID);
            }
            else if (gameMode == GameMode.Map_Duel)
            {
                levelData = CfgDataCollection.GetMapDuelDataMgr().GetDuelData(missionID);
            }
            else if (gameMode == GameMode.Map_Pilotless)
            {
                levelData = CfgDataCollection.GetMapPilotlessDataMgr().GetPilotlessData(missionID);
            }
            else if (gameMode == GameMode.Map_Spy)
            {
                levelData = CfgDataCollection.GetMapSpyDataMgr().GetSpyData(missionID);
            }
            else if (gameMode == GameMode.Map_Survival)
            {
                levelData = CfgDataCollection.GetMapSurvivalDataMgr().GetSurvivalData(missionID);
            }
            else if (gameMode == GameMode.Map_Sweep)
            {
                levelData = CfgDataCollection.GetMapSweepDataMgr().GetSweepData(missionID);
            }

            return levelData;
        }

        /// <summary>
        /// Takes the base star count the key-bonus profile holds for the mode, then passes it
        /// through GetNewStarNum for the final count. Both steps go through the profile, so the
        /// result depends on its current state.
        /// </summary>
        public static int CalcKeyBonusStar(GameMode gameMode)
        {
            // 获取基础星数
            int baseStarNum = ProfileMgr.KeyBonusPkgProfile.GetBaseStarNum(gameMode);
            // 校验并获得新的星数
            return ProfileMgr.KeyBonusPkgProfile.GetNewStarNum(baseStarNum);
        }
    }
}
