/*
 * One stage on the season reward track: level icon, chest icon, required score and a chest state.
 * OnTapBox reads BoxState, where 1 claims the chest and the claim callback sets 2. Any other state
 * opens a bubble with the chest's contents.
 */
using Aot;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using UIBinding;


namespace VelviVo
{
    public partial class AirBaseSeasonStageRewardItem : ItemContext
    {
        public AirBaseSeasonRewardCfgItem CfgItem;

        [UIProperty] public partial string LevelIcon { get; set; }
        [UIProperty] public partial string BoxIcon { get; set; }
        [UIProperty] public partial string CurLevel { get; set; }
        [UIProperty] public partial float Progress { get; set; }
        [UIProperty] public partial float MaxScoreProgress { get; set; }
        [UIProperty] public partial int BoxState { get; set; }
        [UIProperty] public partial string PointImg { get; set; }
        [UIProperty] public partial string EndPointImg { get; set; }
        [UIProperty] public partial bool IsFirst {get; set; }
        [UIProperty] public partial string LevelNeed {get; set; }

        public void SetUp(AirBaseSeasonRewardCfgItem cfgItem, int maxLevelId, string pointImg)
        {
            this.CfgItem = cfgItem;

            LevelIcon = UIDataUtils.GetAirBaseSeasonLevelIcon(cfgItem.SeasonLevelId);
            BoxIcon = UIDataUtils.GetAirBaseSeasonLevelRewardBox(cfgItem.SeasonLevelId, cfgItem.SeasonBigLevel);

            // Unlocked if a higher level has been reached or this season's best score meets
            // RequireScore. For example, RequireScore 300 with score 320 gives 1, or 2 once
            // received.
            if (maxLevelId > cfgItem.SeasonLevelId ||   ProfileMgr.AirbaseSeasonProfile.SeasonMaxScore >= cfgItem.RequireScore)
            {
                //已解锁
                BoxState = ProfileMgr.AirbaseSeasonProfile.IsStageRewardBeReceived(cfgItem.SeasonLevelId, 0) ? 2 : 1;
            }
            else {
                // Here maxLevelId > SeasonLevelId is already false, so this yields 2 if received
                // and otherwise 0.
                BoxState = ProfileMgr.AirbaseSeasonProfile.IsStageRewardBeReceived(cfgItem.SeasonLevelId, 0) ? 2 : maxLevelId > cfgItem.SeasonLevelId ? 1 : 0;
            }

            IsFirst = cfgItem.IsFirstLevelId;
            PointImg = cfgItem.IsFirstLevelId ? "AirBase_ProgressPoint_1" : pointImg;

            if (!cfgItem.IsLastLevelId)
            {
                EndPointImg = "";
            }
            else
            {
                // Progress and MaxScoreProgress are not set in this method, so the end point uses
                // whatever values they hold at call time.
                EndPointImg = Progress >= 1 ? "AirBase_ProgressPoint_1" : (MaxScoreProgress >= 1 ? "AirBase_ProgressPoint_2" : ""); 
            }

            CurLevel = LocalizeUtils.GetAirBaseLevelTitle(cfgItem.SeasonLevelId);
            LevelNeed = cfgItem.RequireScore.ToString();
        }

        public void OnTapBox()
        {
            // States 0 and 2 both fall to the bubble, which gets the stage reward string and the
            // level title.
            if (BoxState == 1)
            {
                ProfileMgr.AirbaseSeasonProfile.ReceiveStageReward(CfgItem.SeasonLevelId, 0, () =>
                {
                    this.BoxState = 2;
                });
            }
            else
            {
                BubbleManager.Inst.Show(nameof(AirBaseSeasonStageChestBubble), BubbleDirection.UP,
                    PageParam.Hash("rwd", CfgItem.StageReward, "title", CurLevel, "probRwdList", CfgItem.StageProbReward));
            }
        }
    }
}
