/*
 * Fills one reward cell: the icon comes from the resource id, and the label is either a localized
 * name or the plain amount.
 */
using Aot;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public partial class AirBaseSeasonRewardItem : ItemContext
    {
        [UIProperty] public partial string Icon { get; set; }
        [UIProperty] public partial string Name { get; set; }

        public void SetUp(RewardContentItem contentItem)
        {
            Icon = UIDataUtils.GetRewardIcon(contentItem.resId);

            // Ids starting with "BX" or "chest" show their name. Anything else shows the count, so
            // amount 50 shows "50".
            if (contentItem.resId.StartsWith("BX") || contentItem.resId.StartsWith("chest"))
            {
                Name = LocalizeUtils.GetRewardResName(contentItem.resId);
            }
            else {
                Name = contentItem.amount.ToString();
            }
        }
    }
}
