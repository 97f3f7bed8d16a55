/*
 * Shows one championship group's bracket in a pop-up with fourteen avatar slots: first-round pairs
 * in slots 0–7, second-round seats in 8–11 and the group's two finishers in 12 and 13. OnBringIn
 * resolves the season config and picks a group through ClickButton (the cached one, the player's
 * own, or the first). It then subscribes to CLGroupMgr group updates and starts a one-second
 * timer, and OnDismiss stops both. RefershGroupInfo rebuilds every slot and score from CLGroupMgr
 * match records, while RefershPerSecond keeps the season phase, countdowns and battle-room flags
 * current. Tapping a reviewable slot opens the battle record page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// 淘汰赛对阵页面
    /// </summary>
    public class PopPage_ChampionsGroupCompetition : AbstractPage
    {
        /// <summary>
        /// Season config that drives every time and phase check. It comes from the page parameter
        /// or the active season, and RefershPerSecond retries the lookup while it is null.
        /// </summary>
        Dravinix.ChampionsLeagueCfgItem cfgItem;
        /// <summary>
        /// Holds the fourteen bracket slots created in OnCreate, one per AvatarBoxPos entry, so
        /// slot index i is also the index into AvatarBoxPos.
        /// </summary>
        private readonly Collection<ChampionsLeagueAvatarItem> _privateArrangeAvatars = new Collection<ChampionsLeagueAvatarItem>();
        public Collection<ChampionsLeagueAvatarItem> ArrangeAvatars => _privateArrangeAvatars;
        /// <summary>
        /// Each bindable value is stored in a Property object and exposed through a plain get/set
        /// wrapper, so assigning the wrapper is how the page pushes text and flags to its bound
        /// view.
        /// </summary>
        private readonly Property<string> _privateBattleTime824Property = new Property<string>();
        public string BattleTime824 { get => _privateBattleTime824Property.GetValue(); set => _privateBattleTime824Property.SetValue(value); }
        private readonly Property<string> _privateBattleTime422Property = new Property<string>();
        public string BattleTime422 { get => _privateBattleTime422Property.GetValue(); set => _privateBattleTime422Property.SetValue(value); }
        const string ChampionsCup_QuestionMark = "ChampionsCup_QuestionMark";
        /// <summary>
        /// Remembers the last group chosen through GroupIndex. Zero means no group has been chosen
        /// on this page instance yet, which lets OnBringIn fall back to the player's own group or
        /// group 1.
        /// </summary>
        public int _cacheIndex = 0; 
        private readonly Property<int> _privateGroupIndexProperty = new Property<int>();
        /// <summary>
        /// Writing GroupIndex also writes _cacheIndex, so a later OnBringIn reopens on the same
        /// group. Valid values are 1 to 4, because RefershGroupInfo subtracts one to index the
        /// four-row tables below.
        /// </summary>
        public int GroupIndex { get => _privateGroupIndexProperty.GetValue(); set {
                _cacheIndex = value;
                _privateGroupIndexProperty.SetValue(value); } }
        private readonly Property<bool> _privateHavBattleRoomProperty = new Property<bool>();
        /// <summary>
        /// Cleared whenever there is no upcoming match in groups One to Four, and set to true only
        /// when RefershPerSecond finds one.
        /// </summary>
        public bool HavBattleRoom { get => _privateHavBattleRoomProperty.GetValue(); set => _privateHavBattleRoomProperty.SetValue(value); }
        private readonly Property<bool> _privateCanEnterBattleRoomProperty = new Property<bool>();
        /// <summary>
        /// Set only in the branch of RefershPerSecond where an upcoming match exists. It uses the
        /// same 600-second window that OnTapBattleRoom enforces, and keeps its last value in the
        /// other branches.
        /// </summary>
        public bool CanEnterBattleRoom { get => _privateCanEnterBattleRoomProperty.GetValue(); set => _privateCanEnterBattleRoomProperty.SetValue(value); }
        private readonly Property<string> _privateSeasonTitleProperty = new Property<string>();
        public string SeasonTitle { get => _privateSeasonTitleProperty.GetValue(); set => _privateSeasonTitleProperty.SetValue(value); }
        private readonly Property<string> _privateSeasonTimeProperty = new Property<string>();
        public string SeasonTime
        { get => _privateSeasonTimeProperty.GetValue(); set => _privateSeasonTimeProperty.SetValue(value); }
        private readonly Property<string> _privateBattleLeftTimeProperty = new Property<string>();
        public string BattleLeftTime { get => _privateBattleLeftTimeProperty.GetValue(); set => _privateBattleLeftTimeProperty.SetValue(value); }

        /// <summary>
        /// The four score strings for the 8-to-4 matches in sorted order, shown as
        /// "defender:attacker" or left blank while both scores are zero or the first battle is
        /// unfinished.
        /// </summary>
        private readonly Property<string> _privateGroup82401ScoreProperty = new Property<string>();
        public string Group82401Score { get => _privateGroup82401ScoreProperty.GetValue(); set => _privateGroup82401ScoreProperty.SetValue(value); }
        private readonly Property<string> _privateGroup82402ScoreProperty = new Property<string>();
        public string Group82402Score { get => _privateGroup82402ScoreProperty.GetValue(); set => _privateGroup82402ScoreProperty.SetValue(value); }
        private readonly Property<string> _privateGroup82403ScoreProperty = new Property<string>();
        public string Group82403Score { get => _privateGroup82403ScoreProperty.GetValue(); set => _privateGroup82403ScoreProperty.SetValue(value); }
        private readonly Property<string> _privateGroup82404ScoreProperty = new Property<string>();
        public string Group82404Score { get => _privateGroup82404ScoreProperty.GetValue(); set => _privateGroup82404ScoreProperty.SetValue(value); }
        /// <summary>
        /// Score strings for the two 4-to-2 matches, chosen by the tens digit of the match Stage (1
        /// or 2).
        /// </summary>
        private readonly Property<string> _privateGroup42201ScoreProperty = new Property<string>();
        public string Group42201Score { get => _privateGroup42201ScoreProperty.GetValue(); set => _privateGroup42201ScoreProperty.SetValue(value); }
        private readonly Property<string> _privateGroup42202ScoreProperty = new Property<string>();
        public string Group42202Score { get => _privateGroup42202ScoreProperty.GetValue(); set => _privateGroup42202ScoreProperty.SetValue(value); }
        private readonly Property<bool> _privateInGroupCompetitionProperty = new Property<bool>();
        /// <summary>
        /// Set to true once RefershPerSecond sees a positive time left in the group stage, and set
        /// back to false only when the season is missing, not yet started, or over.
        /// </summary>
        public bool InGroupCompetition { get => _privateInGroupCompetitionProperty.GetValue(); set => _privateInGroupCompetitionProperty.SetValue(value); }

        /// <summary>
        /// In-battle flags paired one to one with the six score strings above, and reset to false
        /// at the start of every RefershGroupInfo.
        /// </summary>
        private readonly Property<bool> _privateGroup82401InBattleProperty = new Property<bool>();
        public bool Group82401InBattle { get => _privateGroup82401InBattleProperty.GetValue(); set => _privateGroup82401InBattleProperty.SetValue(value); }
        private readonly Property<bool> _privateGroup82402InBattleProperty = new Property<bool>();
        public bool Group82402InBattle { get => _privateGroup82402InBattleProperty.GetValue(); set => _privateGroup82402InBattleProperty.SetValue(value); }
        private readonly Property<bool> _privateGroup82403InBattleProperty = new Property<bool>();
        public bool Group82403InBattle { get => _privateGroup82403InBattleProperty.GetValue(); set => _privateGroup82403InBattleProperty.SetValue(value); }
        private readonly Property<bool> _privateGroup82404InBattleProperty = new Property<bool>();
        public bool Group82404InBattle { get => _privateGroup82404InBattleProperty.GetValue(); set => _privateGroup82404InBattleProperty.SetValue(value); }
        private readonly Property<bool> _privateGroup42201InBattleProperty = new Property<bool>();
        public bool Group42201InBattle { get => _privateGroup42201InBattleProperty.GetValue(); set => _privateGroup42201InBattleProperty.SetValue(value); }
        private readonly Property<bool> _privateGroup42202InBattleProperty = new Property<bool>();
        public bool Group42202InBattle { get => _privateGroup42202InBattleProperty.GetValue(); set => _privateGroup42202InBattleProperty.SetValue(value); }


        /// <summary>
        /// Slot layout: indices 0–3 on the left and 4–7 on the right are the eight first-round
        /// seats, 8–9 and 10–11 are the second-round seats on each side, and 12 and 13 are the two
        /// group finishers. Adding or removing an entry changes the slot count in OnCreate.
        /// </summary>
        public List<Vector3> AvatarBoxPos = new List<Vector3>() {
            new Vector3(-684, 198, 0),
            new Vector3(-684, 35, 0),
            new Vector3(-684, -164, 0),
            new Vector3(-684, -328, 0),
            new Vector3(686, 198, 0),
            new Vector3(686, 35, 0),
            new Vector3(686, -164, 0),
            new Vector3(686, -328, 0),
            new Vector3(-446, 116, 0),
            new Vector3(-446, -245, 0),
            new Vector3(448, 116, 0),
            new Vector3(448, -245, 0),
            new Vector3(-210, -66, 0),
            new Vector3(211, -66, 0),
        };
        /// <summary>
        /// One row per group, indexed by GroupIndex - 1. The eight numbers in a row are passed to
        /// the "KnockOutEnteredPlayer" text for slots 0–7 in that order, as placeholder names until
        /// match data arrives.
        /// </summary>
        public List<List<int>> Group_Rank_Infos = new List<List<int>>
        {
            new List<int>(){ 1, 20, 5, 24, 9, 28 ,13 ,32 },
            new List<int>(){ 2, 19, 6, 23, 10, 27 ,14 ,31 },
            new List<int>(){ 3, 18, 7, 22, 11, 26 ,15 ,30 },
            new List<int>(){ 4, 17, 8, 21, 12, 25 ,16 ,29 },
        };
        /// <summary>
        /// Group letters indexed by GroupIndex - 1. For example, group 2 gives "B", so slots 12 and
        /// 13 read "B1" and "B2".
        /// </summary>
        List<string> groupRankEndStrList = new List<string>
        {
            "A","B","C","D"
        };
        /// <summary>
        /// Reset to 0 in OnBringIn and used as the default for the "championsLeagueBattleId"
        /// lookup, so return2Room sees 0 when the parameter is absent.
        /// </summary>
        public int ChampionsLeagueBattleId = 0;
        /// <summary>
        /// Creates the fourteen slots once, in AvatarBoxPos order, with a question-mark avatar and
        /// every flag cleared. RefershGroupInfo later overwrites all of this except Position,
        /// LineIndex and Name2Top.
        /// </summary>
        public override void OnCreate()
        {
            // Subscribed once here and removed in OnDestroy, unlike the group-update event, which
            // follows OnBringIn and OnDismiss.
            ArrangeAvatars.OnItemSelect += OnTapReview;
            for (int i = 0; i < AvatarBoxPos.Count; i++)
            {
                Vector3 pos = AvatarBoxPos[i];
                var item = UIBindingHelper.GetItem<ChampionsLeagueAvatarItem>(i, ArrangeAvatars);
                item.Position = pos;
                item.Avatar = ChampionsCup_QuestionMark;
                item.Name = "";
                item.RankAvatar = "";
                item.Empty = false;
                item.GroupRank = "";
                item.LineIndex = i;
                switch (i)
                {
                    //头名一列标题靠上
                    case 0:
                    // Slots 0, 2, 4 and 6 are the first seat of each first-round pair, so only the
                    // upper seat of a pair gets the raised name.
                    case 2:
                    case 4:
                    case 6:
                        item.Name2Top = true;
                        break;
                    default:
                        item.Name2Top = false;
                        break;
                }
                item.GiveUp = false;
                item.IsMine = false;
                item.IsWinner = false;
                item.Losed = false;
            }

        }
        private int selectedGroupIndex = 1;
        /// <summary>
        /// Unsubscribes the tap handler that OnCreate added, so it lasts for the page object's
        /// whole life.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            ArrangeAvatars.OnItemSelect -= OnTapReview;
        }
        /// <summary>
        /// Runs each time the page is shown. It needs a config; if neither the page parameter nor
        /// the active season supplies one, it returns before selecting a group, subscribing to
        /// updates or starting the timer.
        /// </summary>
        public override void OnBringIn()
        {
            ChampionsLeagueBattleId = 0;
            cfgItem = Param.Get("cfgItem", (ChampionsLeagueCfgItem)null);
            if (null == cfgItem)
            {
                cfgItem = Dravinix.CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
            }
            if (null == cfgItem)
            {
                return;
            }

            // The player's own group is used only when nothing is cached. The enum is zero-based
            // and GroupIndex is one-based, hence the + 1; for example, group value 2 selects
            // button 3.
            var groupType = Dravinix.MonoSingleton<Dravinix.Realtime.CLGroupMgr>.Inst.GetMeGroupCompetitionGroupId();
            if (groupType != Dravinix.Realtime.ChampionsLeague_GroupType.Null && _cacheIndex == 0)
            {
                ClickButton((int)groupType + 1);
            }
            else if (_cacheIndex == 0)
            {
                ClickButton(1);
            }
            else
            {
                ClickButton(_cacheIndex);
            }

            // The handler is static, so this subscription must be matched by the removal in
            // OnDismiss, or a dismissed page keeps receiving refreshes.
            Dravinix.Realtime.CLGroupMgr.OnGroupUpdateEvent += RefershGroupInfo;

            SeasonTitle = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("ChampionsCupGroupMatch", cfgItem.SeasonId));
            SeasonTime = "";

            // The config times are turned into Unix timestamps, shifted back by the server's
            // timezone offset in seconds, then shown in local time.
            float zoneOffset = Dravinix.TimeManager.ServerTimezoneOffsetSeconds;
            var round = Dravinix.ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex;
            // Outside the China version, while the season is still in its finalization phase only
            // the date is shown; otherwise the hour and minute are included.
            if (GameConfigExtensions.IsChinaVersion() || !cfgItem.IsInFinalization())
            {
                BattleTime824 = TimeUtil.TimestampToLocalTime(TimeUtil.GetUnixTimeStamp(cfgItem.GetGroupCompetitionFirstBattleTime(round)) - zoneOffset).ToString("MM/dd HH:mm");
                BattleTime422 = TimeUtil.TimestampToLocalTime(TimeUtil.GetUnixTimeStamp(cfgItem.GetGroupCompetitionFour2TwoBattleTime(round)) - zoneOffset).ToString("MM/dd HH:mm");
            }
            else
            {
                BattleTime824 = TimeUtil.TimestampToLocalTime(TimeUtil.GetUnixTimeStamp(cfgItem.GetGroupCompetitionFirstBattleTime(round)) - zoneOffset).ToString("MM/dd");
                BattleTime422 = TimeUtil.TimestampToLocalTime(TimeUtil.GetUnixTimeStamp(cfgItem.GetGroupCompetitionFour2TwoBattleTime(round)) - zoneOffset).ToString("MM/dd");
            }

            // The method is named as a string, so renaming RefershPerSecond breaks the timer, and
            // the CancelInvoke in OnDismiss, without a compile error. A zero delay refreshes at
            // once, then once a second.
            InvokeRepeating("RefershPerSecond", 0f, 1f);
        }
        /// <summary>
        /// The auto-entry check runs before the base call, after OnBringIn has already selected a
        /// group and loaded the config.
        /// </summary>
        public override void OnFinishBringIn()
        {
            return2Room();
            base.OnFinishBringIn();
        }
        /// <summary>
        /// Sends the player back into a battle room when the page was opened with a battle id whose
        /// related match is currently fighting. It decides by the last digit of the match Stage,
        /// and OnTapBattleRoom still applies its own checks before joining.
        /// </summary>
        public void return2Room()
        {
            // The default passed here is ChampionsLeagueBattleId, which OnBringIn set to 0, so a
            // missing parameter falls into the early return below.
            var inRoom = Param.TryPopGet("championsLeagueBattleId", ChampionsLeagueBattleId);
            if (inRoom == 0)
            {
                return;
            }
            var battleInfo = Dravinix.MonoSingleton<Dravinix.Realtime.CLGroupMgr>.Inst.GetCLGroupByBattleId(inRoom);
            if (battleInfo == null || battleInfo.Stage % 10 == 3)//已经是季军赛 
            {
                return;
            }
            // For a last digit of 1, the round 02 battle is checked first and the round 03 battle
            // second, and the first one found in battle triggers entry. A null record at either
            // step ends the search.
            if (battleInfo.Stage % 10 == 1)//半决赛
            {
                var defenderChampion = battleInfo.GetGroupBattleRound02Gid();
                if (defenderChampion == null)
                {
                    return;
                }
                if (defenderChampion.GroupState == Dravinix.Realtime.ChampionsLeague_GroupState.InBattle)
                {
                    OnTapBattleRoom();
                    return;
                }
                var attackerChampion = battleInfo.GetGroupBattleRound03Gid();
                if (attackerChampion == null)
                {
                    return;
                }
                if (attackerChampion.GroupState == Dravinix.Realtime.ChampionsLeague_GroupState.InBattle)
                {
                    OnTapBattleRoom();
                    return;
                }
                return;
            }
            // For a last digit of 2, only the round 03 battle is examined.
            if (battleInfo.Stage % 10 == 2)//决赛
            {
                var gidChampion = battleInfo.GetGroupBattleRound03Gid();
                if (gidChampion == null)
                {
                    return;
                }
                if (gidChampion.GroupState == Dravinix.Realtime.ChampionsLeague_GroupState.InBattle)
                {
                    OnTapBattleRoom();
                }
            }


        }
        /// <summary>
        /// Undoes what OnBringIn started: the repeating refresh and the static group-update
        /// subscription. It runs even when OnBringIn returned early, in which case there is nothing
        /// to undo.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke("RefershPerSecond");
            Dravinix.Realtime.CLGroupMgr.OnGroupUpdateEvent -= RefershGroupInfo;
            base.OnDismiss(destroyed);
        }
        /// <summary>
        /// Takes its argument as object params so any boxed number from a button can be converted.
        /// Only the first argument is used, and it must be 1 to 4 or RefershGroupInfo indexes past
        /// its tables.
        /// </summary>
        public void ClickButton(params object[] index)
        {
            GroupIndex = Convert.ToInt32(index[0]);
            RefershGroupInfo();
        }

        /// <summary>
        /// Tries to join the current preparing match, but only during the group stage. The checks
        /// run in a fixed order, and the first failing one shows its tip and stops: room not yet
        /// open, match still undetermined, plane category too high.
        /// </summary>
        public void OnTapBattleRoom()
        {
            if (cfgItem.IsInGroupCompetition())
            {
                var info = Dravinix.MonoSingleton<Dravinix.Realtime.CLGroupMgr>.Inst.GetCurrentPrepareGroup();
                if (info != null)
                {
                    //只取四个房间
                    if (info.GroupId > Dravinix.Realtime.ChampionsLeague_GroupType.Four)
                    {
                        return;
                    }
                    //第一批人，当前时间是在比赛时间前的10分钟，进入等待房间
                    if (info.BattleTime - Dravinix.MonoSingleton<Dravinix.TimeManager>.Inst.ServerTimestamp > 10 * 60)
                    {
                        Dravinix.MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("PrepareRoomOpensIn", Dravinix.TimeUtil.TimestampToLocalTime((info.BattleTime - 10 * 60)).ToString("MM-dd HH:mm")));
                        return;
                    }
                    if (info.GroupState == Dravinix.Realtime.ChampionsLeague_GroupState.Indeterminacy)
                    {
                        Dravinix.MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("WaitOtherPlayersCompleteMatchTip"));
                        return;
                    }
                    // The plane category of the current plane must not exceed the season's
                    // MaxUsePlaneCategory; the limit is shown in the tip.
                    if (Dravinix.CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(Dravinix.ProfileMgr.PlaneProfile.CurrentPlane) > cfgItem.MaxUsePlaneCategory)
                    {
                        Dravinix.MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("PlaneClassNotCorrect", cfgItem.MaxUsePlaneCategory));
                        return;
                    }
                    Dravinix.Realtime.CLGroupMgr.JoinChampionsLeagueBattleGroup(info.Id, info.GameMode);
                }
            }
        }
        /// <summary>
        /// Called once a second by InvokeRepeating. It places the season in one of three phases
        /// (before the group stage, after it, or during it) and fills the season countdown, the
        /// match tip and the room flags for that phase.
        /// </summary>
        void RefershPerSecond()
        {
            if (null == cfgItem)
            {
                cfgItem = Dravinix.CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
            }
            if (null == cfgItem)
            {
                SeasonTitle = "";
                SeasonTime = "";
                InGroupCompetition = false;
                BattleLeftTime = "";
                return;
            }

            // Before the group stage, leftTime is the seconds from the config's current time to
            // the group stage start, formatted with days as the largest unit.
            if (cfgItem.IsInFinalization())
            {
                var leftTime = (cfgItem.GroupCompetition.StartTime - cfgItem.NowTime).TotalSeconds;
                SeasonTime = LanguageManager.GetValue("GroupMatchStartsIn", Dravinix.TimeFormatter.FormatTime(leftTime, Dravinix.TimeFormatter.TimeUnitType.Day));
                HavBattleRoom = false;
                InGroupCompetition = false;
                BattleLeftTime = "";
            }
            else if (!cfgItem.IsInGroupCompetition())
            {
                SeasonTime = LanguageManager.GetValue("GroupMatchIsOver");
                HavBattleRoom = false;
                InGroupCompetition = false;
                BattleLeftTime = "";
            }
            else
            {
                // During the group stage the time left drives both the countdown text and, once
                // positive, InGroupCompetition.
                var leftTime = cfgItem.GetGroupCompetitionLeftTime();
                SeasonTime = LanguageManager.GetValue("GroupMatchEndsIn", Dravinix.TimeFormatter.FormatTime(leftTime, Dravinix.TimeFormatter.TimeUnitType.Day));
                if (!InGroupCompetition && leftTime > 0)
                {//倒计时出来时才显示小组赛
                    InGroupCompetition = true;
                }

                // With no preparing match, the most recent match is described instead, and no room
                // is offered.
                var nextInfo = Dravinix.MonoSingleton<Dravinix.Realtime.CLGroupMgr>.Inst.GetCurrentPrepareGroup();
                if (nextInfo == null)
                {
                    HavBattleRoom = false;
                    var lastInfo = Dravinix.MonoSingleton<Dravinix.Realtime.CLGroupMgr>.Inst.GetLastGroupNearNow();
                    if (lastInfo == null)
                    {
                        BattleLeftTime = "";
                        return;
                    }
                    if (lastInfo.GroupId > Dravinix.Realtime.ChampionsLeague_GroupType.Four)
                    {
                        BattleLeftTime = "";
                        return;
                    }
                    // Matches whose Stage ends in 3 stop being described 210 seconds after their
                    // battle time, leaving the tip blank.
                    if (lastInfo.Stage % 10 == 3)
                    {
                        if (Dravinix.MonoSingleton<Dravinix.TimeManager>.Inst.ServerTimestamp - lastInfo.BattleTime > 210)
                        {
                            BattleLeftTime = "";
                            return;
                        }
                    }
                    // The tip is filled from three digits of Stage. For example, Stage 10213 gives
                    // 10213 / 10000 = 1, (10213 / 100) % 10 = 2 and 10213 % 10 = 3.
                    BattleLeftTime = LanguageManager.GetValue("GroupMatchTip", lastInfo.Stage / 10000, (lastInfo.Stage / 100) % 10, lastInfo.Stage % 10);

                }
                else
                {
                    if (nextInfo.GroupId > Dravinix.Realtime.ChampionsLeague_GroupType.Four)
                    {
                        BattleLeftTime = "";
                        HavBattleRoom = false;
                        return;
                    }
                  
                    // Same 600-second window as OnTapBattleRoom, so the enter button turns on
                    // exactly when a tap would pass the timing check.
                    if (nextInfo.BattleTime - Dravinix.MonoSingleton<Dravinix.TimeManager>.Inst.ServerTimestamp > 10 * 60)
                    {
                        CanEnterBattleRoom = false;
                    }
                    else
                    {
                        CanEnterBattleRoom = true;
                    }
                    
                    HavBattleRoom = true;
                    var battleLeftTime = nextInfo.BattleTime - Dravinix.MonoSingleton<Dravinix.TimeManager>.Inst.ServerTimestamp;
                    // Two lines are shown: the stage tip, then the countdown to BattleTime in the
                    // given colour.
                    BattleLeftTime = LanguageManager.GetValue("GroupMatchTip", nextInfo.Stage / 10000, (nextInfo.Stage / 100) % 10, nextInfo.Stage % 10) +
                        "\n" + LanguageManager.GetValue("MatchStartsIn", Dravinix.TimeFormatter.FormatTimeByColor(battleLeftTime, Dravinix.TimeFormatter.TimeUnitType.Day, "#EFE7A1"));
                }
            }
        }
        /// <summary>
        /// Rebuilds the whole bracket for GroupIndex. It resets all slots and scores, fills slots
        /// 0–7 and the review data of 8–11 from the 8-to-4 matches, then fills slots 8–13 and the
        /// 4-to-2 scores from the 4-to-2 matches. Called from ClickButton and on every group-update
        /// event.
        /// </summary>
        void RefershGroupInfo()
        {
            List<int> curGroup = Group_Rank_Infos[GroupIndex - 1];//此时GroupIndex一定会大于0，因为MeGroupCompetitionGroupId函数获取
            for (int i = 0; i < ArrangeAvatars.Count; i++)
            {
                ChampionsLeagueAvatarItem cur = ArrangeAvatars.GetItem(i);
                cur.CanReview = false;
                cur.Avatar = ChampionsCup_QuestionMark;
                // Only the first eight slots get a placeholder name from the seed row; slots 8–13
                // show no name until data fills their avatars.
                if (i < curGroup.Count)
                {
                    cur.Name = LanguageManager.GetValue("KnockOutEnteredPlayer", curGroup[i]);
                    cur.EmptyText = LanguageManager.GetValue("NoPlayerShowUp");
                }
                else
                {
                    cur.Name = "";
                    cur.EmptyText = LanguageManager.GetValue("NoPlayerShowUp");
                }
                cur.RankAvatar = "";
              
                
                cur.Empty = false;
                cur.GiveUp = false;
                cur.ReviewGroup = null;
                cur.PlayerId = 0;
                cur.IsWinner = false;
                cur.Losed = false;
                // Slots 12 and 13 always carry the group letter with 1 or 2, even before a winner
                // is known.
                if (i == 12)
                {
                    cur.GroupRank = groupRankEndStrList[GroupIndex - 1] + "1";
                }
                else if (i == 13)
                {
                    cur.GroupRank = groupRankEndStrList[GroupIndex - 1] + "2";
                }
                else
                {
                    cur.GroupRank = "";
                }
            }

            Group82401Score = "";
            Group82402Score = "";
            Group82403Score = "";
            Group82404Score = "";
            Group42201Score = "";
            Group42202Score = "";
            Group82401InBattle = false;
            Group82402InBattle = false;
            Group82403InBattle = false;
            Group82404InBattle = false;
            Group42201InBattle = false;
            Group42202InBattle = false;

            var group8Ranki = Dravinix.MonoSingleton<Dravinix.Realtime.CLGroupMgr>.Inst.GetGroupCompetitionRankIn8Players(
                Dravinix.Realtime.ChampionsLeague_StageType.GroupCompetition824, (Dravinix.Realtime.ChampionsLeague_GroupType)(GroupIndex - 1), 3);
            // Sorting by BattleId fixes the pairing: the k-th match in ascending order fills slots
            // 2k and 2k + 1 and reports into the k-th score field.
            group8Ranki.Sort((a, b) => a.BattleId - b.BattleId);
            for (int i = 0; i < curGroup.Count; i++)
            {
                ChampionsLeagueAvatarItem cur = ArrangeAvatars.GetItem(i);
                // The match count must cover slot i. For example, with three matches only 6 slots
                // are covered, so slots 6 and 7 each log a warning and keep their placeholder.
                if (group8Ranki.Count * 2 > i)
                {
                    var cur824 = group8Ranki[i / 2];
                    cur.SetModelInfo(cur824.DefenderName, cur824.DefenderAvatar, cur824.IsDefenderRise(), cur824.IsDefenderBeLose(), cur824.Defender == 0,
                        cur824.IsDefenderGiveUpAllGroup());
                    cur.PlayerId = cur824.Defender;

                    // Advancing i here, together with the loop's own increment, moves two slots
                    // per match. From here on i is the attacker slot and is always odd.
                    ++i;
                    var cur1 = ArrangeAvatars.GetItem(i);
                    cur1.SetModelInfo(cur824.AttackerName, cur824.AttackerAvatar, cur824.IsAttackerRise(), cur824.IsAttackerBeLose(), cur824.Attacker == 0,
                         cur824.IsAttackerGiveUpAllGroup());
                    cur1.PlayerId = cur824.Attacker;

                    // Maps the odd attacker slot to the second-round slot fed by this pair: i = 1
                    // → 8, 3 → 9, 5 → 10, 7 → 11.
                    int rightIndex = (i - 1) / 2 + 8;//因为i是右边了

                    var round01BattleInfo = cur824.GetGroupBattleRound01Gid();
                    // The second-round slot becomes reviewable only after this pair's first battle
                    // has finished. Its avatar is set later from the 4-to-2 data.
                    if (round01BattleInfo != null && round01BattleInfo.IsBattleFinished && i % 2 != 0)
                    {
                        var rightAvatarItem = ArrangeAvatars.GetItem(rightIndex);
                        rightAvatarItem.CanReview = cur824.IsAnyGroupBattleJoined();
                        rightAvatarItem.SetReviewBattleId(cur824);
                    }
                    if (round01BattleInfo != null && round01BattleInfo.IsBattleFinished)
                    {
                        cur824.GetDefenderScore2AttackerScoreIn3Group(out var defenderScore, out var attackerScore,out var inbattle);
                        string battleInfo = "";
                        // A result of 0:0 is shown as a blank score rather than "0:0".
                        if (defenderScore != 0 || attackerScore != 0)
                        {
                            battleInfo = defenderScore.ToString() + ":" + attackerScore.ToString();
                        }
                        // Attacker slots 1, 3, 5 and 7 pick the first to fourth score fields,
                        // matching the sorted match order.
                        if (i == 1)
                        {
                            Group82401Score = battleInfo;
                            Group82401InBattle = inbattle;
                        }
                        else if (i == 3)
                        {
                            Group82402Score = battleInfo;
                            Group82402InBattle = inbattle;
                        }
                        else if (i == 5)
                        {
                            Group82403Score = battleInfo;
                            Group82403InBattle = inbattle;
                        }
                        else if (i == 7)
                        {
                            Group82404Score = battleInfo;
                            Group82404InBattle = inbattle;
                        }
                    }
                    else
                    {
                        // Without a finished first battle, the score stays blank and the in-battle
                        // flag follows the first battle's live state.
                        if (i == 1)
                        {
                            Group82401Score = "";
                            Group82401InBattle = round01BattleInfo != null && round01BattleInfo.GroupState == Dravinix.Realtime.ChampionsLeague_GroupState.InBattle;
                        }
                        else if (i == 3)
                        {
                            Group82402Score = "";
                            Group82402InBattle = round01BattleInfo != null && round01BattleInfo.GroupState == Dravinix.Realtime.ChampionsLeague_GroupState.InBattle;
                        }
                        else if (i == 5)
                        {
                            Group82403Score = "";
                            Group82403InBattle = round01BattleInfo != null && round01BattleInfo.GroupState == Dravinix.Realtime.ChampionsLeague_GroupState.InBattle;
                        }
                        else if (i == 7)
                        {
                            Group82404Score = "";
                            Group82404InBattle = round01BattleInfo != null && round01BattleInfo.GroupState == Dravinix.Realtime.ChampionsLeague_GroupState.InBattle;
                        }
                    }
                }
                else
                {
                    string name = LanguageManager.GetValue("KnockOutEnteredPlayer", curGroup[i]);
                    UnityEngine.Debug.LogWarning("字典不存在玩家信息: " + name);
                }
            }

            // Same query with the 4-to-2 stage type, also sorted by BattleId. Which side of the
            // bracket a match goes to comes from its Stage tens digit, not its position in this
            // list.
            var group4Ranki = Dravinix.MonoSingleton<Dravinix.Realtime.CLGroupMgr>.Inst.GetGroupCompetitionRankIn8Players(
                Dravinix.Realtime.ChampionsLeague_StageType.GroupCompetition422, (Dravinix.Realtime.ChampionsLeague_GroupType)(GroupIndex - 1), 3);
            group4Ranki.Sort((a, b) => a.BattleId - b.BattleId);
            for (int i = 0; i < group4Ranki.Count; i++)
            {
                Dravinix.Realtime.CLGroup cur824 = group4Ranki[i];
                // A match whose first battle record is not yet available is skipped, matching the
                // null checks in the first-round loop.
                var round01Gid = cur824.GetGroupBattleRound01Gid();
                if (round01Gid == null)
                {
                    continue;
                }
                // Tens digit 1 fills slots 8, 9 and 12 and the first 4-to-2 score; tens digit 2
                // fills slots 10, 11 and 13 and the second. Any other digit is ignored.
                if (cur824.Stage % 100 / 10 == 1)
                {
                    // A seat is drawn once it has a player id or the match is no longer
                    // undetermined, so an undecided empty seat keeps its question mark. A decided
                    // seat with id 0 passes true for the Defender == 0 argument.
                    if (cur824.Defender > 0 || round01Gid.GroupState != Dravinix.Realtime.ChampionsLeague_GroupState.Indeterminacy)
                    {
                        ChampionsLeagueAvatarItem cur1 = ArrangeAvatars.GetItem(8);
                        cur1.SetModelInfo("", cur824.DefenderAvatar, cur824.IsDefenderRise(), cur824.IsDefenderBeLose(), cur824.Defender == 0,
                            cur824.IsDefenderGiveUpAllGroup());
                        cur1.PlayerId = cur824.Defender;
                    }
                    if (cur824.Attacker > 0 || round01Gid.GroupState != Dravinix.Realtime.ChampionsLeague_GroupState.Indeterminacy)
                    {
                        ChampionsLeagueAvatarItem cur1 = ArrangeAvatars.GetItem(9);
                        cur1.SetModelInfo("", cur824.AttackerAvatar, cur824.IsAttackerRise(), cur824.IsAttackerBeLose(), cur824.Attacker == 0,
                            cur824.IsAttackerGiveUpAllGroup());
                        cur1.PlayerId = cur824.Attacker;
                    }
                    // The group winner slot is reviewable as soon as the first battle finishes,
                    // even if the winner is not yet set.
                    if (round01Gid.IsBattleFinished)
                    {
                        ChampionsLeagueAvatarItem finalWinner = ArrangeAvatars.GetItem(12);
                        if (cur824.Winner > 0 || cur824.IsBattleFinished)
                        {
                            // The attacker's avatar is used only when Winner equals Attacker; in
                            // every other case, including Winner 0, the defender's avatar is used
                            // and the Winner == 0 flag is passed.
                            finalWinner.SetModelInfo("", (cur824.Winner == cur824.Attacker) ? cur824.AttackerAvatar : cur824.DefenderAvatar, false, false, cur824.Winner == 0, false);
                            finalWinner.GroupRank = groupRankEndStrList[GroupIndex - 1] + "1";
                            finalWinner.PlayerId = cur824.Winner;
                        }
                        finalWinner.CanReview = cur824.IsAnyGroupBattleJoined();
                        finalWinner.SetReviewBattleId(cur824);
                    }
                    if (round01Gid.IsBattleFinished)
                    {
                        cur824.GetDefenderScore2AttackerScoreIn3Group(out var defenderScore, out var attackerScore, out var inbattle);
                        // Same blank-on-0:0 rule as the first-round scores.
                        if (defenderScore != 0 || attackerScore != 0)
                        {
                            Group42201Score = defenderScore.ToString() + ":" + attackerScore.ToString();
                        }
                        else
                        {
                            Group42201Score = "";
                        }
                        Group42201InBattle = inbattle;
                    }
                    else
                    {
                        Group42201InBattle = round01Gid.GroupState == Dravinix.Realtime.ChampionsLeague_GroupState.InBattle;
                        Group42201Score = "";
                    }
                }
                else if (cur824.Stage % 100 / 10 == 2)
                {
                    if (cur824.Defender > 0 || round01Gid.GroupState != Dravinix.Realtime.ChampionsLeague_GroupState.Indeterminacy)
                    {
                        ChampionsLeagueAvatarItem cur1 = ArrangeAvatars.GetItem(10);
                        cur1.SetModelInfo("", cur824.DefenderAvatar, cur824.IsDefenderRise(), cur824.IsDefenderBeLose(), cur824.Defender == 0,
                            cur824.IsDefenderGiveUpAllGroup());
                        cur1.PlayerId = cur824.Defender;
                    }
                    if (cur824.Attacker > 0 || round01Gid.GroupState != Dravinix.Realtime.ChampionsLeague_GroupState.Indeterminacy)
                    {
                        ChampionsLeagueAvatarItem cur1 = ArrangeAvatars.GetItem(11);
                        cur1.SetModelInfo("", cur824.AttackerAvatar, cur824.IsAttackerRise(), cur824.IsAttackerBeLose(), cur824.Attacker == 0,
                            cur824.IsAttackerGiveUpAllGroup());
                        cur1.PlayerId = cur824.Attacker;
                    }
                    // Mirrors the tens-digit-1 branch for the second finisher slot and the "2"
                    // rank suffix.
                    if (round01Gid.IsBattleFinished)
                    {
                        ChampionsLeagueAvatarItem finalWinner = ArrangeAvatars.GetItem(13);
                        if (cur824.Winner > 0 || cur824.IsBattleFinished)
                        {
                            finalWinner.SetModelInfo("", (cur824.Winner == cur824.Attacker) ? cur824.AttackerAvatar : cur824.DefenderAvatar, false, false, cur824.Winner == 0, false);
                            finalWinner.GroupRank = groupRankEndStrList[GroupIndex - 1] + "2";
                            finalWinner.PlayerId = cur824.Winner;
                        }
                        finalWinner.CanReview = cur824.IsAnyGroupBattleJoined();
                        finalWinner.SetReviewBattleId(cur824);
                    }
                    if (round01Gid.IsBattleFinished)
                    {
                        cur824.GetDefenderScore2AttackerScoreIn3Group(out var defenderScore, out var attackerScore,out var inbattle);
                        if (defenderScore != 0 || attackerScore != 0)
                        {
                            Group42202Score = defenderScore.ToString() + ":" + attackerScore.ToString();
                        }
                        else
                        {
                            Group42202Score = "";
                        }
                        Group42202InBattle = inbattle;
                    }
                    else
                    {
                        Group42202Score = "";
                        Group42202InBattle = round01Gid.GroupState == Dravinix.Realtime.ChampionsLeague_GroupState.InBattle;
                    }
                }

            }
        }
        /// <summary>
        /// Handles taps on any bracket slot. The selection is cleared first, even for taps that are
        /// then ignored, and the record page opens only for slots marked reviewable that also hold
        /// a review group.
        /// </summary>
        public void OnTapReview(UIBinding.ItemContext item)
        {
            ArrangeAvatars.SelectedItem = null;
            var selectedItem = item as ChampionsLeagueAvatarItem;
            if(null == selectedItem || !selectedItem.CanReview)
            {
                return;
            }
            if (null == selectedItem.ReviewGroup)
            {
                return;
            }
            // Passes the slot's stored battle ids and review group to the record page, with the
            // slot's PlayerId under "winnerByAvatarModel".
            PageMgr.ShowPopPage("PopPage_ChampionsBattleRecord",
                PageParam.Hash("battleIds", selectedItem.ReviewBattleIds,
                "group", selectedItem.ReviewGroup, "winnerByAvatarModel", selectedItem.PlayerId));
        }
    }
    /// <summary>
    /// A list row for the history list at the given view path, with bindable season title, time and
    /// active flag.
    /// </summary>
    [ItemClassForList("Page_PopPage_ChampionsLeague/HistoryList/Viewport/Content:PopPage_ChampionsLeague/HistoryItem")]
    public class ChampionsHistoryItem : ItemContext
    {
        private readonly Property<string> _privateSeasonTitleProperty = new Property<string>();
        public string SeasonTitle { get => _privateSeasonTitleProperty.GetValue(); set => _privateSeasonTitleProperty.SetValue(value); }
        private readonly Property<string> _privateSeasonTimeProperty = new Property<string>();
        public string SeasonTime { get => _privateSeasonTimeProperty.GetValue(); set => _privateSeasonTimeProperty.SetValue(value); }
        private readonly Property<bool> _privateActiveProperty = new Property<bool>();
        public bool Active { get => _privateActiveProperty.GetValue(); set => _privateActiveProperty.SetValue(value); }
        /// <summary>
        /// Unlike the other members, this is a plain public field and is not wrapped in a Property.
        /// </summary>
        public Dictionary<string,object> SeasonInfos;
    }
}
