/*
 * Drives the champions-league finals bracket popup: fifteen avatar slots placed by AvatarBoxPos,
 * bound text and flag properties for dates, scores and countdowns, and entry points that join a
 * battle room or open a battle-record page. OnCreate builds the slots once. OnBringIn resolves
 * cfgItem, fills the date texts, subscribes Refresh to CLGroupMgr.OnGroupUpdateEvent and starts
 * RefershPerSecond on a one-second repeat; OnDismiss undoes both. Refresh redraws the whole
 * bracket from CLGroupMgr data after resetting every slot, while RefershPerSecond only updates the
 * season line and battle-room state. OnFinishBringIn may send the player into a battle room
 * through return2Room, and slot taps and the rank-one and rank-three handlers open the record
 * page.
 */
using DG.Tweening;
using Photon.Pun;
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using Dravinix.Realtime;

namespace VelviVo
{
    /// <summary>
    /// Reads two page parameters: "cfgItem" in OnBringIn and "championsLeagueBattleId" in
    /// return2Room. All other data comes from CfgDataCollection, ProfileMgr, TimeManager and
    /// CLGroupMgr.
    /// </summary>
    public class PopPage_ChampionsFinalsCompetition : AbstractPage
    {
        /// <summary>
        /// Season config for the page. OnBringIn sets it from the "cfgItem" parameter or the active
        /// season, and RefershPerSecond fetches it again when it is null. OnTapBattleRoom and the
        /// finals branch of Refresh read it with no null check, so they rely on OnBringIn having
        /// found a season.
        /// </summary>
        private ChampionsLeagueCfgItem cfgItem;

        /// <summary>
        /// Avatar key for every slot with no player yet. Refresh writes it back to all fifteen
        /// slots before it fills any of them.
        /// </summary>
        private const string ChampionsCup_QuestionMark = "ChampionsCup_QuestionMark";

        /// <summary>
        /// Backing list of the bracket slots, one per AvatarBoxPos entry, created in OnCreate. A
        /// slot's index in this list is the index that Refresh passes to GetItem.
        /// </summary>
        private readonly UIBinding.Collection<ChampionsLeagueAvatarItem> _privateArrangeAvatars = new UIBinding.Collection<ChampionsLeagueAvatarItem>();

        /// <summary>参战空投机列表</summary>
        public UIBinding.Collection<ChampionsLeagueAvatarItem> ArrangeAvatars
        {
            get
            {
                return _privateArrangeAvatars;
            }
        }

        /// <summary>
        /// Canvas positions of the fifteen slots. Entries 0-3 form the left column (x -684) and 4-7
        /// the right column (x 686); they hold the quarter-final players in pairs 0-1, 2-3, 4-5 and
        /// 6-7. Entries 8-11 sit between the members of each pair (y 116 lies between 198 and 35)
        /// and hold the semi-final players. Entries 12 and 13 are the two finalists and 14 is the
        /// third-place winner. Refresh addresses slots by index, so reordering entries moves
        /// players to other bracket positions.
        /// </summary>
        public List<Vector3> AvatarBoxPos = new List<Vector3>(){
            new Vector3(-684, 198),
            new Vector3(-684, 35),
            new Vector3(-684, -164),
            new Vector3(-684, -328),
            new Vector3(686, 198),
            new Vector3(686, 35),
            new Vector3(686, -164),
            new Vector3(686, -328),
            new Vector3(-446, 116),
            new Vector3(-446, -245),
            new Vector3(448, 116),
            new Vector3(448, -245),

            new Vector3(-210, -66),
            new Vector3(211, -66),
            new Vector3(0, -245),
        };

        /// <summary>
        /// Set only in OnBringIn, from the first finals battle time. BattleTime422 below is set the
        /// same way from the four-to-two battle time.
        /// </summary>
        private readonly UIBinding.Property<string> _privateBattleTime824Property = new UIBinding.Property<string>();

        /// <summary>8进4；4进2比武文字;暂时用这个字段保存文本结果
        public string BattleTime824
        {
            get
            {
                return _privateBattleTime824Property.GetValue();
            }
            set
            {
                _privateBattleTime824Property.SetValue(value);
            }
        }

        private readonly UIBinding.Property<string> _privateBattleTime422Property = new UIBinding.Property<string>();

        /// <summary>8进4；4进2比武文字;暂时用这个字段保存文本结果
        public string BattleTime422
        {
            get
            {
                return _privateBattleTime422Property.GetValue();
            }
            set
            {
                _privateBattleTime422Property.SetValue(value);
            }
        }

        /// <summary>
        /// RefershPerSecond sets this true only when it finds a current prepare group whose GroupId
        /// is above 3. Its before-finals, ended, no-prepare-group and low-GroupId branches set it
        /// false.
        /// </summary>
        private readonly UIBinding.Property<bool> _privateHavBattleRoomProperty = new UIBinding.Property<bool>();

        /// <summary>是否有战斗房间</summary>
        public bool HavBattleRoom
        {
            get
            {
                return _privateHavBattleRoomProperty.GetValue();
            }
            set
            {
                _privateHavBattleRoomProperty.SetValue(value);
            }
        }

        /// <summary>
        /// Set by RefershPerSecond: true once the current group's BattleTime is at most 600 seconds
        /// away. For example, 540 seconds left gives true and 700 seconds gives false.
        /// OnTapBattleRoom repeats the same check before it joins.
        /// </summary>
        private readonly UIBinding.Property<bool> _privateCanEnterBattleRoomProperty = new UIBinding.Property<bool>();

        /// <summary>是否可以进入战斗房间</summary>
        public bool CanEnterBattleRoom
        {
            get
            {
                return _privateCanEnterBattleRoomProperty.GetValue();
            }
            set
            {
                _privateCanEnterBattleRoomProperty.SetValue(value);
            }
        }

        private readonly UIBinding.Property<string> _privateSeasonTitleProperty = new UIBinding.Property<string>();

        /// <summary>赛季标题</summary>
        public string SeasonTitle
        {
            get
            {
                return _privateSeasonTitleProperty.GetValue();
            }
            set
            {
                _privateSeasonTitleProperty.SetValue(value);
            }
        }

        private readonly UIBinding.Property<string> _privateSeasonTimeProperty = new UIBinding.Property<string>();

        /// <summary>赛季时间</summary>
        public string SeasonTime
        {
            get
            {
                return _privateSeasonTimeProperty.GetValue();
            }
            set
            {
                _privateSeasonTimeProperty.SetValue(value);
            }
        }

        /// <summary>
        /// Built by RefershPerSecond from FinalMatchTip and the Stage digits. A second countdown
        /// line is added only when a prepare group with GroupId above 3 exists.
        /// </summary>
        private readonly UIBinding.Property<string> _privateBattleLeftTimeProperty = new UIBinding.Property<string>();

        /// <summary>战斗剩余时间</summary>
        public string BattleLeftTime
        {
            get
            {
                return _privateBattleLeftTimeProperty.GetValue();
            }
            set
            {
                _privateBattleLeftTimeProperty.SetValue(value);
            }
        }

        /// <summary>
        /// OnBringIn sets this to a label line plus a date. Refresh replaces it with the bare
        /// "MM/dd HH:mm" end battle time once the final has any joined battle.
        /// </summary>
        private readonly UIBinding.Property<string> _privateChampionshipsTimeProperty = new UIBinding.Property<string>();

        /// <summary>1/2冠军赛时间文字</summary>
        public string ChampionshipsTime
        {
            get
            {
                return _privateChampionshipsTimeProperty.GetValue();
            }
            set
            {
                _privateChampionshipsTimeProperty.SetValue(value);
            }
        }

        /// <summary>
        /// Follows the same rule as ChampionshipsTime, but uses the third-place group and the
        /// "3rdPlaceMatch" label.
        /// </summary>
        private readonly UIBinding.Property<string> _privateThirdWinnerChampionshipsTimeProperty = new UIBinding.Property<string>();

        /// <summary>3/4冠军赛时间文字</summary>
        public string ThirdWinnerChampionshipsTime
        {
            get
            {
                return _privateThirdWinnerChampionshipsTimeProperty.GetValue();
            }
            set
            {
                _privateThirdWinnerChampionshipsTimeProperty.SetValue(value);
            }
        }

        /// <summary>
        /// The four quarter-final scores, in "defender:attacker" form such as "2:1", for
        /// quarter-finals 0-3 in BattleId order. A score stays empty until that quarter-final's
        /// first-round group is finished, and also when both scores are 0.
        /// </summary>
        private readonly UIBinding.Property<string> _privateGroup82401ScoreProperty = new UIBinding.Property<string>();

        /// <summary>分组赛8进4分数</summary>
        public string Group82401Score
        {
            get
            {
                return _privateGroup82401ScoreProperty.GetValue();
            }
            set
            {
                _privateGroup82401ScoreProperty.SetValue(value);
            }
        }

        private readonly UIBinding.Property<string> _privateGroup82402ScoreProperty = new UIBinding.Property<string>();

        /// <summary>分组赛8进4分数</summary>
        public string Group82402Score
        {
            get
            {
                return _privateGroup82402ScoreProperty.GetValue();
            }
            set
            {
                _privateGroup82402ScoreProperty.SetValue(value);
            }
        }

        private readonly UIBinding.Property<string> _privateGroup82403ScoreProperty = new UIBinding.Property<string>();

        /// <summary>分组赛8进4分数</summary>
        public string Group82403Score
        {
            get
            {
                return _privateGroup82403ScoreProperty.GetValue();
            }
            set
            {
                _privateGroup82403ScoreProperty.SetValue(value);
            }
        }

        private readonly UIBinding.Property<string> _privateGroup82404ScoreProperty = new UIBinding.Property<string>();

        /// <summary>分组赛8进4分数</summary>
        public string Group82404Score
        {
            get
            {
                return _privateGroup82404ScoreProperty.GetValue();
            }
            set
            {
                _privateGroup82404ScoreProperty.SetValue(value);
            }
        }

        /// <summary>
        /// Semi-final scores. 42201 is filled from the semi-final whose Stage tens digit is 1, and
        /// 42202 from tens digit 2.
        /// </summary>
        private readonly UIBinding.Property<string> _privateGroup42201ScoreProperty = new UIBinding.Property<string>();

        /// <summary>分组赛4进2分数</summary>
        public string Group42201Score
        {
            get
            {
                return _privateGroup42201ScoreProperty.GetValue();
            }
            set
            {
                _privateGroup42201ScoreProperty.SetValue(value);
            }
        }

        private readonly UIBinding.Property<string> _privateGroup42202ScoreProperty = new UIBinding.Property<string>();

        /// <summary>分组赛4进2分数</summary>
        public string Group42202Score
        {
            get
            {
                return _privateGroup42202ScoreProperty.GetValue();
            }
            set
            {
                _privateGroup42202ScoreProperty.SetValue(value);
            }
        }

        /// <summary>
        /// Score of the first-place match. Group22102Score below holds the third-place match score.
        /// </summary>
        private readonly UIBinding.Property<string> _privateGroup22101ScoreProperty = new UIBinding.Property<string>();

        //分组赛冠军赛分数
        public string Group22101Score
        {
            get
            {
                return _privateGroup22101ScoreProperty.GetValue();
            }
            set
            {
                _privateGroup22101ScoreProperty.SetValue(value);
            }
        }

        private readonly UIBinding.Property<string> _privateGroup22102ScoreProperty = new UIBinding.Property<string>();

        //分组赛冠军赛分数
        public string Group22102Score
        {
            get
            {
                return _privateGroup22102ScoreProperty.GetValue();
            }
            set
            {
                _privateGroup22102ScoreProperty.SetValue(value);
            }
        }

        //第一名赛是否有赛事可以查看
        private readonly UIBinding.Property<bool> _privateCanReviewRankOneProperty = new UIBinding.Property<bool>();

        /// <summary>
        /// Refresh sets this from the final group's IsAnyGroupBattleJoined. It is false when no
        /// final group exists or when the bracket is drawn from group-stage qualifiers.
        /// </summary>
        public bool CanReviewRankOne
        {
            get
            {
                return _privateCanReviewRankOneProperty.GetValue();
            }
            set
            {
                _privateCanReviewRankOneProperty.SetValue(value);
            }
        }

        //第三名赛是否有赛事可以查看
        private readonly UIBinding.Property<bool> _privateCanReviewRankThirdProperty = new UIBinding.Property<bool>();

        /// <summary>
        /// Refresh sets this from the third-place group's IsAnyGroupBattleJoined. It is false when
        /// that group is missing or on the group-stage path.
        /// </summary>
        public bool CanReviewRankThird
        {
            get
            {
                return _privateCanReviewRankThirdProperty.GetValue();
            }
            set
            {
                _privateCanReviewRankThirdProperty.SetValue(value);
            }
        }


        /// <summary>
        /// RefershPerSecond sets this true once it is inside the finals window with time left. Only
        /// the no-config, before-finals and ended branches set it false. Inside the window nothing
        /// sets it back to false, even when the left time reaches 0.
        /// </summary>
        private readonly UIBinding.Property<bool> _privateInFinalsCompetitionProperty = new UIBinding.Property<bool>();

        //表示当前在总决赛比赛进行中
        public bool InFinalsCompetition
        {
            get
            {
                return _privateInFinalsCompetitionProperty.GetValue();
            }
            set
            {
                _privateInFinalsCompetitionProperty.SetValue(value);
            }
        }

        /// <summary>
        /// The eight InBattle flags pair with the score properties above. Until a round's first
        /// group is finished, a flag tells whether that group is InBattle. After that, it takes the
        /// battleModeTag returned by GetDefenderScore2AttackerScoreIn3Group.
        /// </summary>
        private readonly UIBinding.Property<bool> _privateGroup82401InBattleProperty = new UIBinding.Property<bool>();

        /// <summary>是否是进行中</summary>
        public bool Group82401InBattle
        {
            get
            {
                return _privateGroup82401InBattleProperty.GetValue();
            }
            set
            {
                _privateGroup82401InBattleProperty.SetValue(value);
            }
        }

        private readonly UIBinding.Property<bool> _privateGroup82402InBattleProperty = new UIBinding.Property<bool>();

        /// <summary>是否是进行中</summary>
        public bool Group82402InBattle
        {
            get
            {
                return _privateGroup82402InBattleProperty.GetValue();
            }
            set
            {
                _privateGroup82402InBattleProperty.SetValue(value);
            }
        }

        private readonly UIBinding.Property<bool> _privateGroup82403InBattleProperty = new UIBinding.Property<bool>();

        /// <summary>是否是进行中</summary>
        public bool Group82403InBattle
        {
            get
            {
                return _privateGroup82403InBattleProperty.GetValue();
            }
            set
            {
                _privateGroup82403InBattleProperty.SetValue(value);
            }
        }

        private readonly UIBinding.Property<bool> _privateGroup82404InBattleProperty = new UIBinding.Property<bool>();

        public bool Group82404InBattle
        {
            get
            {
                return _privateGroup82404InBattleProperty.GetValue();
            }
            set
            {
                _privateGroup82404InBattleProperty.SetValue(value);
            }
        }

        private readonly UIBinding.Property<bool> _privateGroup42201InBattleProperty = new UIBinding.Property<bool>();

        /// <summary>是否是进行中</summary>
        public bool Group42201InBattle
        {
            get
            {
                return _privateGroup42201InBattleProperty.GetValue();
            }
            set
            {
                _privateGroup42201InBattleProperty.SetValue(value);
            }
        }

        private readonly UIBinding.Property<bool> _privateGroup42202InBattleProperty = new UIBinding.Property<bool>();

        /// <summary>是否是进行中</summary>
        public bool Group42202InBattle
        {
            get
            {
                return _privateGroup42202InBattleProperty.GetValue();
            }
            set
            {
                _privateGroup42202InBattleProperty.SetValue(value);
            }
        }

        private readonly UIBinding.Property<bool> _privateGroup22101InBattleProperty = new UIBinding.Property<bool>();

        //分组赛冠军赛是否是进行中
        public bool Group22101InBattle
        {
            get
            {
                return _privateGroup22101InBattleProperty.GetValue();
            }
            set
            {
                _privateGroup22101InBattleProperty.SetValue(value);
            }
        }

        private readonly UIBinding.Property<bool> _privateGroup22102InBattleProperty = new UIBinding.Property<bool>();

        //分组赛冠军赛是否是进行中
        public bool Group22102InBattle
        {
            get
            {
                return _privateGroup22102InBattleProperty.GetValue();
            }
            set
            {
                _privateGroup22102InBattleProperty.SetValue(value);
            }
        }

        /// <summary>
        /// Placeholder labels for slots 0-7, in slot order. OnCreate and Refresh show them until a
        /// player fills the slot, and slots 8-14 get an empty name instead. In battle_arrange
        /// below, row r fills slots r*2 and r*2+1 from the two finalsRankGroups indices it lists.
        /// </summary>
        List<string> rankNameInfos = new List<string>()
        {
            "A1",
            "B2",
            "B1",
            "A2",
            "C1",
            "D2",
            "D1",
            "C2"
        };

        //八进四对战
        List<List<int>> battle_arrange = new List<List<int>>()
        {
            new List<int>(){0,4 },
            new List<int>(){1,5 },
            new List<int>(){2,6 },
            new List<int>(){3,7 }

        };

        /// <summary>
        /// Runs once before the page is shown. It hooks OnTapReview to slot selection and creates
        /// one item per AvatarBoxPos entry, so Refresh can address slots 0-14. OnDestroy removes
        /// the handler.
        /// </summary>
        public override void OnCreate()
        {
            ArrangeAvatars.OnItemSelect += OnTapReview;

            for (int i = 0; i < AvatarBoxPos.Count; i++)
            {
                var pos = AvatarBoxPos[i];
                // GetItem with index i and the collection gives the slot at index i. LineIndex
                // stores that same index on the item.
                ChampionsLeagueAvatarItem item = UIBinding.UIBindingHelper.GetItem<ChampionsLeagueAvatarItem>(i, ArrangeAvatars);
                item.Position = pos;
                item.Avatar = ChampionsCup_QuestionMark;
                if (i < rankNameInfos.Count)
                {
                    item.Name = rankNameInfos[i];
                }
                else
                {
                    item.Name = "";
                }

                // Clears every per-player flag, so each slot starts as a question mark with at
                // most a placeholder label.
                item.RankAvatar = "";
                item.LineIndex = i;
                item.Empty = false;
                item.GroupRank = "";
                item.GiveUp = false;
                item.IsMine = false;
                item.IsWinner = false;
                item.Losed = false;

                // Cases 0, 2, 4 and 6 are the upper slot of each left or right pair (y 198 or
                // -164). Only these slots get Name2Top.
                switch (i)
                {
                    case 0:
                    case 2:
                    case 4:
                    case 6:
                        item.Name2Top = true;
                        break;
                    default:
                        item.Name2Top = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Fallback value for the "championsLeagueBattleId" parameter in return2Room. OnBringIn
        /// resets it to 0, so without that parameter return2Room stops at once.
        /// </summary>
        public int ChampionsLeagueBattleId = 0;

        public override void OnDestroy()
        {
            base.OnDestroy();
            ArrangeAvatars.OnItemSelect -= OnTapReview;
        }

        /// <summary>
        /// Resolves the season, fills the four date texts and starts both refresh paths. If no
        /// season is found, it returns before subscribing or starting the timer, and the slots keep
        /// whatever OnCreate or the last Refresh left in them.
        /// </summary>
        public override void OnBringIn()
        {
            ChampionsLeagueBattleId = 0;

            cfgItem = Param.Get<ChampionsLeagueCfgItem>("cfgItem", null);
            if (cfgItem == null)
            {
                // Used when the caller passed no config: the season that CheckActiveSeason
                // returns.
                cfgItem = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
            }

            if (cfgItem == null)
            {
                return;
            }
            // Subscribed only after a season exists. OnDismiss removes it, and in C# removing a
            // handler that was never added has no effect.
            CLGroupMgr.OnGroupUpdateEvent += Refresh;

            // 赛季标题
            SeasonTitle = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("ChampionsCupFinalMatch", cfgItem.SeasonId));

            // 时间信息格式化
            SeasonTime = "";
            // Each date below is the config time turned into a Unix timestamp, reduced by this
            // offset, converted to local time and then formatted.
            float offset_seconds = TimeManager.ServerTimezoneOffsetSeconds;

            // The profile's ChampionsBattleTimeIndex goes into every cfgItem battle-time getter
            // below, and into the two end-time reads in Refresh.
            int totalBattleTimeOffset = ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex;
            // China builds, and any time outside the finalization phase, show date and time
            // ("MM/dd HH:mm"). On other builds during finalization, only "MM/dd" is shown. The 1-2
            // and third-place texts both use the same end battle time, each under its own label
            // line.
            if (GameConfigExtensions.IsChinaVersion() || !cfgItem.IsInFinalization())
            {
                BattleTime824 = TimeUtil.TimestampToLocalTime(TimeUtil.GetUnixTimeStamp(cfgItem.GetFinalsCompetitionFirstBattleTime(totalBattleTimeOffset)) - offset_seconds).ToString("MM/dd HH:mm");
                BattleTime422 = TimeUtil.TimestampToLocalTime(TimeUtil.GetUnixTimeStamp(cfgItem.GetFinalsCompetitionFour2TwoBattleTime(totalBattleTimeOffset)) - offset_seconds).ToString("MM/dd HH:mm");
                ChampionshipsTime = LanguageManager.GetValue("1To2PlaceMatch") + "\n" + TimeUtil.TimestampToLocalTime(TimeUtil.GetUnixTimeStamp(cfgItem.GetFinalsCompetitionEndBattleTime(totalBattleTimeOffset)) - offset_seconds).ToString("MM/dd HH:mm");
                ThirdWinnerChampionshipsTime = LanguageManager.GetValue("3rdPlaceMatch") + "\n" + TimeUtil.TimestampToLocalTime(TimeUtil.GetUnixTimeStamp(cfgItem.GetFinalsCompetitionEndBattleTime(totalBattleTimeOffset)) - offset_seconds).ToString("MM/dd HH:mm");
            }
            else
            {
                BattleTime824 = TimeUtil.TimestampToLocalTime(TimeUtil.GetUnixTimeStamp(cfgItem.GetFinalsCompetitionFirstBattleTime(totalBattleTimeOffset)) - offset_seconds).ToString("MM/dd");
                BattleTime422 = TimeUtil.TimestampToLocalTime(TimeUtil.GetUnixTimeStamp(cfgItem.GetFinalsCompetitionFour2TwoBattleTime(totalBattleTimeOffset)) - offset_seconds).ToString("MM/dd");
                ChampionshipsTime = LanguageManager.GetValue("1To2PlaceMatch") + "\n" + TimeUtil.TimestampToLocalTime(TimeUtil.GetUnixTimeStamp(cfgItem.GetFinalsCompetitionEndBattleTime(totalBattleTimeOffset)) - offset_seconds).ToString("MM/dd");
                ThirdWinnerChampionshipsTime = LanguageManager.GetValue("3rdPlaceMatch") + "\n" + TimeUtil.TimestampToLocalTime(TimeUtil.GetUnixTimeStamp(cfgItem.GetFinalsCompetitionEndBattleTime(totalBattleTimeOffset)) - offset_seconds).ToString("MM/dd");
            }

            // Runs RefershPerSecond now and then once every second, looked up by method name. The
            // string must match the method name exactly, and OnDismiss cancels it by the same
            // string.
            InvokeRepeating("RefershPerSecond", 0, 1);
            // Draws the bracket once right away. Later redraws come from OnGroupUpdateEvent.
            Refresh();
        }

        public override void OnFinishBringIn()
        {
            // Runs before base.OnFinishBringIn, so an automatic entry into the battle room starts
            // as the page finishes opening.
            return2Room();
            base.OnFinishBringIn();
        }

        /// <summary>
        /// 敌人对抗过来 如果在改界面时 自动返回到预备房间
        /// </summary>
        public void return2Room()
        {
            // Takes the battle id from the page parameter, with ChampionsLeagueBattleId as the
            // default; that field is 0 after OnBringIn. An id of 0 means there is nothing to do.
            int battleId = Param.TryPopGet("championsLeagueBattleId", ChampionsLeagueBattleId);
            if (battleId == 0)
            {
                return;
            }

            CLGroup group = CLGroupMgr.Inst.GetCLGroupByBattleId(battleId);
            // The last Stage digit picks the path. A digit of 3 returns here, 1 checks the
            // round-two group and then the round-three group, 2 checks only round three, and any
            // other digit does nothing. For example, Stage 10201 ends in 1.
            if (group == null || group.Stage % 10 == 3)
            {
                return;
            }
            if (group.Stage % 10 == 1)//四分之一决赛
            {
                CLGroup battle_round_2_group = group.GetGroupBattleRound02Gid();
                if (battle_round_2_group == null)
                {
                    return;
                }
                // Any InBattle round group sends the player into the current prepare group through
                // OnTapBattleRoom. That method runs its own checks and does not use battleId.
                if (battle_round_2_group.GroupState == ChampionsLeague_GroupState.InBattle)//四分之一决赛房间一进行中，进入四分之一决赛房间二
                {
                    OnTapBattleRoom();
                    return;
                }
                // Round three is checked only when round two exists and is not InBattle. A missing
                // round-three group ends the method.
                CLGroup battle_round_3_group = group.GetGroupBattleRound03Gid();
                if (battle_round_3_group == null)
                {
                    return;
                }
                if (battle_round_3_group.GroupState == ChampionsLeague_GroupState.InBattle)//四分之一决赛房间二进行中，进入四分之一决赛房间三
                {
                    OnTapBattleRoom();
                    return;
                }
            }
            else if (group.Stage % 10 == 2)//半场决赛
            {
                CLGroup battle_round_3_group = group.GetGroupBattleRound03Gid();
                if (battle_round_3_group == null)
                {
                    return;
                }
                if (battle_round_3_group.GroupState == ChampionsLeague_GroupState.InBattle)//四分之一决赛房间二进行中，进入四分之一决赛房间三
                {
                    OnTapBattleRoom();
                    return;
                }
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            // Undoes what OnBringIn started, so neither the timer nor the group event keeps
            // updating a dismissed page.
            CLGroupMgr.OnGroupUpdateEvent -= Refresh;
            CancelInvoke("RefershPerSecond");
            base.OnDismiss(destroyed);
        }

        /// <summary>
        /// 进入战斗房间
        /// </summary>
        public void OnTapBattleRoom()
        {
            // Joins the current prepare group's battle, but only during the finals window. Each
            // failed check shows a tip and stops, except a missing group or a GroupId of 3 or
            // less, which return without a tip.
            if (cfgItem.IsInFinalsCompetition())
            {
                CLGroup currentGroup = CLGroupMgr.Inst.GetCurrentPrepareGroup();
                if (currentGroup != null)
                {
                    if ((int)currentGroup.GroupId <= 3)
                    {
                        return;
                    }
                    // Joining opens 600 seconds before BattleTime. With BattleTime 900 seconds
                    // away, 900 > 600 is true, so a tip names BattleTime minus 600, which is five
                    // minutes from now.
                    if (currentGroup.BattleTime - TimeManager.Inst.ServerTimestamp > 10 * 60)
                    {
                        TipsMgr.Inst.Create(LanguageManager.GetValue("PrepareRoomOpensIn", TimeUtil.TimestampToLocalTime(currentGroup.BattleTime - 10 * 60).ToString("MM-dd HH:mm")));
                        return;
                    }
                    // A group in the Indeterminacy state cannot be joined yet, so the player is
                    // asked to wait for the other matches.
                    if (currentGroup.GroupState == ChampionsLeague_GroupState.Indeterminacy)
                    {
                        TipsMgr.Inst.Create(LanguageManager.GetValue("WaitOtherPlayersCompleteMatchTip"));
                        return;
                    }
                    PlaneEtcInfoCfgData cfgDataById = CfgDataCollection.GetPlaneEtcInfoCfgData();
                    // Categories are compared as integers. A plane whose category number is above
                    // MaxUsePlaneCategory is refused; an equal or lower number passes.
                    int currPlaneCategory = (int)cfgDataById.GetPlaneCategory(ProfileMgr.PlaneProfile.CurrentPlane);
                    if (currPlaneCategory > (int)cfgItem.MaxUsePlaneCategory)
                    {
                        TipsMgr.Inst.Create(LanguageManager.GetValue("PlaneClassNotCorrect", cfgItem.MaxUsePlaneCategory));
                        return;
                    }
                    // Only reached after all checks pass. It joins using the group's Id and
                    // GameMode.
                    CLGroupMgr.JoinChampionsLeagueBattleGroup(currentGroup.Id, currentGroup.GameMode);
                }
            }
        }

        /// <summary>
        /// Updates the season line, the battle-room flags and BattleLeftTime once per second; it
        /// never touches the slots, which only Refresh draws. The phases are checked in order: no
        /// config, before finals, after finals, then inside the finals window.
        /// </summary>
        private void RefershPerSecond()
        {
            //有时点开界面就关闭 这个变量就丢了 保险起见 重新获取一次
            if (cfgItem == null)
            {
                cfgItem = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
            }

            if (cfgItem == null)
            {
                SeasonTitle = "";
                SeasonTime = "";
                InFinalsCompetition = false;
                BattleLeftTime = "";
                return;
            }

            if (cfgItem.IsInFinalization() || cfgItem.IsInGroupCompetition())
            {
                // Before the finals, the countdown runs to FinalsCompetition.StartTime;
                // TotalSeconds turns the difference into seconds for FormatTime.
                double leftseconds = (cfgItem.FinalsCompetition.StartTime - cfgItem.NowTime).TotalSeconds;
                SeasonTime = LanguageManager.GetValue("FinalMatchStartsIn", TimeFormatter.FormatTime(leftseconds, TimeFormatter.TimeUnitType.DayToMinute));
                HavBattleRoom = false;
                InFinalsCompetition = false;
                BattleLeftTime = "";
                return;
            }
            else if (!cfgItem.IsInFinalsCompetition())
            {
                // Any time that is neither before nor inside the finals window is shown as ended.
                SeasonTime = LanguageManager.GetValue("FinalMatchEnded");
                HavBattleRoom = false;
                InFinalsCompetition = false;
                BattleLeftTime = "";
                return;
            }
            // Seconds left in the finals window, shown in SeasonTime by days to minutes.
            int left_seconds = cfgItem.GetFinalsCompetitionLeftTime();
            SeasonTime = LanguageManager.GetValue("FinalMatchEndsIn", TimeFormatter.FormatTime(left_seconds, TimeFormatter.TimeUnitType.DayToMinute));
            if (!InFinalsCompetition && left_seconds > 0)
            {
                InFinalsCompetition = true;
            }

            // The group the player can prepare for now. When it is null, the branch below falls
            // back to the nearest past group.
            CLGroup currentGroup = CLGroupMgr.Inst.GetCurrentPrepareGroup();

            if (currentGroup == null)
            {
                HavBattleRoom = false;

                // The fallback group supplies only the stage text, with no countdown and no battle
                // room. A missing group, or a GroupId of 3 or less, shows nothing.
                currentGroup = CLGroupMgr.Inst.GetLastGroupNearNow();
                if (currentGroup == null)
                {
                    BattleLeftTime = "";
                    return;
                }

                //预备房间
                if ((int)currentGroup.GroupId <= 3)
                {
                    BattleLeftTime = "";
                    return;
                }

                //决赛
                if (currentGroup.Stage % 10 == 3 && TimeManager.Inst.ServerTimestamp - currentGroup.BattleTime > 210)
                {
                    // For a group whose last Stage digit is 3, the stage text stays for up to 210
                    // seconds after BattleTime and is cleared from 211 seconds on. Other stages
                    // keep the text.
                    BattleLeftTime = "";
                    return;
                }

                // FinalMatchTip gets three Stage digits. For Stage 10213 they are 10213/10000 = 1,
                // 10213/100%10 = 2 and 10213%10 = 3.
                BattleLeftTime = LanguageManager.GetValue("FinalMatchTip", currentGroup.Stage / 10000, currentGroup.Stage / 100 % 10, (currentGroup.Stage % 10));
            }
            else
            {
                //预备房间
                if ((int)currentGroup.GroupId <= 3)
                {
                    HavBattleRoom = false;
                    BattleLeftTime = "";
                    return;
                }

                // Same 600-second rule as in OnTapBattleRoom. The room is shown as soon as a
                // prepare group exists, but entry is enabled only inside the rule.
                if (currentGroup.BattleTime - TimeManager.Inst.ServerTimestamp > 10 * 60)
                {
                    CanEnterBattleRoom = false;
                }
                else
                {
                    CanEnterBattleRoom = true;
                }
                HavBattleRoom = true;
                // Seconds until BattleTime, passed without change to FormatTimeByColor with colour
                // #EFE7A1 for the second line.
                double left_time = currentGroup.BattleTime - TimeManager.Inst.ServerTimestamp;
                BattleLeftTime = LanguageManager.GetValue("FinalMatchTip", currentGroup.Stage / 10000, currentGroup.Stage / 100 % 10, (currentGroup.Stage % 10))
                    + "\n" + LanguageManager.GetValue("MatchStartsIn", TimeFormatter.FormatTimeByColor(left_time, TimeFormatter.TimeUnitType.DayToMinute, "#EFE7A1"));
            }
        }

        /// <summary>
        /// Redraws the whole bracket from CLGroupMgr. It first resets all slots and the score and
        /// InBattle properties, then takes one of two paths. If finals quarter-final groups exist,
        /// it draws players, scores, winners and ranks from them; otherwise it seeds slots 0-7 from
        /// eight group-stage qualifier groups. It runs on page entry and on every
        /// OnGroupUpdateEvent, so it must work when called repeatedly.
        /// </summary>
        public void Refresh()
        {
            //1.更新8个固定背景框对应的ChampionsLeagueAvatarItem
            //UI设计上是AvatarBoxPos 更新顺序 先按位置按行来更新 依次是A1组的D C4,A2组的D C,B1组的D,C,B2组的D C4,C1和D1组的两个
            for (int i = 0; i < ArrangeAvatars.Count; i++)
            {
                // Clears each slot's player, review and result fields. A slot filled by an earlier
                // call that has no data now goes back to a question mark.
                var arrange_avatar = ArrangeAvatars.GetItem(i);
                arrange_avatar.CanReview = false;
                arrange_avatar.Avatar = ChampionsCup_QuestionMark;

                if (i < rankNameInfos.Count)
                {
                    arrange_avatar.Name = rankNameInfos[i];
                    arrange_avatar.EmptyText = LanguageManager.GetValue("NoPlayerShowUp");
                }
                else
                {
                    arrange_avatar.Name = "";
                    arrange_avatar.EmptyText = LanguageManager.GetValue("NoPlayerShowUp");
                }
                arrange_avatar.GroupRank = "";
                arrange_avatar.RankAvatar = "";
                arrange_avatar.IsWinner = false;
                arrange_avatar.Empty = false;
                arrange_avatar.ReviewGroup = null;
                arrange_avatar.PlayerId = 0;
                arrange_avatar.GiveUp = false;
                arrange_avatar.Losed = false;
            }


            // All score texts start empty and all InBattle flags false. Each branch below sets
            // only the ones it has data for.
            Group82401Score = "";
            Group82402Score = "";
            Group82403Score = "";
            Group82404Score = "";
            Group42201Score = "";
            Group42202Score = "";
            Group22101Score = "";
            Group22102Score = "";
            Group82401InBattle = false;
            Group82402InBattle = false;
            Group82403InBattle = false;
            Group82404InBattle = false;
            Group42201InBattle = false;
            Group42202InBattle = false;
            Group22101InBattle = false;
            Group22102InBattle = false;

            //2.更新对应ChampionsLeagueAvatarItem基本玩家信息
            var finalsRankIn8Groups = CLGroupMgr.Inst.GetFinalsRankIn8Groups();
            // Count > 0 selects the finals path. GetRankIn8Groups is used only when there are no
            // finals groups.
            if (finalsRankIn8Groups.Count > 0)
            {
                // After sorting by ascending BattleId, quarter-final i fills slot i*2 with its
                // defender and slot i*2+1 with its attacker; quarter-final 2, for example, fills
                // slots 4 and 5.
                finalsRankIn8Groups.Sort((CLGroup a, CLGroup b) =>
                {
                    return a.BattleId - b.BattleId;
                });
                for (int i = 0; i < finalsRankIn8Groups.Count; i++)
                {
                    var finalsRankIn8 = finalsRankIn8Groups[i];
                    ChampionsLeagueAvatarItem defenderAvatarAttach = ArrangeAvatars.GetItem(i * 2);
                    // SetModelInfo receives the name, the avatar, the rise and loss flags, an
                    // empty flag that is true for player id 0, and the give-up-all flag.
                    defenderAvatarAttach.SetModelInfo(finalsRankIn8.DefenderName, finalsRankIn8.DefenderAvatar, finalsRankIn8.IsDefenderRise(), finalsRankIn8.IsDefenderBeLose(), finalsRankIn8.Defender == 0, finalsRankIn8.IsDefenderGiveUpAllGroup());
                    defenderAvatarAttach.PlayerId = finalsRankIn8.Defender;

                    ChampionsLeagueAvatarItem attackerAvatarAttach = ArrangeAvatars.GetItem(i * 2 + 1);
                    attackerAvatarAttach.SetModelInfo(finalsRankIn8.AttackerName, finalsRankIn8.AttackerAvatar, finalsRankIn8.IsAttackerRise(), finalsRankIn8.IsAttackerBeLose(), finalsRankIn8.Attacker == 0, finalsRankIn8.IsAttackerGiveUpAllGroup());
                    attackerAvatarAttach.PlayerId = finalsRankIn8.Attacker;

                    //找[D,C]的回看按钮
                    int arrangeAvatarIndex = i + 8;
                    // Slot i + 8, the inner slot beside quarter-final i's pair, carries that
                    // match's review; quarter-final 1 uses slot 9. The semi-final code below may
                    // draw a player into the same slot.
                    CLGroup roundGroup = finalsRankIn8.GetGroupBattleRound01Gid();
                    // The review button is set only when the first-round group exists and is
                    // finished.
                    if (roundGroup != null && roundGroup.IsBattleFinished)
                    {
                        ChampionsLeagueAvatarItem arrange_avatar = ArrangeAvatars.GetItem(arrangeAvatarIndex);
                        arrange_avatar.CanReview = finalsRankIn8.IsAnyGroupBattleJoined();
                        arrange_avatar.SetReviewBattleId(finalsRankIn8);
                    }

                    if (roundGroup != null && roundGroup.IsBattleFinished)
                    {
                        // Scores appear as "defender:attacker", so 3 and 1 give "3:1". A 0 and 0
                        // result gives an empty string, and battleModeTag becomes the InBattle
                        // flag.
                        finalsRankIn8.GetDefenderScore2AttackerScoreIn3Group(out int defenderScore, out int attackerScore, out bool battleModeTag);
                        string defenderAndAttakerScoreInfo = "";
                        if (defenderScore != 0 || attackerScore != 0)
                        {
                            defenderAndAttakerScoreInfo = defenderScore.ToString() + ":" + attackerScore.ToString();
                        }
                        // i selects which of the four quarter-final properties receives this
                        // result.
                        if (i == 0)
                        {
                            Group82401Score = defenderAndAttakerScoreInfo;
                            Group82401InBattle = battleModeTag;
                        }
                        else if (i == 1)
                        {
                            Group82402Score = defenderAndAttakerScoreInfo;
                            Group82402InBattle = battleModeTag;
                        }
                        else if (i == 2)
                        {
                            Group82403Score = defenderAndAttakerScoreInfo;
                            Group82403InBattle = battleModeTag;
                        }
                        else if (i == 3)
                        {
                            Group82404Score = defenderAndAttakerScoreInfo;
                            Group82404InBattle = battleModeTag;
                        }
                    }
                    else
                    {
                        // Not finished yet: no score is shown, and InBattle mirrors whether the
                        // first-round group is InBattle, or false when that group is missing.
                        if (i == 0)
                        {
                            Group82401Score = "";
                            Group82401InBattle = roundGroup == null ? false : roundGroup.GroupState == ChampionsLeague_GroupState.InBattle;
                        }
                        else if (i == 1)
                        {
                            Group82402Score = "";
                            Group82402InBattle = roundGroup == null ? false : roundGroup.GroupState == ChampionsLeague_GroupState.InBattle;
                        }
                        else if (i == 2)
                        {
                            Group82403Score = "";
                            Group82403InBattle = roundGroup == null ? false : roundGroup.GroupState == ChampionsLeague_GroupState.InBattle;
                        }
                        else if (i == 3)
                        {
                            Group82404Score = "";
                            Group82404InBattle = roundGroup == null ? false : roundGroup.GroupState == ChampionsLeague_GroupState.InBattle;
                        }
                    }
                }

                //更新四进二胜者
                List<CLGroup> finalsRankIn4Groups = CLGroupMgr.Inst.GetFinalsRankIn4Groups();
                // Semi-finals are sorted by BattleId but placed by their Stage tens digit, (Stage
                // % 100) / 10. Digit 1 fills slots 8 and 9, winner slot 12 and Group42201; digit 2
                // fills slots 10 and 11, winner slot 13 and Group42202. For Stage 10213, 13 / 10 =
                // 1. Any other digit is skipped.
                finalsRankIn4Groups.Sort((CLGroup a, CLGroup b) =>
                {
                    return a.BattleId - b.BattleId;
                });
                // The final is fetched once here, so each semi-final winner can get a rank icon
                // when the final is finished.
                CLGroup finalsRankIn2Group = CLGroupMgr.Inst.GetChampionshipsGroup();
                for (int i = 0; i < finalsRankIn4Groups.Count; i++)
                {
                    var finalsRankIn4 = finalsRankIn4Groups[i];
                    var finalsRankIn4Battle_round_1 = finalsRankIn4.GetGroupBattleRound01Gid();
                    // A semi-final whose first-round group is not yet present is skipped.
                    if (finalsRankIn4Battle_round_1 == null)
                    {
                        continue;
                    }
                    // 不是有效的冠军赛群组则跳过
                    if ((finalsRankIn4.Stage % 100) / 10 == 1)
                    {
                        // A side is drawn when its player id is above 0 or once the first round
                        // has left Indeterminacy. In the second case, an id of 0 sets the empty
                        // flag in SetModelInfo.
                        if (finalsRankIn4.Defender > 0 || finalsRankIn4Battle_round_1.GroupState != ChampionsLeague_GroupState.Indeterminacy)
                        {
                            ChampionsLeagueAvatarItem defenderAvatarAttach = ArrangeAvatars.GetItem(8);
                            // Inner slots get no name, only the avatar and flags.
                            defenderAvatarAttach.SetModelInfo("", finalsRankIn4.DefenderAvatar, finalsRankIn4.IsDefenderRise(), finalsRankIn4.IsDefenderBeLose(), finalsRankIn4.Defender == 0, finalsRankIn4.IsDefenderGiveUpAllGroup());
                            defenderAvatarAttach.PlayerId = finalsRankIn4.Defender;
                        }
                        if (finalsRankIn4.Attacker > 0 || finalsRankIn4Battle_round_1.GroupState != ChampionsLeague_GroupState.Indeterminacy)
                        {
                            ChampionsLeagueAvatarItem attackerAvatarAttach = ArrangeAvatars.GetItem(9);
                            attackerAvatarAttach.SetModelInfo("", finalsRankIn4.AttackerAvatar, finalsRankIn4.IsAttackerRise(), finalsRankIn4.IsAttackerBeLose(), finalsRankIn4.Attacker == 0, finalsRankIn4.IsAttackerGiveUpAllGroup());
                            attackerAvatarAttach.PlayerId = finalsRankIn4.Attacker;
                        }

                        if (finalsRankIn4Battle_round_1.IsBattleFinished)
                        {
                            ChampionsLeagueAvatarItem winnerAvatarAttach = ArrangeAvatars.GetItem(12);
                            // The winner slot needs a Winner id above 0 or a finished semi-final.
                            // The avatar is the attacker's when Winner equals Attacker and the
                            // defender's otherwise, and PlayerId takes Riser rather than Winner.
                            if (finalsRankIn4.Winner > 0 || finalsRankIn4.IsBattleFinished)
                            {
                                var winner_is_ganger = finalsRankIn4.Winner == finalsRankIn4.Attacker;
                                winnerAvatarAttach.SetModelInfo("", winner_is_ganger ? finalsRankIn4.AttackerAvatar : finalsRankIn4.DefenderAvatar, false, false, finalsRankIn4.Winner == 0, false);
                                winnerAvatarAttach.PlayerId = finalsRankIn4.Riser;
                                if (finalsRankIn2Group != null && finalsRankIn2Group.IsBattleFinished)
                                {
                                    // Rank is 1 when the final's Riser equals this semi-final's
                                    // Winner and 2 otherwise; for example, Riser 501 and Winner
                                    // 501 give rank 1.
                                    var rank = finalsRankIn2Group.Riser == finalsRankIn4.Winner ? 1 : 2;
                                    winnerAvatarAttach.RankAvatar = UIDataUtils.GetRankIcon(rank);

                                    // GiveUp comes from the side of the final this winner played
                                    // on: the attacker's flag when Winner equals the final's
                                    // Attacker, and the defender's flag otherwise.
                                    if (finalsRankIn4.Winner == finalsRankIn2Group.Attacker)
                                    {
                                        winnerAvatarAttach.GiveUp = finalsRankIn2Group.IsAttackerGiveUpAllGroup();
                                    }
                                    else
                                    {
                                        winnerAvatarAttach.GiveUp = finalsRankIn2Group.IsDefenderGiveUpAllGroup();
                                    }
                                }
                            }

                            // Review is attached whenever the first round is finished, even when
                            // no winner was drawn above.
                            winnerAvatarAttach.CanReview = finalsRankIn4.IsAnyGroupBattleJoined();
                            winnerAvatarAttach.SetReviewBattleId(finalsRankIn4);
                        }


                        if (finalsRankIn4Battle_round_1.IsBattleFinished)
                        {
                            finalsRankIn4.GetDefenderScore2AttackerScoreIn3Group(out int defenderScore, out int attackerScore, out bool battleModeTag);
                            if (defenderScore != 0 || attackerScore != 0)
                            {
                                Group42201Score = defenderScore.ToString() + ":" + attackerScore.ToString();
                            }
                            else
                            {
                                Group42201Score = "";
                            }
                            Group42201InBattle = battleModeTag;
                        }
                        else
                        {
                            Group42201InBattle = finalsRankIn4Battle_round_1.GroupState == ChampionsLeague_GroupState.InBattle;
                            Group42201Score = "";
                        }
                    }
                    else if ((finalsRankIn4.Stage % 100) / 10 == 2)
                    {
                        // Same steps as the tens-digit-1 block, but with slots 10, 11 and 13 and
                        // the Group42202 properties.
                        if (finalsRankIn4.Defender > 0 || finalsRankIn4Battle_round_1.GroupState != ChampionsLeague_GroupState.Indeterminacy)
                        {
                            ChampionsLeagueAvatarItem defenderAvatarAttach = ArrangeAvatars.GetItem(10);
                            defenderAvatarAttach.SetModelInfo("", finalsRankIn4.DefenderAvatar, finalsRankIn4.IsDefenderRise(), finalsRankIn4.IsDefenderBeLose(), finalsRankIn4.Defender == 0, finalsRankIn4.IsDefenderGiveUpAllGroup());
                            defenderAvatarAttach.PlayerId = finalsRankIn4.Defender;
                        }
                        if (finalsRankIn4.Attacker > 0 || finalsRankIn4Battle_round_1.GroupState != ChampionsLeague_GroupState.Indeterminacy)
                        {
                            ChampionsLeagueAvatarItem attackerAvatarAttach = ArrangeAvatars.GetItem(11);
                            attackerAvatarAttach.SetModelInfo("", finalsRankIn4.AttackerAvatar, finalsRankIn4.IsAttackerRise(), finalsRankIn4.IsAttackerBeLose(), finalsRankIn4.Attacker == 0, finalsRankIn4.IsAttackerGiveUpAllGroup());
                            attackerAvatarAttach.PlayerId = finalsRankIn4.Attacker;
                        }

                        if (finalsRankIn4Battle_round_1.IsBattleFinished)
                        {
                            ChampionsLeagueAvatarItem winnerAvatarAttach = ArrangeAvatars.GetItem(13);
                            if (finalsRankIn4.Winner > 0 || finalsRankIn4.IsBattleFinished)
                            {
                                var winner_is_ganger = finalsRankIn4.Winner == finalsRankIn4.Attacker;
                                winnerAvatarAttach.SetModelInfo("", winner_is_ganger ? finalsRankIn4.AttackerAvatar : finalsRankIn4.DefenderAvatar, false, false, finalsRankIn4.Winner == 0, false);
                                winnerAvatarAttach.PlayerId = finalsRankIn4.Riser;
                                if (finalsRankIn2Group != null && finalsRankIn2Group.IsBattleFinished)
                                {
                                    var rank = finalsRankIn2Group.Riser == finalsRankIn4.Winner ? 1 : 2;
                                    winnerAvatarAttach.RankAvatar = UIDataUtils.GetRankIcon(rank);

                                    if (finalsRankIn4.Winner == finalsRankIn2Group.Attacker)
                                    {
                                        winnerAvatarAttach.GiveUp = finalsRankIn2Group.IsAttackerGiveUpAllGroup();
                                    }
                                    else
                                    {
                                        winnerAvatarAttach.GiveUp = finalsRankIn2Group.IsDefenderGiveUpAllGroup();
                                    }
                                }
                            }

                            winnerAvatarAttach.CanReview = finalsRankIn4.IsAnyGroupBattleJoined();
                            winnerAvatarAttach.SetReviewBattleId(finalsRankIn4);
                        }


                        if (finalsRankIn4Battle_round_1.IsBattleFinished)
                        {
                            finalsRankIn4.GetDefenderScore2AttackerScoreIn3Group(out int defenderScore, out int attackerScore, out bool battleModeTag);
                            if (defenderScore != 0 || attackerScore != 0)
                            {
                                Group42202Score = defenderScore.ToString() + ":" + attackerScore.ToString();
                            }
                            else
                            {
                                Group42202Score = "";
                            }
                            Group42202InBattle = battleModeTag;
                        }
                        else
                        {
                            Group42202InBattle = finalsRankIn4Battle_round_1.GroupState == ChampionsLeague_GroupState.InBattle;
                            Group42202Score = "";
                        }
                    }
                }

                // The score is set only when the final's first-round group exists and is finished,
                // as in the third-place block below.
                if (finalsRankIn2Group != null)
                {
                    // Only the final's first-round group decides whether the score or the live
                    // InBattle state is shown.
                    var roundGroup = finalsRankIn2Group.GetGroupBattleRound01Gid();
                    if (roundGroup != null && roundGroup.IsBattleFinished)
                    {
                        finalsRankIn2Group.GetDefenderScore2AttackerScoreIn3Group(out int defenderScore, out int attackerScore, out bool battleModeTag);
                        if (defenderScore != 0 || attackerScore != 0)
                        {
                            Group22101Score = defenderScore.ToString() + ":" + attackerScore.ToString();
                        }
                        else
                        {
                            Group22101Score = "";
                        }
                        Group22101InBattle = battleModeTag;
                    }
                    else
                    {
                        // Not finished yet: the score keeps the empty value from the reset, and
                        // InBattle follows the round group's state.
                        Group22101InBattle = roundGroup != null && roundGroup.GroupState == ChampionsLeague_GroupState.InBattle;
                    }

                    CanReviewRankOne = finalsRankIn2Group.IsAnyGroupBattleJoined();
                    if (CanReviewRankOne)
                    {
                        // Once the final has a joined battle, the labelled text from OnBringIn is
                        // replaced by the end battle time, formatted straight from the config
                        // value with no label line.
                        ChampionshipsTime = cfgItem.GetFinalsCompetitionEndBattleTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex).ToString("MM/dd HH:mm");
                    }
                }
                else
                {
                    CanReviewRankOne = false;
                }

                CLGroup finalsRankIn2ThirdWinnerGroup = CLGroupMgr.Inst.GetThirdWinnerChampionshipsGroup();
                if (finalsRankIn2ThirdWinnerGroup != null)
                {
                    var roundGroup = finalsRankIn2ThirdWinnerGroup.GetGroupBattleRound01Gid();
                    // Slot 14 is filled as soon as a Winner exists, regardless of the score block
                    // below. The avatar is looked up by player id in CLGroupMgr, and the rank icon
                    // is 3.
                    if (finalsRankIn2ThirdWinnerGroup.Winner > 0)
                    {
                        ChampionsLeagueAvatarItem winnerAvatarAttach = ArrangeAvatars.GetItem(14);
                        winnerAvatarAttach.Avatar = UIDataUtils.GetAvatarSprite(CLGroupMgr.Inst.GetPlayerAvatar(finalsRankIn2ThirdWinnerGroup.Winner));
                        winnerAvatarAttach.RankAvatar = UIDataUtils.GetRankIcon(3);
                        winnerAvatarAttach.PlayerId = finalsRankIn2ThirdWinnerGroup.Winner;
                    }
                    if (roundGroup != null && roundGroup.IsBattleFinished)
                    {
                        finalsRankIn2ThirdWinnerGroup.GetDefenderScore2AttackerScoreIn3Group(out int defenderScore, out int attackerScore, out bool battleModeTag);
                        if (defenderScore != 0 || attackerScore != 0)
                        {
                            Group22102Score = defenderScore.ToString() + ":" + attackerScore.ToString();
                        }
                        else
                        {
                            Group22102Score = "";
                        }
                        Group22102InBattle = battleModeTag;

                    }
                    else
                    {
                        Group22102InBattle = roundGroup != null && roundGroup.GroupState == ChampionsLeague_GroupState.InBattle;
                    }
                    CanReviewRankThird = finalsRankIn2ThirdWinnerGroup.IsAnyGroupBattleJoined();
                    if (CanReviewRankThird)
                    {
                        // Same replacement as for ChampionshipsTime, applied to the third-place
                        // text.
                        ThirdWinnerChampionshipsTime = cfgItem.GetFinalsCompetitionEndBattleTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex).ToString("MM/dd HH:mm");
                    }
                }
                else
                {
                    CanReviewRankThird = false;
                }
            }
            else//在做赛齐排 按杯内赛况填充
            {
                //先按分组时A-D 进组优先 再按战斗次序 4 3 1 倒序一次的倒排，再分开1-4 和5-8组
                finalsRankIn8Groups = CLGroupMgr.Inst.GetRankIn8Groups();
                // Group-stage path: sorted by GroupId, then by BattleId within a group, so indices
                // 0-7 follow group order.
                finalsRankIn8Groups.Sort((CLGroup a, CLGroup b) =>
                {
                    if (a.GroupId != b.GroupId)
                    {
                        return (int)a.GroupId - (int)b.GroupId;
                    }
                    return a.BattleId - b.BattleId;
                });
                // With fewer than eight groups, the slots stay as the reset above left them:
                // placeholder labels and question marks.
                if (finalsRankIn8Groups.Count < 8)
                {
                    return;
                }

                //按分组时A-D 进组优先 再按战斗次序 4 3 1 倒序一次的倒排
                List<CLGroup> finalsRankGroups = new List<CLGroup>() {
                finalsRankIn8Groups[0], //进A组房间战斗第一的玩家
                finalsRankIn8Groups[2], //进B组房间战斗第一的玩家
                finalsRankIn8Groups[4], //进C组房间战斗第一的玩家
                finalsRankIn8Groups[6], //进D组房间战斗第一的玩家
                finalsRankIn8Groups[3], //进A组房间战斗第二的玩家
                finalsRankIn8Groups[1], //进B组房间战斗第二的玩家
                finalsRankIn8Groups[7], //进C组房间战斗第二的玩家
                finalsRankIn8Groups[5], //进D组房间战斗第二的玩家

                };

                // Together with the finalsRankGroups order, battle_arrange maps sorted groups to
                // slots as 0→0, 3→1, 2→2, 1→3, 4→4, 7→5, 6→6 and 5→7. Row 0, for example, reads
                // finalsRankGroups[0] (sorted 0) and finalsRankGroups[4] (sorted 3). Sorted groups
                // past index 7 are not shown.
                for (int line_index = 0; line_index < battle_arrange.Count; line_index++)
                {
                    List<int> item = battle_arrange[line_index];
                    for (int sec_index = 0; sec_index < item.Count; sec_index++)
                    {
                        var rank_group = finalsRankGroups[item[sec_index]];
                        int rank_winner = rank_group.Winner;

                        ChampionsLeagueAvatarItem arrange_avatar = ArrangeAvatars.GetItem(line_index * 2 + sec_index);
                        // A decided qualifier (Winner > 0) shows its name and avatar. A finished
                        // group with no Winner is marked Empty. An undecided group keeps its
                        // label, such as B2 for slot 1.
                        if (rank_winner > 0)
                        {
                            //如果玩家已经排名确定了 直接显示名字和头像
                            arrange_avatar.Name = CLGroupMgr.Inst.GetPlayerName(rank_winner);
                            arrange_avatar.Avatar = UIDataUtils.GetAvatarSprite(CLGroupMgr.Inst.GetPlayerAvatar(rank_winner));
                            arrange_avatar.PlayerId = rank_winner;
                        }
                        else
                        {
                            if (rank_group.IsBattleFinished)//如果轮空了 显示轮空
                            {
                                arrange_avatar.Avatar = ChampionsCup_QuestionMark;
                                arrange_avatar.Name = "";
                                arrange_avatar.Empty = true;
                                arrange_avatar.EmptyText = LanguageManager.GetValue("NoPlayerShowUp");
                            }
                            else//没有就显示的 B1，D2这种
                            {
                                arrange_avatar.Avatar = ChampionsCup_QuestionMark;
                                arrange_avatar.Name = rankNameInfos[line_index * 2 + sec_index];
                            }
                        }
                    }
                }

                // Repeats the reset at the top of Refresh, and also clears both rank review flags
                // on this path.
                Group82401Score = "";
                Group82402Score = "";
                Group82403Score = "";
                Group82404Score = "";
                Group42201Score = "";
                Group42202Score = "";
                Group22101Score = "";
                Group22102Score = "";

                Group82401InBattle = false;
                Group82402InBattle = false;
                Group82403InBattle = false;
                Group82404InBattle = false;
                Group42201InBattle = false;
                Group42202InBattle = false;
                Group22101InBattle = false;
                Group22102InBattle = false;
                CanReviewRankOne = false;
                CanReviewRankThird = false;
            }
        }

        /// <summary>
        /// Handles a slot selection. It clears the selection, then opens the battle-record page
        /// only for a slot with CanReview set and a ReviewGroup, passing the slot's
        /// ReviewBattleIds, ReviewGroup and PlayerId.
        /// </summary>
        public void OnTapReview(UIBinding.ItemContext item)
        {
            ArrangeAvatars.SelectedItem = null;
            // A plain cast: a null item gives null, which the check below catches.
            var arrange_avatar = (ChampionsLeagueAvatarItem)item;
            if (arrange_avatar == null || arrange_avatar.CanReview == false)
            {
                return;
            }
            if (arrange_avatar.ReviewGroup == null)
            {
                return;
            }

            PageMgr.ShowPopPage("PopPage_ChampionsBattleRecord", PageParam.Hash("battleIds", arrange_avatar.ReviewBattleIds, "group", arrange_avatar.ReviewGroup, "winnerByAvatarModel", arrange_avatar.PlayerId));
        }

        /// <summary>
        /// Opens the final's record with the three battle ids ending at its BattleId; BattleId 305
        /// gives 303, 304 and 305. The highlighted player is Winner. Nothing happens when no final
        /// group exists.
        /// </summary>
        public void OnTapRankOneReview()
        {
            CLGroup finalsRankIn2Group = CLGroupMgr.Inst.GetChampionshipsGroup();
            if (finalsRankIn2Group != null)
            {
                PageMgr.ShowPopPage("PopPage_ChampionsBattleRecord", PageParam.Hash("battleIds", new List<int>() { finalsRankIn2Group.BattleId - 2, finalsRankIn2Group.BattleId - 1, finalsRankIn2Group.BattleId }, "group", finalsRankIn2Group, "winnerByAvatarModel", finalsRankIn2Group.Winner));
            }
        }
        /// <summary>
        /// Same as OnTapRankOneReview, but for the third-place group.
        /// </summary>
        public void OnTapRankThirdReview()
        {
            CLGroup finalsRankIn2ThirdWinnerGroup = CLGroupMgr.Inst.GetThirdWinnerChampionshipsGroup();
            if (finalsRankIn2ThirdWinnerGroup != null)
            {
                PageMgr.ShowPopPage("PopPage_ChampionsBattleRecord", PageParam.Hash("battleIds", new List<int>() { finalsRankIn2ThirdWinnerGroup.BattleId - 2, finalsRankIn2ThirdWinnerGroup.BattleId - 1, finalsRankIn2ThirdWinnerGroup.BattleId }, "group", finalsRankIn2ThirdWinnerGroup, "winnerByAvatarModel", finalsRankIn2ThirdWinnerGroup.Winner));
            }
        }
    }
}
