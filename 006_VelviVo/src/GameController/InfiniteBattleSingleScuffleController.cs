/*
 * Keeps a free-for-all scoreboard for the infinite battle mode and drives the battle HUD from it.
 * Each server report passed to UpdateBattlefieldInfo rebuilds an owner-keyed score lookup and a
 * ranked list sorted by CampScoreSort, swaps in the damage table, refreshes the "#rank" status
 * text and records the leader's nickname. OnEventCall reacts to overtime and kill broadcasts: it
 * tracks the unit that last killed the local player and shows kill gold. Awake and OnDestroy pair
 * the unit-death listener. GetGameOverTips picks its message from the planes still present and the
 * stored leader nickname.
 */
using System.Collections.Generic;
using System.Linq;
using Photon;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;
using Debug = DebugEx.Debug;

namespace GameController
{
    public class InfiniteBattleSingleScuffleController : BaseOnlineMissileController
    {
        /// <summary>
        /// Maps an owner hash code to its score for direct lookup in GetPlayerScore; it is cleared
        /// and refilled together with the list below on every report.
        /// </summary>
        readonly Dictionary<int, InfiniteBattleScore> _playerScoreDict = new Dictionary<int, InfiniteBattleScore>();
        /// <summary>
        /// Holds the same scores in rank order after sorting, so index 0 is first place;
        /// GetPlayerRank reads positions from it.
        /// </summary>
        List<InfiniteBattleScore> _playerScoreList = new List<InfiniteBattleScore>();

        /// <summary>
        /// Nickname of the top-ranked owner, set only when that owner has a positive score and a
        /// known unit; otherwise it keeps its last value across reports.
        /// </summary>
        public string No1PlayerNick;
        /// <summary>
        /// Hash code of the unit that last killed the local player; it goes back to 0 once the
        /// local player kills that same unit.
        /// </summary>
        public byte MeKillerHashCode;

        Color32 MyPageColor = new Color32(84, 182, 215, 255);
        Color32 OtherPageColor = new Color32(195, 73, 74, 204);

        /// <summary>
        /// Replaced wholesale by each report; it stays null until the first report, or when the
        /// report's value is not a Dictionary&lt;int, int&gt;.
        /// </summary>
        Dictionary<int, int> _playerDamageDict;

        public override void OnEventCall(byte eventCode, object content, int senderId)
        {
            base.OnEventCall(eventCode, content, senderId);

            // Overtime start only shows the notice and returns, so the kill handling below never
            // runs for it.
            if (eventCode == (byte)SmallGameObjectEvent.EVENT_PVP_OUTOFTIME_START)
            {
                MonoSingletonAC<BattlefieldMsgNotifier>.Inst.ShowGameInfoUseGameModeRes(LanguageManager.GetValue("PVPOverTime"), LanguageManager.GetValue("PVPOverTimeInfo"));
                return;
            }

            if (eventCode == (byte)SmallGameObjectEvent.Show_Killer)
            {
                // Runs exactly once, so each break works as an early exit from the chain of
                // checks.
                for (int i = 0; i < 1; i++)
                {
                    PlayerAgent localPlayer = MonoSingleton<BattlefieldMgr>.Inst.Player;
                    if (localPlayer == null)
                    {
                        break;
                    }

                    var info = (BroadcastDamageData)content;
                    // Only deadly hits count; non-lethal damage broadcasts leave the kill state
                    // untouched.
                    if (info == null || !info.Deadly.IsTrue())
                    {
                        break;
                    }

                    byte attackHashCode = info.AttackHashCode;
                    byte dieHashCode = info.HashCode;

                    // An attacker code of 0 is not recorded, so in that case MeKillerHashCode
                    // keeps any earlier killer.
                    if (dieHashCode == localPlayer.HashCode && attackHashCode > 0)
                    {
                        MeKillerHashCode = attackHashCode;
                    }

                    if (attackHashCode == localPlayer.HashCode)
                    {
                        var enemyPlayer = MonoSingleton<BattlefieldMgr>.Inst.GetPlayerAgent(dieHashCode);
                        if (enemyPlayer == null)
                        {
                            break;
                        }

                        // Killing the recorded killer clears it. Example: unit 7 killed the local
                        // player, so MeKillerHashCode is 7; when the local player later kills unit
                        // 7, it drops to 0.
                        if (dieHashCode == MeKillerHashCode)
                        {
                            MeKillerHashCode = 0;
                        }

                        // Gold per kill comes from one flat config value, not from the victim's
                        // rank, and a value of 0 or less shows nothing.
                        int msg = CfgDataCollection.GetInfiniteBattleCampFlagCfgData().KillGold;
                        if (msg > 0)
                        {
                            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.DisplayRewardGold(msg);
                        }
                    }
                }
            }
        }

        protected override void MissionStart()
        {
            base.MissionStart();

            UIMsgAtStart();
        }

        void UIMsgAtStart()
        {
            // An active act mode supplies the title; with ActMode.NONE the plain game mode name is
            // used, while the info text always comes from the game mode.
            string gameModeName = MonoSingletonAC<GameRoomMgr>.Inst.MyActMode == ActMode.NONE
                ? LocalizeUtils.GetGameModeName(MonoSingletonAC<GameRoomMgr>.Inst.GameMode)
                : LocalizeUtils.GetActModeName(MonoSingletonAC<GameRoomMgr>.Inst.MyActMode);
            string gameModeInfo = LocalizeUtils.GetGameModeInfo(MonoSingletonAC<GameRoomMgr>.Inst.GameMode);
            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.DelayShowGameMode(gameModeName, gameModeInfo);

            // If no report has arrived yet, the ranked list is empty, GetPlayerRank returns 0 and
            // the status shows "#0".
            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.InitFightStatus((int) FightStatus.StageProgress, "#" + GetPlayerRank(MonoSingleton<BattlefieldMgr>.Inst.Player.HashCode));
        }

        protected override void Awake()
        {
            base.Awake();
            // Registered here and removed in OnDestroy with the same static method, so the two
            // calls must stay matched.
            Messenger<byte, byte>.AddListener(LogicGameEvent.UnitDie, UnitDie);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Messenger<byte, byte>.RemoveListener(LogicGameEvent.UnitDie, UnitDie);
        }

        static void UnitDie(byte hashCode, byte lifeCount)
        {
            // Only the local player's death while in watching mode leaves the room and returns to
            // the HUD page; every other death is ignored here.
            if (MonoSingleton<BattlefieldMgr>.Inst.Player != null && hashCode == MonoSingleton<BattlefieldMgr>.Inst.Player.HashCode && MonoSingleton<BattlefieldMgr>.Inst.IsInWatching)
            {
                PhotonHelper.ClearLastPhotonRoom();
                VelviVo.PageMgr.ShowBasePage("HUDPage");
            }
        }

        public override void UpdateBattlefieldInfo(Dictionary<byte, object> info)
        {
            // Both collections are cleared first, so owners missing from the new report drop out
            // of the ranking.
            _playerScoreDict.Clear();
            _playerScoreList.Clear();

            // The ScoreBoard entry is read by indexer, so the report must carry it; its value is a
            // JSON object whose values are themselves JSON strings, each parsed again below.
            string json = info[(byte) SmallGameObjectReportKey.ScoreBoard.GetHashCode()].ToString();
            var jsonObject = Dravinix.MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (jsonObject != null)
            {
                foreach (var item in jsonObject)
                {
                    int.Parse(item.Key);
                    var subValue = Dravinix.MiniJSON.Json.Deserialize(item.Value.ToString()) as Dictionary<string, object>;
                    InfiniteBattleScore score = new InfiniteBattleScore();
                    score.Owner = subValue.GetInt("Owner");
                    score.UpdateTime = subValue.GetInt("UpdateTime");
                    score.Score = subValue.GetInt("Score");
                    // Add requires each Owner to appear only once per report; a repeated owner
                    // throws.
                    _playerScoreDict.Add(score.Owner, score);
                    _playerScoreList.Add(score);
                }

                _playerScoreList.Sort(CampScoreSort);
            }

            // Also read by indexer, so the Damage key must be present in every report.
            _playerDamageDict = info[(byte) SmallGameObjectReportKey.Damage] as Dictionary<int, int>;

            if (info.ContainsKey((byte)SmallGameObjectReportKey.TIME_ELAPSED))
            {
                // When present, the report's elapsed-time value is stored as the room's
                // MaxGameTime.
                MonoSingletonAC<GameRoomMgr>.Inst.MaxGameTime = info.GetInt((byte) SmallGameObjectReportKey.TIME_ELAPSED);
            }
            // Skips the status refresh when the notifier, the battlefield manager or the local
            // player is gone.
            if (MonoSingletonAC<BattlefieldMsgNotifier>.Exist() && MonoSingleton<BattlefieldMgr>.Exist() && MonoSingleton<BattlefieldMgr>.Inst.Player != null)
            {
                MonoSingletonAC<BattlefieldMsgNotifier>.Inst.InitFightStatus((int)FightStatus.StageProgress,
                    "#" + GetPlayerRank(MonoSingleton<BattlefieldMgr>.Inst.Player.HashCode));
            }

            var first = _playerScoreList.FirstOrDefault();
            // A leader with score 0 or owner 0 does not replace the stored nickname.
            if (first != null && first.Score > 0 && first.Owner > 0)
            {
                byte hashCode = (byte) first.Owner;

                Unit unit = MonoSingleton<BattlefieldMgr>.Inst.GetUnit(hashCode);
                if (unit != null)
                {
                    No1PlayerNick = unit.ActorProperties[(byte) SimpleAsset.PlayerNick].ToString();
                }
            }
        }

        /// <summary>
        /// Sort order: higher score first, then earlier UpdateTime, then lower Owner; when everyone
        /// is still at zero, virtual units come before non-virtual ones.
        /// </summary>
        private int CampScoreSort(InfiniteBattleScore a, InfiniteBattleScore b)
        {
            // Ties are broken step by step. Example: scores 5 and 3 give 3 - 5 = -2, so the 5
            // sorts first.
            if (a.Score == b.Score)
            {
                if (a.UpdateTime == b.UpdateTime)
                {
                    if (a.Score == 0)
                    {
                        Unit aUnit = MonoSingleton<BattlefieldMgr>.Inst.GetUnit((byte) a.Owner);
                        Unit bUnit = MonoSingleton<BattlefieldMgr>.Inst.GetUnit((byte) b.Owner);

                        int aValue = aUnit != null && aUnit.IsVirtual ? 1 : 0;
                        int bValue = bUnit != null && bUnit.IsVirtual ? 1 : 0;
                        // Example: if a is virtual and b is not, 0 - 1 = -1, so a sorts before b.
                        return bValue - aValue;
                    }
                    else
                    {
                        // With equal nonzero score and equal time, the lower owner hash code sorts
                        // first; owners 2 and 9 give -7.
                        return a.Owner - b.Owner;
                    }
                }
                else
                {
                    // The earlier UpdateTime wins a score tie; times 10 and 20 give -10, so the
                    // earlier one ranks higher.
                    return a.UpdateTime - b.UpdateTime;
                }
            }
            else
            {
                return b.Score - a.Score;
            }
        }

        public int GetPlayerRank(byte hashCode)
        {
            // FindIndex is zero-based and returns -1 when the owner is absent, so second place
            // gives 2 and an unlisted owner gives 0.
            return _playerScoreList.FindIndex(o => o.Owner == hashCode) + 1;
        }

        public int GetPlayerDamage(byte hashcode)
        {
            if (_playerDamageDict == null)
            {
                return 0;
            }
            return _playerDamageDict[hashcode];
        }

        public int GetPlayerScore(int hashCode)
        {
            // Owners missing from the latest report score 0.
            if (!_playerScoreDict.ContainsKey(hashCode))
            {
                return 0;
            }
            return _playerScoreDict[hashCode].Score;
        }


        /// <summary>
        /// True returns the local player's colour; false returns the colour used for everyone else.
        /// </summary>
        public Color32 GetEnemyCampScorePageColor(bool mySelf)
        {
            if (mySelf)
            {
                return MyPageColor;
            }
            return OtherPageColor;
        }

        public string GetGameOverTips()
        {
            int number = 0;
            string unitAlias = "";
            // Counts units whose action is a plane; the alias kept is that of the last plane seen.
            foreach (var item in BattlefieldUnitsMgr.Inst.GetAllUnits())
            {
                if (item.Action is PlaneActionBase && item != null)
                {
                    number++;
                    unitAlias = item.Action.UnitAlias;
                }
            }

            // With exactly one plane left, the message names that survivor. Any other count,
            // including zero, falls back to the stored leader nickname, which stays null if no
            // report ever set it.
            if (number == 1)
            {
                return LanguageManager.GetValue("Only1PlayerLeft", unitAlias);
            }
            return LanguageManager.GetValue("PlayerNo1", No1PlayerNick);
        }
    }
}
