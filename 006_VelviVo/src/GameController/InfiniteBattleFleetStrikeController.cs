/*
 * Runs a two-side fleet mode on top of the online missile controller. UpdateBattlefieldInfo takes
 * the blue and red scores from info keys 137 and 136 through property setters that report gains to
 * the notifier, refreshes the score text, and merges per-player records into a list keyed by
 * player code. GetLeaderboard sorts that list in place, and GetPlayerRank reads its current order,
 * so ranks match the last sort. OnEventCall relays auto-repair states and shows kill gold, and
 * UnitDie announces sunk destroyers and carriers. MissionStart loads the mode configuration that
 * GetPlayerStar reads.
 */
using System;
using System.Collections.Generic;
using Photon;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;
using VelviVo;

namespace GameController
{
    public class InfiniteBattleFleetStrikeController : BaseOnlineMissileController
    {
        /// <summary>
        /// Null until MissionStart has loaded it.
        /// </summary>
        private InfiniteBattleFleetStrikeCfgData _fleetStrikeCfgData;
        /// <summary>
        /// Blue score behind BlueScore; _campScore2 is the red score behind RedScore.
        /// </summary>
        private int _campScore1;
        private int _campScore2;
        /// <summary>
        /// Record objects stay in this list across updates and are updated in place; 12 is only the
        /// initial capacity.
        /// </summary>
        private readonly List<FleetStrikePlayerData> _playerRecord = new List<FleetStrikePlayerData>(12);
        private Color RankInfoTeammateColor = new Color32(84, 182, 215, 255); //0X54B6D7
        private Color RankInfoEnemyColor = new Color32(195, 73, 74, 204);     //0XC3494ACC
        
        
        /// <summary>
        /// The base handler runs first for each code; this switch adds the auto-repair relay and
        /// the kill gold.
        /// </summary>
        public override void OnEventCall(byte eventCode, object content, int senderId)
        {
            base.OnEventCall(eventCode, content, senderId);
            switch (eventCode)
            {
                case 79:
                {
                    AutoRepairData data = (AutoRepairData) content;
                    if (data != null)
                    {
                        AutoRepairState state = (AutoRepairState) data.state;
                        Messenger<AutoRepairData>.Broadcast("MSG_AutoRepairData", data);
                        // Every MSG_AutoRepairData listener gets the data, including data for the
                        // local player, but only other players' agents have their state set here.
                        if (data.playerHashCode != BattleContext.PlayerHashCode)
                        {
                            PlayerAgent playerAgent = BattlefieldMgr.Inst.GetPlayerAgent(data.playerHashCode);
                            if (playerAgent)
                            {
                                playerAgent.SetAutoRepair(state);
                            }
                        }
                    }

                    break;
                }
                case 12:
                {
                    // Single-pass loop: each break ends the checks early. Gold is shown only when
                    // the local player dealt a deadly hit to another player agent and the
                    // configured KillGold is above zero.
                    for (int i = 0; i < 1; i++)
                    {
                        PlayerAgent playerAgent = BattlefieldMgr.Inst.Player;
                        if (playerAgent == null)
                            break;

                        BroadcastDamageData broadcast = (BroadcastDamageData) content;
                        if (broadcast == null || !broadcast.Deadly.IsTrue())
                            break;

                        if (broadcast.AttackHashCode != playerAgent.HashCode)
                            break;

                        byte targetHashCode = broadcast.HashCode;
                        var target = BattlefieldMgr.Inst.GetPlayerAgent(targetHashCode);
                        if (target == null)
                            break;
                        
                        int killInfiniteBattleMirageGold = CfgDataCollection.GetInfiniteBattleFleetStrikeCfgData().KillGold;
                        if (killInfiniteBattleMirageGold > 0)
                        {
                            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.DisplayRewardGold(killInfiniteBattleMirageGold);
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// False when there is no current player, since the null-conditional yields null, which
        /// does not equal 1.
        /// </summary>
        public bool MeIsBlue => BattleContext.CurrentPlayer?.InfiniteBattleCamp == 1;

        /// <summary>
        /// The texts are shown before the config is loaded; GetPlayerStar needs this method to have
        /// run.
        /// </summary>
        protected override void MissionStart()
        {
            base.MissionStart();
            UIMsgAtStart();
            _fleetStrikeCfgData = CfgDataCollection.GetInfiniteBattleFleetStrikeCfgData();
        }

        /// <summary>
        /// The score text always puts the local side first: a red player with blue 3 and red 5 sees
        /// "5:3".
        /// </summary>
        private void UIMsgAtStart()
        {
            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.InitFightStatus("Plane_Ships",
                MeIsBlue ? string.Format("{0}:{1}", BlueScore, RedScore) : string.Format("{0}:{1}", RedScore, BlueScore));
            string modeName = GameRoomMgr.Inst.MyActMode == ActMode.Normal
                ? LocalizeUtils.GetGameModeName(GameRoomMgr.Inst.GameMode)
                : LocalizeUtils.GetActModeName(GameRoomMgr.Inst.MyActMode);
            string modeInfo = LocalizeUtils.GetGameModeInfo(GameRoomMgr.Inst.GameMode);
            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.DelayShowGameMode(modeName, modeInfo);
        }

        protected override void Awake()
        {
            base.Awake();
            Messenger<byte, byte>.AddListener("UnitDie", UnitDie);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Messenger<byte, byte>.RemoveListener("UnitDie", UnitDie);
        }

        /// <summary>
        /// Besides the watching-state exit, announces a sunk destroyer or aircraft carrier. It uses
        /// the own-team text when the unit's camp is a teammate camp of the player and the enemy
        /// text otherwise; other unit types produce no text.
        /// </summary>
        private void UnitDie(byte hashCode, byte lifeCount)
        {
            if (BattlefieldMgr.Inst.Player != null && hashCode == BattlefieldMgr.Inst.Player.HashCode &&
                BattlefieldMgr.Inst.IsInWatching)
            {
                PhotonHelper.ClearLastPhotonRoom();
                PageMgr.ShowBasePage("HUDPage");
            }

            var unit = BattlefieldMgr.Inst.GetUnit(hashCode);
            if (unit.UnitType == PhotonUnitType.Destroyer)
            {
                if (BattleContext.IsPlayerTeammateInInfiniteBattle(unit.InfiniteBattleCamp))
                {
                    TextManager.Inst.ShowGameInfo(LanguageManager.GetValue("OneOurDestroySank"));
                }
                else
                {
                    TextManager.Inst.ShowGameInfo(LanguageManager.GetValue("OneEnemyDestroySank"));
                }
            }
            else if (unit.UnitType == PhotonUnitType.AircraftCarrier)
            {
                if (BattleContext.IsPlayerTeammateInInfiniteBattle(unit.InfiniteBattleCamp))
                {
                    TextManager.Inst.ShowGameInfo(LanguageManager.GetValue("OurAircraftCarrierSank"));
                }
                else
                {
                    TextManager.Inst.ShowGameInfo(LanguageManager.GetValue("EnemyAircraftCarrierSank"));
                }
            }
        }

        /// <summary>
        /// The setter reports only gains: going from 10 to 13 passes 3 and whether blue is the
        /// local side, while equal or lower values are stored silently.
        /// </summary>
        public int BlueScore
        {
            get => _campScore1;
            set
            {
                int delta = value - _campScore1;
                if (delta > 0)
                {
                    MonoSingletonAC<BattlefieldMsgNotifier>.Inst.OnScoreChanged(delta, MeIsBlue);
                }
                _campScore1 = value;
            }
        }

        public int RedScore
        {
            get => _campScore2;
            set
            {
                int delta = value - _campScore2;
                if (delta > 0)
                {
                    MonoSingletonAC<BattlefieldMsgNotifier>.Inst.OnScoreChanged(delta, !MeIsBlue);
                }
                _campScore2 = value;
            }
        }

        /// <summary>
        /// Each score is optional. The change test runs before the setter because the setter
        /// overwrites the stored value, and the score text is refreshed once if either side
        /// changed.
        /// </summary>
        public override void UpdateBattlefieldInfo(Dictionary<byte, object> info)
        {
            bool recordChanged = false;
            object blueScore; 
            object redScore;
            object record; 
            if (info.TryGetValue(137, out blueScore))
            {
                int blue = Convert.ToInt32(blueScore);
                if (blue != BlueScore)
                {
                    recordChanged = true;
                }
                BlueScore = blue;
            }
            if (info.TryGetValue(136, out redScore))
            {
                int red = Convert.ToInt32(redScore);
                if (red != RedScore)
                {
                    recordChanged = true;
                }
                RedScore = red;
            }

            if (recordChanged)
            {
                MonoSingletonAC<BattlefieldMsgNotifier>.Inst.UpdateFightStatus(MeIsBlue
                    ? string.Format("{0}:{1}", BlueScore, RedScore)
                    : string.Format("{0}:{1}", RedScore, BlueScore));
            }

            if (info.TryGetValue(79, out record))
            {
                object[] data = record as object[];
                if (data != null)
                {
                    // Each element is cast to FleetStrikePlayerData. A new player code stores the
                    // received object itself. A known code gets five fields copied into its
                    // existing record, so its other fields keep their first values.
                    foreach (FleetStrikePlayerData rawData in data)
                    {
                        byte code = rawData.playerCode;
                        FleetStrikePlayerData target = GetPlayerRecord(code);
                        if (target == null)
                        {
                            target = rawData;
                            _playerRecord.Add(target);
                        }
                        else
                        {
                            target.carrierScore = rawData.carrierScore;
                            target.killShipIslandCnt_D = rawData.killShipIslandCnt_D;
                            target.totalDamage = rawData.totalDamage;
                            target.UpdateTime = rawData.UpdateTime;
                            target.Score = rawData.Score;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 对战记录已排序
        /// </summary>
        /// <returns></returns>
        public List<FleetStrikePlayerData> GetLeaderboard()
        {
            // Sorts the internal list in place and returns it rather than a copy, so all callers
            // share the same list.
            _playerRecord.Sort(ComparisonRecord);
            return _playerRecord;
        }

        /// <summary>
        /// Puts the higher Score first; equal Score puts the earlier UpdateTime first, and after
        /// that the lower playerCode. Example: scores 7 and 9 give 9 - 7 = 2, so the 9 ranks above.
        /// </summary>
        private int ComparisonRecord(FleetStrikePlayerData a, FleetStrikePlayerData b)
        {
            if (a.Score == b.Score)
            {
                if (a.UpdateTime == b.UpdateTime)
                {
                    return a.playerCode - b.playerCode;
                }

                return a.UpdateTime - b.UpdateTime;    
            }

            return b.Score - a.Score;
        }

        /// <summary>
        /// Returns the 1-based position in the list's current order, which is the last
        /// GetLeaderboard sort plus any records appended since; 0 when absent.
        /// </summary>
        public int GetPlayerRank(byte hashCode)
        {
            int rank = 1;
            foreach (var data in _playerRecord)
            {
                if (data.playerCode == hashCode)
                    return rank;

                rank++;
            }
            return 0;
        }

        /// <summary>
        /// Linear search by player code; the null it returns when the code is absent is what makes
        /// UpdateBattlefieldInfo add a new record.
        /// </summary>
        public FleetStrikePlayerData GetPlayerRecord(byte hashCode)
        {
            foreach (var data in _playerRecord)
            {
                if (data.playerCode == hashCode)
                {
                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// Stars are carrierScore plus destroyer kills times DestroyerScore: values 2, 3 and 5 give
        /// 2 + 3 × 5 = 17.
        /// </summary>
        public int GetPlayerStar(PlaneCategory cat, FleetStrikePlayerData record)
        {
            int destroyerScore = _fleetStrikeCfgData.DestroyerScore;
            return record.carrierScore + (record.killShipIslandCnt_D * destroyerScore);
        }

        /// <summary>
        /// Compares the current player's camp directly with the argument; any different value gives
        /// the enemy color.
        /// </summary>
        public Color GetRankInfoColor(int clientCamp, bool mySelf = false)
        {
            if (BattleContext.CurrentPlayer.InfiniteBattleCamp != clientCamp)
            {
                return RankInfoEnemyColor;
            }

            return RankInfoTeammateColor;
        }

        /// <summary>
        /// FightStatusDataMgr.Cause is checked first: cause 3 gives the all-planes text, while
        /// causes 1 and 2 give the sunk-ship texts, mirrored for blue and red players. Any other
        /// cause falls through to the score comparison, which is told from the local side.
        /// </summary>
        public string GetGameOverTips()
        {
            int cause = FightStatusDataMgr.Cause;
            if (cause == 3)
            {
                return LanguageManager.GetValue("Battle_AllPlaneDestoryed");
            }
            else if (cause == 1)
            {
                if (MeIsBlue)
                {
                    return LanguageManager.GetValue("OurFinalShipSank");
                }
                else
                {
                    return LanguageManager.GetValue("EnemyFinalShipSank");
                }
            }
            else if (cause == 2)
            {
                if (MeIsBlue)
                {
                    return LanguageManager.GetValue("EnemyFinalShipSank");
                }
                else
                {
                    return LanguageManager.GetValue("OurFinalShipSank");
                }
            }
            
            if (BlueScore == RedScore)
            {
                return LanguageManager.GetValue("SameScore");
            }
            else if (BlueScore > RedScore)
            {
                if (MeIsBlue)
                {
                    return LanguageManager.GetValue("WeLeadingScore");
                }
                else
                {
                    return LanguageManager.GetValue("EnemyLeadingScore");
                }
            }
            else
            {
                if (MeIsBlue)
                {
                    return LanguageManager.GetValue("EnemyLeadingScore");
                }
                return LanguageManager.GetValue("WeLeadingScore");
            }
        }
    }
}
