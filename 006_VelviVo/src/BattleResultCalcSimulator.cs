/*
 * Computes a battle result on the client from a JSON battle record and applies its profile side
 * effects as it goes. Both public CalcResult overloads run the daily refresh check first, then
 * call CalcBattleResult. That method parses the record, finds the local player's numeric key
 * through "idMap", and selects a player entry. When a spectator joined mid-battle, it selects the
 * watched player's entry instead. It then hands off to the calculator for the game mode and
 * post-processes the result: it flips win and lose when the selected entry's camp differs from the
 * local one, grants chests on a win and on a first loss of mission 1, adds team money from kills,
 * and stamps reputation, seed, entry and mode. Reputation, chest slots, map buildings and stage
 * records are all changed during this calculation.
 */
using System;
using EF5 = Dravinix.Base.EF5;
using System.Collections.Generic;
using Dravinix;
using Dravinix.Base;
using Dravinix.Base.EF5;
using Dravinix.BattleResultCalc;
using Dravinix.MiniJSON;
using static Dravinix.ProfileMgr;
using Dravinix.Realtime;
using UnityEngine;


public class BattleResultCalcSimulator
{
    /// <summary>
    /// 去掉结果的所有随机
    /// </summary>
    /// <param name="jsonRawParam"></param>
    /// <returns></returns>
    public static BattleResultData CalcResult(string jsonRawParam)
    {
        // The daily refresh is checked before any profile value is read, such as the team money
        // already awarded.
        ProfileMgr.GameEtcProfile.CheckDailyRefresh();
        Dictionary<string, object> myPlayerInfo;
        return CalcBattleResult(jsonRawParam, out myPlayerInfo);
    }

    public static BattleResultData CalcResult(string jsonRawParam, out Dictionary<string, object> myPlayerInfo)
    {
        // The out parameter must be assigned on every path; CalcBattleResult overwrites it anyway.
        myPlayerInfo = null;
        ProfileMgr.GameEtcProfile.CheckDailyRefresh();
        return CalcBattleResult(jsonRawParam, out myPlayerInfo);
    }

    private static BattleResultData CalcBattleResult(string jsonRawParam, out Dictionary<string, object> myPlayerInfo)
    {
        myPlayerInfo = null;
        // Expects a JSON object with "Players", "idMap" and "GameMode". The dictionary indexer
        // throws KeyNotFoundException if any of them is missing.
        var paramDict = Json.Deserialize(jsonRawParam) as Dictionary<string, object>;
        var PlayerDict = paramDict["Players"] as Dictionary<string, object>;
        int myIdHash = 0;
        string myRuntimeId = RealtimeMgr.Inst.ClientId;
        // Looks for the idMap entry whose value equals this client's id and parses its key. For
        // example, {"1": clientId} gives 1. If several entries match, the last one wins; if none
        // match, the key stays 0.
        foreach (KeyValuePair<string, object> kvp in paramDict["idMap"] as Dictionary<string, object>)
        {
            if ((string) kvp.Value == $"{myRuntimeId}")
            {
                myIdHash = int.Parse(kvp.Key);
            }
        }
        
        string gameModeStr = paramDict["GameMode"].ToString();
        // Enum.Parse is case-sensitive and throws for names not defined in GameMode.
        EF5.GameMode gameMode = Enum.Parse<EF5.GameMode>(gameModeStr);

        // A missing player entry becomes an empty dictionary, so the later Get calls fall back to
        // their defaults.
        var myPlayerInfoDict = DataUtil.TryGetDictionary(PlayerDict, myIdHash.ToString()) ?? new Dictionary<string, object>(0);
        // myPlayerInfo keeps the local player's entry even if myPlayerInfoDict is switched to a
        // watched player below, and the camp comparison depends on that.
        myPlayerInfo = myPlayerInfoDict;

        //观战内容
        bool isPlay = myPlayerInfo.Get("_pt", 0) == 1;
        //是否中途加入
        bool isMiddle = paramDict.Get("FB", 0) == 1;

        // Both flags are required: "_pt" is 1 on the local entry and "FB" is 1 on the record.
        if (isPlay && isMiddle)
        {
            if (WatchFightMgr.Exist())
            {
                var targetPlayer = WatchFightMgr.Inst.CurrentWatchTarget;
                // With no watch target, the key becomes 0. The selection changes only if an entry
                // exists under the target's key.
                byte hashCode = targetPlayer == null ? (byte)0 : targetPlayer.hashCode;
                var tempDict = DataUtil.TryGetDictionary(PlayerDict, hashCode.ToString());
                if (tempDict!= null)
                {
                    myPlayerInfoDict = tempDict;
                    myIdHash = hashCode;
                }
            }
        }

        var randomSeed = paramDict.Get("Seed", 0);
        var missonId = paramDict.Get("MissionID", 0);
        // A missing "act" counts as "None". Any other value marks an activity chest, which
        // suppresses the PvP chest later.
        bool isActivityChest = (myPlayerInfoDict.TryGetValue("act", out var actValue) ? actValue : "None").ToString() != "None";

        var myMedal = myPlayerInfoDict?.Get("md", 0) ?? 0;
        var gainReputation = myPlayerInfoDict?.Get("rv", 0) ?? 0;

        // Reputation is credited before any result is known, whatever the outcome.
        ProfileMgr.ReputationProfile.AddReputationValue(gainReputation);
        
        // A per-player "ms" overrides the record's top-level MissionID.
        if (myPlayerInfoDict != null && myPlayerInfoDict.ContainsKey("ms"))
        {
            missonId = myPlayerInfoDict.Get("ms", 0);
        }
	
        BattleResultData result0 = null;
        // Modes that are not listed leave result0 null. killCount then becomes 0, so the reward
        // step below never calls AddReward on null.
        switch (gameMode)
        {
            case EF5.GameMode.Map_Defence:
            case EF5.GameMode.Map_Duel:
            case EF5.GameMode.Map_Survival:
            case EF5.GameMode.Map_Blitz:
            case EF5.GameMode.Map_Spy:
            case EF5.GameMode.Map_Sweep:
            case EF5.GameMode.Map_Pilotless:
            case EF5.GameMode.Map_Boss:
            case EF5.GameMode.Map_AirRaid:
                result0 = BattleResultCalc_MapMode.CalcResult(paramDict, myIdHash);
                break;

            case EF5.GameMode.PHOTON_VER_1V1:
            case EF5.GameMode.PHOTON_VER_2V2:
            case EF5.GameMode.PHOTON_VER_4V4:
                result0 = BattleResultCalc_Pvp.CalcResult(paramDict, myIdHash);
                break;

            case EF5.GameMode.Territory:
                result0 = BattleResultCalc_Territory.CalcResult(paramDict, myIdHash);
                break;

            case EF5.GameMode.ColSato:
            case EF5.GameMode.LtGenVictor:
                result0 = BattleResultCalc_OfficerMission.CalcResult(paramDict, myIdHash);
                break;

            case EF5.GameMode.CLG_SC:
            case EF5.GameMode.CLG_BB:
            case EF5.GameMode.CLG_SDW:
                result0 = BattleResultCalc_LimitedTimeActivity.CalcResult(paramDict, myIdHash);
                break;
            
            case EF5.GameMode.Pve_ChampionsLeagueSolo:
            case EF5.GameMode.Pve_ChampionsLeagueTeam:
            case EF5.GameMode.Pve_ChampionsLeagueMoreTeam:
                result0 = BattleResultCalc_ChampionsLeague.CalcResult(paramDict, myIdHash, gameModeStr);
                // The team Champions League modes return here and skip the camp flip, chests and
                // team money. Solo falls through to the shared steps.
                if (gameMode == EF5.GameMode.Pve_ChampionsLeagueTeam || gameMode == EF5.GameMode.Pve_ChampionsLeagueMoreTeam)
                {
                    result0.GameMode = gameMode;
                    result0.Reputation = gainReputation;
                    result0.Seed = randomSeed;
                    result0.Entry = myPlayerInfoDict.Get("en", 0);
                    return result0;
                }
                break;
	
            //弃用
            case EF5.GameMode.DrGhost:
                result0 = BattleResultCalc_DrGhost.CalcResult(paramDict, myIdHash);
                break;

            case EF5.GameMode.PHOTON_INFINITE_BATTLE_FLEETSTRIKE:
            case EF5.GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG:
            case EF5.GameMode.PHOTON_INFINITE_BATTLE_SINGLESCUFFLE:
                result0 = BattleResultCalc_InfiniteBattle.CalcResult(gameModeStr, paramDict, myIdHash);
                break;

            case EF5.GameMode.Airbase:
                result0 = BattleResultCalc_Airbase.CalcResult(paramDict, myIdHash);
                break;
        }

        // This is null when no calculator ran.
        GameResult? gameResult = result0?.GameResult;

        {
            // The two camps differ only when a different player's entry was selected. In that case
            // Win and Lose swap, while any other result stays as it is.
            var myTeamId = myPlayerInfo.TryGetInt("c");
            var myRedTeamId = myPlayerInfoDict.TryGetInt("c");

            if (myRedTeamId != myTeamId)
            {
                if (gameResult == GameResult.Win)
                {
                    gameResult = GameResult.Lose;
                }
                else if (gameResult == GameResult.Lose)
                {
                    gameResult = GameResult.Win;
                }
            }
        }


        if (gameResult == GameResult.Win)
        {
            if (gameModeStr.StartsWith("Map_"))
            {
                string posID = paramDict["PosID"].ToString();
                var mapBR = result0 as BattleResultDataMapMode;
                
                // The Boss chest id comes from misc config, and its level comes from the
                // calculator. The box is registered at the map position only when the result is
                // map mode.
                if (gameModeStr == "Map_Boss") //Boss关产生的宝箱
                {
                    var chestId = CfgDataCollection.GetMiscCfgData().MapBossBoxId;
                    if (mapBR != null)
                    {
                        var bossBoxLevel = mapBR.BoxLevel;
                        mapBR.BoxId = chestId;

                        ProfileMgr.MapBuildingProfile.Temporary_GenerateBossBox(posID, chestId, bossBoxLevel);
                        result0 = mapBR;
                    }
                }
                else //普通地图产生的宝箱
                {
                    // The chest level is looked up from the mission checkpoint, and the record's
                    // seed is passed to the chest generator.
                    int chestLevel = CfgDataCollection.GetLeagueBattleChestCfgData().GetLeagueLevelByCheckpoint(missonId);
                    var chest = ProfileMgr.BattleChestProfile.SimulateGenerateBattleChest(chestLevel, randomSeed, "other", missonId);

                    if (mapBR != null)
                    {
                        // -1 marks that no chest was generated.
                        mapBR.BoxId = chest == null ? -1 : chest.chestId;
                        mapBR.BoxLevel = chestLevel;

                        // The building at the won position is cleared only when the result is map
                        // mode.
                        ProfileMgr.MapBuildingProfile.ClearBuildingAtPosition(posID);

                        if (chest != null)
                        {
                            ProfileMgr.LocalUserProfile.SetBattleChestSlotMissionID(chest.slotId, missonId);
                            MarkChestAnim(chest.chestId);
                        }

                        result0 = mapBR;
                    }
                }
            }
            else if (gameModeStr.StartsWith("PHOTON_VER_") && 
                !gameModeStr.Equals("PHOTON_INFINITE_BATTLE_CAMPFLAG") && 
                !gameModeStr.Equals("PHOTON_INFINITE_BATTLE_SINGLESCUFFLE")) //和平战争成功胜利有宝箱
            {
                var pvpBR = result0 as BattleResultDataPvpMode;

                // Players who joined mid-battle and activity-chest battles get no PvP chest. The
                // level is the rank derived from the medal count.
                if (!isMiddle && !isActivityChest)
                {
                    int chestLevel = CfgDataCollection.GetRankEtcCfgData().GetRank(myMedal);
                    var chest = ProfileMgr.BattleChestProfile.SimulateGenerateBattleChest(chestLevel, randomSeed, "pvp", 0);

                    if (pvpBR != null)
                    {
                        pvpBR.BoxId = chest == null ? -1 : chest.chestId;
                        pvpBR.BoxLevel = chestLevel;
                        result0 = pvpBR;
                    }

                    // The slot is tagged, and the animation is flagged, whenever a chest exists,
                    // even if the result is not PvP mode.
                    if (chest != null)
                    {
                        // pvp宝箱、missionId = -1
                        ProfileMgr.LocalUserProfile.SetBattleChestSlotMissionID(chest.slotId, -1);
                        MarkChestAnim(chest.chestId);
                    }
                }
            }
            else if (gameModeStr == "ColSato")
            {
                // Stage completion is recorded only on a win.
                ProfileMgr.GM_ColSatoProfile.Temporary_RecordCompleteStage();
            }
            else if (gameModeStr == "LtGenVictor")
            {
                ProfileMgr.GM_LtGenVictorProfile.Temporary_RecordCompleteStage();
            }
        }

        // This also covers a null result, since a null GameResult is not Win.
        if (gameResult != GameResult.Win)
        {
            //补充第一次失败掉落的宝箱
            if (missonId == 1 && gameModeStr.StartsWith("Map_") && ProfileMgr.BattleChestProfile.FirstWoodChest)
            {
                // The first-loss chest uses fixed level 0 and seed 0. Unlike the win path, it sets
                // no slot mission id and no animation flag.
                BattleChest chest =
                    ProfileMgr.BattleChestProfile.SimulateGenerateBattleChest(0, 0, "other", missonId);
                if (result0 is BattleResultDataMapMode)
                {
                    var mapBR = result0 as BattleResultDataMapMode;
                    mapBR.BoxId = chest == null ? -1 : chest.chestId;
                }
            }
        }
	
        //团队经验 击杀掉落
        var killCount = result0?.KillPlaneCnt ?? 0;
        // Team money drops in PvP modes, except Champions League names and mid-battle joins, and
        // always in Territory.
        bool isDropTeamMoney = false;
        if (gameModeStr.StartsWith("PHOTON_VER_"))
        {
            if (!gameModeStr.StartsWith("PHOTON_VER_CHAMPIONSLEAGUE"))
            {
                if (!isMiddle)
                {
                    isDropTeamMoney = true;
                }
            }
        }
        else if (gameModeStr == "Territory")
        {
            isDropTeamMoney = true;
        }

        if (isDropTeamMoney && killCount > 0)
        {
            // The amount is capped by what remains under the maximum. For example, 5 kills at rate
            // 10 gives 50; with max 200 and 180 already awarded, only 20 is granted, and nothing
            // once the cap is reached.
            int teamMoney = killCount * CfgDataCollection.GetMiscCfgData().Kill2TeamMoneyRate;
            int maxTeamMoney = CfgDataCollection.GetMiscCfgData().MaxKill2TeamMoney;
            int curTeamMoney = ProfileMgr.GameEtcProfile.RwdTeamMoney;
            int teamMoneyRemain = maxTeamMoney - curTeamMoney;
            teamMoney = teamMoney < teamMoneyRemain ? teamMoney : teamMoneyRemain;
            if (teamMoney > 0)
            {
                // During an active drop period, the amount is scaled by 1 + rate and floored. For
                // example, 20 at rate 0.5 becomes 30.
                var contributionNow2 = TimeManager.Inst.ClientTrustyNowTime;
                var milestone2 = CfgDataCollection.GetBattleDropCfgData().GetActivePeriod(contributionNow2);
                if (milestone2 != null)
                {
                    result0.AddReward("moneyT", Mathf.FloorToInt(teamMoney * (1f + milestone2.TryGetRewardRate("moneyT", contributionNow2))));
                }
                else
                {
                    result0.AddReward("moneyT", teamMoney);
                }
            }
        }

        if (result0 != null)
        {
            // The same fields that the early Champions League return sets are stamped here for
            // every other mode.
            result0.Reputation = gainReputation;
            result0.Seed = randomSeed;
            result0.Entry = myPlayerInfoDict.Get("en", 0);
            if (Enum.IsDefined(typeof(EF5.GameMode), gameModeStr))
            {
                result0.GameMode = Enum.Parse<EF5.GameMode>(gameModeStr);
            }
            else
            {
                result0.GameMode = (EF5.GameMode) 999;
            }
        }

        return result0;
    }

    /// <summary>
    /// Spectators get no new-chest flag. Otherwise the chest id is stored under "newChestFlag" in
    /// game-scoped data.
    /// </summary>
    private static void MarkChestAnim(int chestId)
    {
        if (Dravinix.BattleContext.IsSpectator)
        {
            return;
        }
        SGData.Put("newChestFlag", chestId, SGData.DataScope.Game);
    }
}
