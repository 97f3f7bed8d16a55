/*
 * A list item for one reward level with two reward slots, common and advanced. Tapping a slot
 * claims it with a server request when its can-receive flag is set, and otherwise shows that
 * slot's reward in a bubble. The two tap handlers differ only in which reward they use and in the
 * last request argument: false for common, true for advanced. Each claim runs inside the callback
 * of PageHepler.CheckExceedBeforeAdd, which is given the reward's resource id and amount, and an
 * analytics event is logged after a successful response.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public partial class AnniversaryRewardItem : UIBinding.ItemContext
    {
        /// <summary>
        /// Supplies the resource id and amount for the pre-claim check, and is the reward shown in
        /// the bubble when the common slot is not claimable.
        /// </summary>
        public RewardContentItem CommonReward;
        public RewardContentItem AdvancedReward;
        /// <summary>
        /// Sent unchanged with both claim requests and with the analytics event, together with
        /// PositionIndex.
        /// </summary>
        public bool IsSingle;

        [BindProperty(typeof(UI_Int))]
        public int Level { get; set; }
        [BindProperty(typeof(UI_String))]
        public string SingleIcon { get; set; }
        [BindProperty(typeof(UI_Int))]
        public int SingleAmount { get; set; }
        [BindProperty(typeof(UI_Bool))]
        public bool IsCommonReceived { get; set; }
        [BindProperty(typeof(UI_Bool))]
        public bool IsCommonCanReceive { get; set; }
        [BindProperty(typeof(UI_String))]
        public string SquadIcon { get; set; }
        [BindProperty(typeof(UI_Int))]
        public int SquadAmount { get; set; }
        [BindProperty(typeof(UI_Bool))]
        public bool IsAdvancedReceived { get; set; }
        [BindProperty(typeof(UI_Bool))]
        public bool IsAdvancedLock { get; set; }
        [BindProperty(typeof(UI_Bool))]
        public bool IsAdvancedCanReceive { get; set; }
        [BindProperty(typeof(UI_Bool))]
        public bool IsGet { get; set; }

        public void OnTapShowSingleInfo()
        {
            // When the slot is not claimable, the tap only previews the reward.
            if (IsCommonCanReceive)
            {
                PageHepler.CheckExceedBeforeAdd(CommonReward.resId, CommonReward.amount, () =>
                {
                    // The server tells the slots apart by the last argument; false here claims the
                    // common reward.
                    Client.Request("AnniversaryEventLogic:ReceiveReward", PositionIndex, IsSingle, false).OnRequestSuccess((JsonRPCResult t) =>
                    {
                        GA.GameAnalysis.GA_AnniversaryRwd(Level, IsSingle);
                    });
                }, ResAddType.Receive);
            }
            else
            {
                MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(CommonReward, BubbleDirection.Right);
            }
        }

        public void OnTapShowSquadInfo()
        {
            if (IsAdvancedCanReceive)
            {
                PageHepler.CheckExceedBeforeAdd(AdvancedReward.resId, AdvancedReward.amount, () =>
                {
                    // True claims the advanced reward; the rest of the request matches the common
                    // claim.
                    Client.Request("AnniversaryEventLogic:ReceiveReward", PositionIndex, IsSingle, true).OnRequestSuccess((JsonRPCResult t) =>
                    {
                        GA.GameAnalysis.GA_AnniversaryRwd(Level, IsSingle);
                    });
                }, ResAddType.Receive);
            }
            else
            {
                MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(AdvancedReward, BubbleDirection.Right);
            }
        }
    }
}
