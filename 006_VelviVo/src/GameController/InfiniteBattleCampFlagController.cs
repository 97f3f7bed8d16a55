/*
 * Drives a three-camp flag mode on top of the online missile controller. It reacts to network
 * events, spawns and refreshes flag objects, rebuilds camp and player scores, and maps server
 * camps to colors and texts. Flag arrays arrive through OnEventCall (codes 76 and 77), and the
 * InitFlag coroutine started in MissionStart waits for both arrays before it creates scene objects
 * and keepers, which later flag updates then refresh. UpdateBattlefieldInfo replaces all score
 * collections on each call, and the rank, score and first-camp getters read what it last stored.
 * GetClientCamp turns server camps into client camps, with the local player's own camp becoming 1,
 * and the color and text getters all expect that client numbering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dravinix.Base.EF5;
using Photon;
using UnityEngine;
using Dravinix;
using Dravinix.MiniJSON;
using VelviVo;

namespace GameController
{
    public class InfiniteBattleCampFlagController : BaseOnlineMissileController
    {
        #region 旗帜

        /// <summary>
        /// Not assigned in this class; HavLockRngAdd reports true only when it equals 4.
        /// </summary>
        public int RoundBufIndex = 0;  // 当前回合的增幅
        /// <summary>
        /// Client camp (1 to 3) of the leading camp, or 0 when the top camp has no points yet; set
        /// at the end of UpdateBattlefieldInfo and read by GetGameOverTips.
        /// </summary>
        public int FirstRankClientCamp = 0; // 第一名的阵营(客户端阵营)
        /// <summary>
        /// Flags and FlagLights are paired by index: entry i of each is handed together to the
        /// keeper of flag i.
        /// </summary>
        private BattleFlag[] Flags;
        private BattleFlagBase[] FlagLights;
        /// <summary>
        /// Filled from info key 80 on each update; it stays null until then, or when that entry is
        /// not a Dictionary&lt;int,int&gt;, and GetPlayerDamage treats null as zero damage.
        /// </summary>
        private Dictionary<int, int> _playerDamageDict;
        /// <summary>
        /// One keeper per flag in Flags order, added only by InitFlag; UpdateBattleFlag skips
        /// indexes that have no keeper yet.
        /// </summary>
        private List<FlagHierarchyKeeper> _flagKeepers = new List<FlagHierarchyKeeper>();
        public List<FlagHierarchyKeeper> FlagKeepers => _flagKeepers;

        /// <summary>
        /// Keyed by client camp, not server camp, so GetCampScore takes client numbering.
        /// </summary>
        private readonly Dictionary<int, InfiniteBattleScore> _campScoreDict =
            new Dictionary<int, InfiniteBattleScore>();
        /// <summary>
        /// Keyed by player hash code, as parsed from the JSON key of each player entry.
        /// </summary>
        private Dictionary<int, InfiniteBattleScore> _playerScoreDict = new Dictionary<int, InfiniteBattleScore>();

        /// <summary>
        /// Holds the same score objects as _campScoreDict, but sorted by CampScoreSort and with
        /// Owner left as the value read from the JSON.
        /// </summary>
        private readonly List<InfiniteBattleScore> _campRankList = new List<InfiniteBattleScore>();
        /// <summary>
        /// Player scores sorted by CampScoreSort; a player's 1-based position here is what
        /// GetPlayerRank returns.
        /// </summary>
        private List<InfiniteBattleScore> _playerScoreList = new List<InfiniteBattleScore>();

        // 颜色
        private Color32 Camp01Color = new Color32(64, 229, 64, 255);
        private Color32 Camp02Color = new Color32(248, 135, 27, 255);
        private Color32 Camp03Color = new Color32(169, 81, 255, 255);

        private Color32 MissileComingCamp01Color = new Color32(0, 255, 0, 255);
        private Color32 MissileComingCamp02Color = new Color32(221, 142, 91, 255);
        private Color32 MissileComingCamp03Color = new Color32(161, 108, 209, 255);

        private Color32 ArrowCamp01Color = new Color32(64, 229, 64, 255);
        private Color32 ArrowCamp02Color = new Color32(221, 142, 91, 255);
        private Color32 ArrowCamp03Color = new Color32(169, 81, 255, 255);


        private Color32 KillInfoMySelfColor = new Color32(84, 182, 215, 255);
        private Color32 KillInfoCamp01Color = new Color32(84, 182, 215, 255); //0X54B6D7
        private Color32 KillInfoCamp02Color = new Color32(221, 142, 91, 255);
        private Color32 KillInfoCamp03Color = new Color32(161, 108, 209, 255);

        private Color32 NameBgCamp01Color = new Color32(64, 229, 64, 255);
        private Color32 NameBgCamp02Color = new Color32(248, 135, 27, 255);
        private Color32 NameBgCamp03Color = new Color32(169, 81, 255, 255);


        /// <summary>
        /// The base handler runs first for every code; this switch only adds mode-specific
        /// reactions, and codes not listed here are left to the base.
        /// </summary>
        public override void OnEventCall(byte eventCode, object content, int senderId)
        {
            base.OnEventCall(eventCode, content, senderId);
            switch (eventCode)
            {
                // Shows the texts under the PVPOverTime keys, passing zero as the third argument.
                case 30:
                {
                    MonoSingletonAC<BattlefieldMsgNotifier>.Inst.ShowGameInfoUseGameModeRes(LanguageManager.GetValue("PVPOverTime"),
                        LanguageManager.GetValue("PVPOverTimeInfo"), 0f);
                    break;
                }
                case 76:
                {
                    UpdateBattleFlag(content as BattleFlag[]);
                    break;
                }
                case 77:
                {
                    UpdateBattleFlagBase(content as object[]);
                    break;
                }
                case 78:
                {
                    OnCampCaptureFlag((int) content);
                    break;
                }
                // Kill reward: shows the configured kill gold when the local player's deadly hit
                // lands on another player agent.
                case 12:
                {
                    // Single-pass loop: each break below ends the checks early and reaches the
                    // outer break with nothing shown.
                    for (int i = 0; i < 1; i++)
                    {
                        PlayerAgent playerAgent = BattlefieldMgr.Inst.Player;
                        if (playerAgent == null)
                            break;

                        BroadcastDamageData broadcast = (BroadcastDamageData) content;
                        if (broadcast == null || !broadcast.Deadly.IsTrue())
                            break;

                        // Only kills made by the local player's own agent count; hits by anyone
                        // else end here.
                        if (broadcast.AttackHashCode != playerAgent.HashCode)
                            break;

                        byte targetHashCode = broadcast.HashCode;
                        var target = BattlefieldMgr.Inst.GetPlayerAgent(targetHashCode);
                        // The target must resolve to a player agent, so deadly hits on other units
                        // give no gold.
                        if (target == null)
                            break;
                        
                        int killInfiniteBattleMirageGold = CfgDataCollection.GetInfiniteBattleCampFlagCfgData().KillGold;
                        // A configured KillGold of zero or less shows nothing.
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
        /// Keeps the first array it receives as the live Flags array. Later calls copy position,
        /// status, index and revive time into the existing entries by index, so Flags keeps the
        /// same element objects. Each flag that already has a keeper is then set up again with the
        /// light at the same index.
        /// </summary>
        private void UpdateBattleFlag(BattleFlag[] flags)
        {
            // Also reached when UpdateBattleFlagBase has not run yet, so this can be the first
            // assignment toward ending InitFlag's wait, which also needs FlagLights.
            if (Flags == null) // first sync
                Flags = flags;
            else
            {
                for (int i = 0; i < flags.Length; i++)
                {
                    Flags[i].position = flags[i].position;
                    Flags[i].flagStatus = flags[i].flagStatus;
                    Flags[i].FlagIndex = flags[i].FlagIndex;
                    Flags[i].LeftReviveTime = flags[i].LeftReviveTime;
                }
            }


            for (int i = 0; i < Flags.Length; i++)
            {
                // Before InitFlag has created the keepers the list is empty and no setup happens;
                // the data just waits in Flags.
                if (_flagKeepers.Count > i)
                    _flagKeepers[i].SetUp(Flags[i], FlagLights[i]);
            }
        }

        /// <summary>
        /// Replaces both arrays wholesale from a two-element payload: element 0 holds the flags and
        /// element 1 the light bases. A wrong type in either slot becomes null through the as cast,
        /// which keeps InitFlag waiting.
        /// </summary>
        private void UpdateBattleFlagBase(object[] data)
        {
            Flags = data[0] as BattleFlag[];
            FlagLights = data[1] as BattleFlagBase[];
        }

        /// <summary>
        /// The server camp is converted first, so the message depends on where the capturing camp
        /// stands relative to the local player. Client camp 1 uses the own-team text, and 2 and 3
        /// use the two other team texts. The notifier is called with the client camp even when no
        /// case matches.
        /// </summary>
        private void OnCampCaptureFlag(int camp)
        {
            var clientCamp = GetClientCamp(camp);
            switch (clientCamp)
            {
                case 1:
                {
                    TextManager.Inst.ShowCaptureFlag(LanguageManager.GetValue("OurTeamCaptureFlag"));
                    break;
                }
                case 2:
                {
                    TextManager.Inst.ShowCaptureFlag(LanguageManager.GetValue("Team1CaptureFlag"));
                    break;
                }
                case 3:
                {
                    TextManager.Inst.ShowCaptureFlag(LanguageManager.GetValue("Team2CaptureFlag"));
                    break;
                }
            }
            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.OnCampCaptureFlag(clientCamp);
        }

        #endregion

        #region MonoBehaviour

        /// <summary>
        /// Shows the opening texts and then starts the flag-spawning coroutine. The coroutine is
        /// started by its name string, so renaming InitFlag needs this string changed too.
        /// </summary>
        protected override void MissionStart()
        {
            base.MissionStart();
            UIMsgAtStart();
            StartCoroutine("InitFlag");
        }

        /// <summary>
        /// Polls once per end of frame until events have set both Flags and FlagLights. It then
        /// spawns one Flag prefab per flag at its position, binds it to the light base with the
        /// same index, keeps the keeper for later updates and registers it with the radar. After
        /// that it spawns one FlagLightBase per light base. Each flag index is also used in
        /// FlagLights, so FlagLights needs at least as many entries as Flags.
        /// </summary>
        private IEnumerator InitFlag()
        {
            while (Flags == null || FlagLights == null)
            {
                yield return new WaitForEndOfFrame();
            }


            GameObject go = Loader.GameEctPrefabLoader("Flag");
            for (int i = 0; i < Flags.Length; i++)
            {
                var flag = Flags[i];
                var pos = flag.position;
                var newFlag = UnityEngine.Object.Instantiate(go, pos, Quaternion.identity);
                newFlag.name = "Flag(" + i + ")";
                newFlag.transform.localScale = Vector3.one;
                FlagHierarchyKeeper flagKeeper = newFlag.GetComponent<FlagHierarchyKeeper>();
                flagKeeper.SetUp(flag, FlagLights[i]);
                _flagKeepers.Add(flagKeeper);
                ////加载指向UI
                Radar.Inst.RegisterFlag(flagKeeper);
            }

            go = Loader.GameEctPrefabLoader("FlagLightBase");
            for (int i = 0; i < FlagLights.Length; i++)
            {
                var light = FlagLights[i];
                var pos = light.position;
                var newFlagLightBase = UnityEngine.Object.Instantiate(go, pos, Quaternion.identity);
                newFlagLightBase.name = "FlagLightBase(" + i + ")";
                newFlagLightBase.transform.localScale = Vector3.one;
                FlagLightBaseHierarchyKeeper flagLightBaseKeeper =
                    newFlagLightBase.GetComponent<FlagLightBaseHierarchyKeeper>();
                flagLightBaseKeeper.SetUp(light);
            }
        }

        /// <summary>
        /// Picks the game mode name in Normal act mode and the act mode name otherwise. It then
        /// pushes scores for client camps 1, 2 and 3; before any score update, GetCampScore returns
        /// 0 for each of them.
        /// </summary>
        private void UIMsgAtStart()
        {
            string modeName = GameRoomMgr.Inst.MyActMode == ActMode.Normal
                ? LocalizeUtils.GetGameModeName(GameRoomMgr.Inst.GameMode)
                : LocalizeUtils.GetActModeName(GameRoomMgr.Inst.MyActMode);
            string modeInfo = LocalizeUtils.GetGameModeInfo(GameRoomMgr.Inst.GameMode);
            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.DelayShowGameMode(modeName, modeInfo);
            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.UpdateInfiniteBattleScore(1, GetCampScore(1));
            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.UpdateInfiniteBattleScore(2, GetCampScore(2));
            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.UpdateInfiniteBattleScore(3, GetCampScore(3));
        }

        /// <summary>
        /// The listener added here is removed in OnDestroy with the same method, so the messenger
        /// stops calling it once this controller is destroyed.
        /// </summary>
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
        /// Reacts only when the dead unit is the local player and the battlefield is in watching
        /// state: it clears the last Photon room and returns to the HUDPage base page. All other
        /// deaths and the life count are ignored.
        /// </summary>
        private static void UnitDie(byte hashCode, byte lifeCount)
        {
            if (BattlefieldMgr.Inst.Player != null && hashCode == BattlefieldMgr.Inst.Player.HashCode &&
                BattlefieldMgr.Inst.IsInWatching)
            {
                PhotonHelper.ClearLastPhotonRoom();
                PageMgr.ShowBasePage("HUDPage");
            }
        }

        #endregion

        #region 比分相关

        /// <summary>
        /// Rebuilds every score collection from scratch on each call. Entry 78 holds a JSON object
        /// whose keys are server camp numbers and whose values are themselves JSON strings with
        /// Owner, UpdateTime and Score. Entry 79 has the same nesting, keyed by player hash code.
        /// Players are read before either sort because CampScoreSort looks up player totals in
        /// _playerScoreDict.
        /// </summary>
        public override void UpdateBattlefieldInfo(Dictionary<byte, object> info)
        {
            _campRankList.Clear();
            _campScoreDict.Clear();
            _playerScoreDict.Clear();
            _playerScoreList.Clear();
            var json = info[78].ToString();
            var pairs = Json.Deserialize(json) as Dictionary<string, object>;
            if (pairs != null)
            {
                foreach (var camp in pairs)
                {
                    int infiniteBattleCamp = int.Parse(camp.Key); //原始阵营
                    // Each value is parsed a second time because the outer JSON carries the
                    // per-camp data as strings.
                    var raw = Json.Deserialize(camp.Value.ToString()) as Dictionary<string, object>;
                    InfiniteBattleScore score = new InfiniteBattleScore {
                        Owner = raw.GetInt("Owner"),
                        UpdateTime = raw.GetInt("UpdateTime"),
                        Score = raw.GetInt("Score")
                    };
                    // The dictionary and the score display use the client camp, while the score's
                    // Owner keeps the value from the JSON.
                    var clientCamp = GetClientCamp(infiniteBattleCamp); //客户端展示阵营
                    _campRankList.Add(score);
                    _campScoreDict[clientCamp] = score;
                    MonoSingletonAC<BattlefieldMsgNotifier>.Inst.UpdateInfiniteBattleScore(clientCamp, score.Score);
                }
            }

            var pjson = info[79].ToString();
            var playerPairs = Json.Deserialize(pjson) as Dictionary<string, object>;
            if (playerPairs != null)
            {
                foreach (var kv in playerPairs)
                {
                    var hashCode = kv.Key;
                    var raw = Json.Deserialize(kv.Value.ToString()) as Dictionary<string, object>;
                    InfiniteBattleScore score = new InfiniteBattleScore {
                        Owner = int.Parse(hashCode),
                        UpdateTime = raw.GetInt("UpdateTime"),
                        Score = raw.GetInt("Score")
                    };
                    _playerScoreList.Add(score);
                    _playerScoreDict.Add(score.Owner, score);
                }
            }

            _playerScoreList.Sort((a, b) => { return CampScoreSort(a, b); });

            _playerDamageDict = info[80] as Dictionary<int, int>;
            //排序
            _campRankList.Sort((a, b) => { return CampScoreSort(a, b); });
            // The game length is overwritten only when the info carries key 145.
            if (info.ContainsKey(145))
            {
                MonoSingletonAC<GameRoomMgr>.Inst.MaxGameTime =
                    info.GetInt((byte) 145);
            }

            // Index 0 is the top camp after sorting. If its score is not above zero, no camp is
            // leading, and FirstRankClientCamp is reset to 0 without telling the notifier.
            if (_campRankList[0].Score > 0)
            {
                FirstRankClientCamp = GetClientCamp(_campRankList[0].Owner);
                MonoSingletonAC<BattlefieldMsgNotifier>.Inst.UpdateInfiniteBattleFirstRankCamp(FirstRankClientCamp);
            }
            else
            {
                FirstRankClientCamp = 0;
            }
        }

        /// <summary>
        /// Puts the higher Score first; on equal Score the earlier UpdateTime wins, and after that
        /// the larger team total from GetCampPlayerTotalScore. Example: two camps with Score 5 and
        /// UpdateTimes 10 and 8 give 10 - 8 = 2, so the camp updated at 8 ranks higher. If both
        /// totals are 0, units flagged IsVirtual come first, and two of the same kind compare
        /// equal. With equal non-zero totals, the lower Owner comes first.
        /// </summary>
        private int CampScoreSort(InfiniteBattleScore a, InfiniteBattleScore b)
        {
            if (a.Score == b.Score)
            {
                if (a.UpdateTime == b.UpdateTime)
                {
                    int campAScore = GetCampPlayerTotalScore(a.Owner);
                    int campBScore = GetCampPlayerTotalScore(b.Owner);
                    if (campAScore != campBScore)
                    {
                        return campBScore - campAScore;
                    }

                    if (campAScore == campBScore && campAScore == 0)
                    {
                        // Owner is cast to byte to look up a unit by it.
                        Unit unitA = BattlefieldMgr.Inst.GetUnit((byte)a.Owner);
                        Unit unitB = BattlefieldMgr.Inst.GetUnit((byte)b.Owner);
                        int curIsVirtualA = (unitA != null && unitA.IsVirtual) ? 1 : 0;
                        int curIsVirtualB = (unitB != null && unitB.IsVirtual) ? 1 : 0;
                        return curIsVirtualB - curIsVirtualA;
                    }

                    return a.Owner - b.Owner;
                }

                return a.UpdateTime - b.UpdateTime;
            }

            return b.Score - a.Score;
        }

        /// <summary>
        /// Sums the scores of all players whose InfiniteBattleCamp equals the argument. The scores
        /// are read by indexer from _playerScoreDict, so every such player's hash code must be in
        /// it.
        /// </summary>
        private int GetCampPlayerTotalScore(int camp)
        {
            int result = 0;
            foreach (var playerAgent in BattlefieldMgr.Inst.AllPlayers)
            {
                if (playerAgent.InfiniteBattleCamp == camp)
                {
                    InfiniteBattleScore score = _playerScoreDict[playerAgent.HashCode];
                    result += score.Score;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the 1-based position in the sorted player list. A hash code not in the list
        /// gives the list length plus one, for example 4 for a 3-entry list.
        /// </summary>
        public int GetPlayerRank(byte hashCode)
        {
            int index = 1;
            foreach (var score in _playerScoreList)
            {
                if (score.Owner == hashCode)
                    return index;

                index++;
            }

            return index;
        }

        /// <summary>
        /// Returns zero when no damage table has arrived; otherwise the value is read by indexer,
        /// so the hash code must be in the table.
        /// </summary>
        public int GetPlayerDamage(byte hashcode)
        {
            if (_playerDamageDict == null)
                return 0;
            return _playerDamageDict[hashcode];
        }

        /// <summary>
        /// Takes a client camp; a camp with no entry yet scores 0.
        /// </summary>
        public int GetCampScore(int clientCamp)
        {
            if (!_campScoreDict.ContainsKey(clientCamp))
                return 0;
            return _campScoreDict[clientCamp].Score;
        }
        

        public int GetPlayerScore(int hashCode)
        {
            if (!_playerScoreDict.ContainsKey(hashCode))
                return 0;
            return _playerScoreDict[hashCode].Score;
        }
        /// <summary>
        /// Collects the server camps of living units, each at most once and in order of first
        /// appearance, leaving out the given camp.
        /// </summary>
        public List<int> GetAliveCampList(int excludeClampId)
        {
            var campList = new List<int>();
            foreach (Unit unit in BattlefieldMgr.Inst.AllUnits)
            {
                if (unit.IsAlive && !campList.Contains(unit.InfiniteBattleCamp) && excludeClampId != unit.InfiniteBattleCamp)
                {
                    campList.Add(unit.InfiniteBattleCamp);
                }
            }

            return campList;
        }

        /// <summary>
        /// Filters only on a non-null unit and a matching camp, taking units from
        /// BattlefieldUnitsMgr rather than BattlefieldMgr.
        /// </summary>
        public List<UnitManager> GetAliveCampUnits(int camp)
        {
            var unitList = new List<UnitManager>();
            foreach (var unit in BattlefieldUnitsMgr.Inst.GetAllUnits())
            {
                if (unit != null && unit.InfiniteBattleCamp == camp)
                {
                    unitList.Add(unit);
                }
            }

            return unitList;
        }
        
        //某个阵营是否有AA导弹
        public bool IsCampAAMissileAlive(int camp)
        {
            foreach (Unit unit in BattlefieldMgr.Inst.AllUnits)
            {
                if (unit.InfiniteBattleCamp == camp && unit.UnitType == PhotonUnitType.AAMissile)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True only when RoundBufIndex equals 4.
        /// </summary>
        public bool HavLockRngAdd() //是否有自动追踪增幅
        {
            return RoundBufIndex == 4;
        }
        

        #endregion

        #region 阵营颜色相关接口

        /// <summary>
        /// Finds the local camp from the player agent, or else from the first unit flagged
        /// IsMyself; if neither exists, it stays 0. The local camp maps to 1 and the other two
        /// camps to 2 and 3. Example: for a player in camp 3, camp 3 becomes 1, camp 2 becomes 2
        /// and camp 1 becomes 3. For a player in camp 2, camp 1 becomes 2 and camp 3 becomes 3.
        /// With local camp 0, camp 2 maps to 2 and camps 1 and 3 map to 3.
        /// </summary>
        public int GetClientCamp(int camp)
        {
            int mySelectCamp = 0;
            if (BattlefieldMgr.Inst.Player != null)
            {
                mySelectCamp = BattlefieldMgr.Inst.Player.InfiniteBattleCamp;
            }
            else
            {
                foreach (var unit in BattlefieldMgr.Inst.AllUnits)
                {
                    if (unit.IsMyself)
                    {
                        mySelectCamp = unit.InfiniteBattleCamp;
                        break;
                    }
                }
            }

            if (camp == mySelectCamp)
                return 1;

            if (mySelectCamp == 1)
            {
                if (camp == 2)
                    return 2;

                return 3;
            }

            if (mySelectCamp == 2)
            {
                if (camp == 1)
                    return 2;

                return 3;
            }

            if (camp == 2)
                return 2;
            return 3;
        }

        /// <summary>
        /// Client camps 1 and 3 have their own colors; any other value, including 0, gets the camp
        /// 2 color. The getters below follow the same rule.
        /// </summary>
        public Color32 GetEnemyCampColor(int clientCamp)
        {
            if (clientCamp == 1)
            {
                return Camp01Color;
            }

            if (clientCamp == 3)
            {
                return Camp03Color;
            }

            return Camp02Color;
        }

        public Color32 GetMissileComingColor(int clientCamp)
        {
            if (clientCamp == 1)
            {
                return MissileComingCamp01Color;
            }

            if (clientCamp == 3)
            {
                return MissileComingCamp03Color;
            }

            return MissileComingCamp02Color;
        }

        public Color32 GetArrowColor(int clientCamp)
        {
            if (clientCamp == 1)
            {
                return ArrowCamp01Color;
            }

            if (clientCamp == 3)
            {
                return ArrowCamp03Color;
            }

            return ArrowCamp02Color;
        }

        /// <summary>
        /// mySelf takes priority over the camp.
        /// </summary>
        public Color32 GetEnemyCampScorePageAndKillInfoColor(int clientCamp, bool mySelf = false)
        {
            if (mySelf)
            {
                return KillInfoMySelfColor;
            }

            if (clientCamp == 1)
            {
                return KillInfoCamp01Color;
            }

            if (clientCamp == 3)
            {
                return KillInfoCamp03Color;
            }

            return KillInfoCamp02Color;
        }

        public Color32 GetNameBgColor(int clientCamp)
        {
            if (clientCamp == 1)
            {
                return NameBgCamp01Color;
            }

            if (clientCamp == 3)
            {
                return NameBgCamp03Color;
            }

            return NameBgCamp02Color;
        }

        /// <summary>
        /// Returns the text keyed by the leading client camp. When FirstRankClientCamp is 0,
        /// meaning no camp has scored, the result is an empty string.
        /// </summary>
        public string GetGameOverTips()
        {
            if (FirstRankClientCamp == 1)
            {
                return LanguageManager.GetValue("TeamBlueNo1");
            }
            else if (FirstRankClientCamp == 2)
            {
                return LanguageManager.GetValue("TeamOrangeNo1");
            }
            else if (FirstRankClientCamp == 3)
            {
                return LanguageManager.GetValue("TeamPurpleNo1");
            }

            return "";
        }

        #endregion
    }
}
