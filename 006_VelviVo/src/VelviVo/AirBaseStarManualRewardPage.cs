/*
 * Handles taps on the two reward slots of a star-manual level. The common slot claims reward index
 * 0 from CfgItem.StageReward, and the rare slot claims index 1 from CfgItem.StageReward2. A slot
 * in NonReceive state first passes an overflow check, then a profile claim whose callback marks it
 * Received and refreshes AirBaseStarManualPage if that page exists. Any other state only shows a
 * preview bubble.
 */
using VelviVo;
using cfgdata;
using UnityEngine;
using UIBinding;
using VelviVo;
using Dravinix;

namespace VelviVo
{
	public partial class AirBaseStarManualReward
	{
		public Dravinix.RewardContentItem commonRes;
        public Dravinix.RewardContentItem rareRes;
        /// <summary>
        /// Must be set before any tap, because both handlers read its reward lists with no null
        /// check.
        /// </summary>
        public Dravinix.AirBaseSeasonRewardCfgItem CfgItem;

		private void OnTapCommon()
		{
			if (this.CommonState == (int)AirBaseSznStageRewardState.NonReceive)
            {
                PageHepler.CheckExceedBeforeAdds(this.CfgItem.StageReward, () =>
                {
                    ProfileMgr.AirbaseSeasonProfile.ReceiveStageReward(Level, 0, () =>
                    {
                        this.CommonState = (int) AirBaseSznStageRewardState.Received;
                        // The page is looked up by name at callback time, and the truth test skips
                        // the refresh when no page is returned.
                        AirBaseStarManualPage page = (AirBaseStarManualPage) PageMgr.GetExistedPage("AirBaseStarManualPage");
                        if (page)
                        {
                            page.RefreshRewards();
                        }
                    });
                }, ResAddType.Receive);
            }
            else
            {
                MonoSingletonAC<BubbleManager>.Inst.Show("AirBaseSeasonStageChestBubble", BubbleDirection.HORIZONTAL, 
	                PageParam.Hash("rwd", CfgItem.StageReward, "title", LocalizeUtils.GetAirBaseLevelTitle(Level)));
            }
		}

		private void OnTapRare()
		{
			if(this.RareState == (int) AirBaseSznStageRewardState.NonReceive)
			{
				PageHepler.CheckExceedBeforeAdds(this.CfgItem.StageReward2, () =>
				{
					ProfileMgr.AirbaseSeasonProfile.ReceiveStageReward(Level, 1, () =>
					{
						this.RareState = (int) AirBaseSznStageRewardState.Received;
						AirBaseStarManualPage page = (AirBaseStarManualPage) PageMgr.GetExistedPage("AirBaseStarManualPage");
						if (page)
						{
							page.RefreshRewards();
						}
					});
				}, ResAddType.Receive);
			}
			else
			{
				// The locked tip is shown in addition to the bubble, not instead of it.
				if(!this.HasTicket)
				{
					MonoSingletonAC<TipsMgr>.Inst.Create("AdvancedManualLocked");
				}
				MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(this.rareRes, BubbleDirection.RIGHT, 0, 0);
			}
		}
	}
}
