/*
 * Shows the team's review of the previous territory season from a "reviewData" dictionary passed
 * in the page parameters. It reads rank, score, wins, losses, draws and board from that
 * dictionary. From these it builds the title image name, the season time range and the highlighted
 * text lines, then looks up the season reward for that board and rank. Without review data the
 * page hides at once and none of the bound values are set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class TipPage_EmpireReview : AbstractPage
    {
        [Property("TitleIcon")] public string TitleIcon { get; set; }
        [Property("SeasonTime")] public string SeasonTime { get; set; }
        [BoolProperty("IsChampion")] public bool IsChampion { get; set; }
        [Property("TeamAvatar")] public string TeamAvatar { get; set; }
        [Property("TeamName")] public string TeamName { get; set; }
        [Property("RankStr")] public string RankStr { get; set; }
        [Property("ScoreStr")] public string ScoreStr { get; set; }
        [Property("TotalStr")] public string TotalStr { get; set; }
        [Property("VictoryStr")] public string VictoryStr { get; set; }
        [Property("FailStr")] public string FailStr { get; set; }
        [BoolProperty("HasReward")] public bool HasReward { get; set; }
        [Collection("RewardList")]public Collection<ActivityRewardModel> RewardList => _privateRewardList;

        /// <summary>
        /// Highlight color used by every FormatStringHighlight call on this page.
        /// </summary>
        public readonly string hexColor = "#F6D065FF";
        
        public override void OnCreate()
        {
            
        }

        public override void OnBringIn()
        {
            var reviewData = Param.TryPopGet<Dictionary<string, object>>("reviewData");
            if (reviewData == null)
            {
                Hide(true);
                return;
            }
            // Previous season id, never below 1: season 5 gives 4, and season 1 gives 1.
            var curSeasonId = Mathf.Max(ProfileMgr.SeasonProfile.TerritorySeasonId - 1, 1);
            string lang = LanguageManager.IsChineseSimplified() ? "_CN" : "_EN";
            var rank = reviewData.TryGetInt("Rank", 0);
            var score = reviewData.TryGetInt("Score", 0);
            var victory = reviewData.TryGetInt("Win", 0);
            var fail = reviewData.TryGetInt("Lose", 0);
            var draw = reviewData.TryGetInt("Draw", 0);
            var rankBoard = reviewData.TryGetInt("Board", 0);
            // Draws count toward the total even though they are not shown on their own, so 5 wins,
            // 3 losses and 2 draws give 10.
            var totalBattle = victory + fail + draw;
            // Only rank 1 is champion, and a missing rank defaults to 0, which is not.
            IsChampion = rank == 1;

            // Previous season 4 in English gives "SeasonReview_S4_EN".
            TitleIcon = "SeasonReview_S" + curSeasonId+lang; 
            
            var starttimestr = reviewData.TryGetString("#start", "");
            var endtimestr = reviewData.TryGetString("#to", "");
            DateTime temp = DateTime.Parse(starttimestr);
            // The parsed time is moved back by ServerTimezoneOffsetSeconds before it becomes a
            // Unix timestamp, and TimestampToLocalTime then turns that timestamp into local time
            // for display.
            float starttimestamp = TimeManager.GetUnixTimeStamp(temp.AddSeconds(-TimeManager.ServerTimezoneOffsetSeconds));
            temp = DateTime.Parse(endtimestr);
            float endtimestamp = TimeManager.GetUnixTimeStamp(temp.AddSeconds(-TimeManager.ServerTimezoneOffsetSeconds));
            string timeStr = ActivityInfo.GetTime( TimeUtil.TimestampToLocalTime(starttimestamp),
                TimeUtil.TimestampToLocalTime(endtimestamp),false);
            SeasonTime = LanguageManager.GetAddColonValue("SeasonTime", AppendPos.After) +
                LocalizeUtils.FormatStringHighlight(timeStr, hexColor);
            TeamAvatar = ProfileMgr.TeamProfile.TeamAvatar;
            TeamName = ProfileMgr.TeamProfile.TeamName;
            string rankKeyStr;
            // Boards 1, 2 and 3 choose the gold, silver and bronze rank text, and any other board,
            // including a missing one (0), uses the general ranking text.
            switch (rankBoard)
            {
                case 1:
                    rankKeyStr = "GoldListRankNumber";
                    break;
                case 2:
                    rankKeyStr = "SilverListRankNumber";
                    break;
                case 3:
                    rankKeyStr = "BronzeListRankNumber";
                    break;
                default:
                    rankKeyStr = "RankingNumber";
                    break;
            }
            // The rank number is put into the chosen text, and the whole text is highlighted after
            // the colon-suffixed label.
            RankStr = LanguageManager.GetAddColonValue("SeasonRank", AppendPos.After) +
                      LocalizeUtils.FormatStringHighlight(LanguageManager.GetValue(rankKeyStr, rank), hexColor);
            ScoreStr = LanguageManager.GetAddColonValue("TerritoryPointLabel", AppendPos.After) +
                       LocalizeUtils.FormatStringHighlight(score, hexColor);
            TotalStr = LanguageManager.GetValue("EmpireWarTotalCount",
                LocalizeUtils.FormatStringHighlight(totalBattle, hexColor));
            VictoryStr = LanguageManager.GetValue("EmpireWarWinCount",
                LocalizeUtils.FormatStringHighlight(victory, hexColor));
            FailStr = LanguageManager.GetValue("EmpireWarLoseCount",
                LocalizeUtils.FormatStringHighlight(fail, hexColor));
            // An empty or null reward id means no reward: HasReward becomes false and RewardList
            // is not filled here, so it keeps any earlier contents.
            string rwdId = CfgDataCollection.GetSeasonRewardCfgData().GetRankRwd(RankingType.Territory, rankBoard, rank);
            HasReward = !string.IsNullOrEmpty(rwdId);
            if (HasReward)
            {
                MonoSingletonAC<ActivityManager>.Inst.GetActivityRewardModel(rwdId,RewardList);
            }
        }

        readonly Property<string> _privateTitleIconProperty = new Property<string>();
        readonly Property<string> _privateSeasonTimeProperty = new Property<string>();
        readonly BoolProperty _privateIsChampionProperty = new BoolProperty();
        readonly Property<string> _privateTeamAvatarProperty = new Property<string>();
        readonly Property<string> _privateTeamNameProperty = new Property<string>();
        readonly Property<string> _privateRankStrProperty = new Property<string>();
        readonly Property<string> _privateScoreStrProperty = new Property<string>();
        readonly Property<string> _privateTotalStrProperty = new Property<string>();
        readonly Property<string> _privateVictoryStrProperty = new Property<string>();
        readonly Property<string> _privateFailStrProperty = new Property<string>();
        readonly BoolProperty _privateHasRewardProperty = new BoolProperty();
        readonly Collection<ActivityRewardModel> _privateRewardList = new Collection<ActivityRewardModel>();
    }

}
