/*
 * Bubble that lists a chest's possible rewards. The direction parameter is popped once in
 * OnBringIn. The "rwd" and "title" parameters are popped in Refresh, which runs both on bring-in
 * and on every OnRefresh, so each refresh consumes a new set. Missing keys fall back to null.
 */
using Aot;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public partial class AirBaseSeasonStageChestBubble : AbstractBubble
    {
        [UIProperty] public partial Collection<Infobar> BubbleInfoItemList { get; }
        int _chestId = 0;

        [UIProperty] public partial string ChestName { get; set; }

        [UIProperty] public partial bool ProbRwdHavLJ { get; set; }
        [UIProperty] public partial bool ProbRwdHavMK { get; set; }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            this._direction = Param.TryPopGet("direction", BubbleDirection.DOWN);

            Refresh();
        }

        public override void OnRefresh()
        {
            base.OnRefresh();
            Refresh();
        }

        void Refresh()
        {
            string rwd = Param.TryPopGet<string>("rwd", null);
            ChestName = Param.TryPopGet<string>("title", null);

            SetUp(rwd);
        }

        public void SetUp(string rwd)
        {
            // Each parsed entry fills one row by index. Rows past items.Count are then trimmed, so
            // a shorter list replaces a longer one.
            var items = CfgDataUtils.ParseRewardList(rwd);

            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                var bubbleItem = UIBindingHelper.GetItem(i, BubbleInfoItemList);
                bubbleItem.Active = true;
                string desc = UIDataUtils.GetRewardIcon(item);
                bubbleItem.SetPilotAcademyItemUp(item.amount, LocalizeUtils.GetRewardResName(item), desc);
                // Amount text is prefixed with "x" after ResHelper formats it for the resource
                // type.
                bubbleItem.Value = "x" + ResHelper.GetAmountDesc(item.resId, item.amount);
            }
            PageHepler.RemoveMoreoutItem(items.Count, BubbleInfoItemList);
        }
    }
}
