/*
 * Shows last season's summary and reward. The level comes from the config matched to
 * LastSeasonMaxScore by GetForwardConfigByScore, and the reward rows are parsed from that same
 * config's SeasonReward string. OnBringIn also calls ReceiveSeasonReward, so opening the page
 * claims the reward. Closing uses the level-changed page's routing only when CheckLevelChanged
 * returns false.
 */
using Aot;
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public partial class AirBaseSeasonRewardPage : AbstractPage
    {
        [UIProperty] public partial string SeasonTitle { get; set; }
        [UIProperty] public partial string SeasonId { get; set; }
        [UIProperty] public partial string SeasonTime { get; set; }

        [UIProperty] public partial string LevelIcon { get; set; }
        [UIProperty] public partial string CurLevel { get; set; }
        [UIProperty] public partial string CurLevelProgress { get; set; }
        [UIProperty] public partial string DestroyCnt { get; set; }
        [UIProperty] public partial string BeDestroyedCnt { get; set; }

        [UIProperty] public partial Collection<AirBaseSeasonRewardItem> RewardList { get; }

        /// <summary>
        /// Set from LastSeasonId on each bring-in. The page shows the finished season, not the
        /// server's current one.
        /// </summary>
        int CurShowSeasonId;

        public override void OnBringIn()
        {
            CurShowSeasonId = ProfileMgr.AirbaseProfile.LastSeasonId;
            SeasonTitle = LocalizeUtils.ToTitleUpper(LocalizeUtils.GetAirBaseSeasonName(CurShowSeasonId));
            SeasonId = LocalizeUtils.GetAirBaseSeasonNumber(CurShowSeasonId);

            //当前阶段段位
            int scoreNum = ProfileMgr.AirbaseProfile.LastSeasonMaxScore;
            AirBaseSeasonRewardCfgItem cfgItem = CfgDataCollection.GetAirBaseSeasonStageRewardCfgData()
                .GetForwardConfigByScore(scoreNum);

            CurLevel = LocalizeUtils.GetAirBaseLevelTitle(cfgItem.SeasonLevelId);
            LevelIcon = UIDataUtils.GetAirBaseSeasonLevelIcon(cfgItem.SeasonLevelId);

            CurLevelProgress = scoreNum.ToString();

            //赛季总摧毁 被摧毁次数
            DestroyCnt = ProfileMgr.AirbaseProfile.LastSeasonWinCnt.ToString();
            BeDestroyedCnt = ProfileMgr.AirbaseProfile.LastSeasonLoseCnt.ToString();

            List<RewardContentItem> rewards = CfgDataUtils.ParseRewardList(cfgItem.SeasonReward);
            // Rows are filled by index 0..count-1. Passing count afterwards lets rows left over
            // from an earlier, longer list be removed, e.g. 3 rewards after 5 leaves 3.
            int count = 0;
            foreach (var reward in rewards)
            {
                var item = UIBindingHelper.GetItem(count, RewardList);
                item.SetUp(reward);
                ++count;
            }
            PageHepler.RemoveMoreoutItem(count, RewardList);

            // Runs after the display is filled, so the page still shows what was claimed.
            ProfileMgr.AirbaseSeasonProfile.ReceiveSeasonReward();
        }

        public override void OnCreate()
        {
            
        }

        protected override void OnTapClose()
        {
            // When CheckLevelChanged returns true, this handler routes nowhere itself.
            if (!ProfileMgr.AirbaseSeasonProfile.CheckLevelChanged())
            {
                AirBaseSeasonLevelChangedPage.OnSeasonChangedFinish();
            }
        }
    }
}
