/*
 * Holds a reward entry whose Alpha is a UI binding float set with a false second argument, and
 * whose click shows a reward bubble for rewardItem.
 */
using Dravinix;

namespace VelviVo
{
    public class EggPlaneDrawItem : ActivityRewardModel
    {
        public float Alpha { get => _privateAlphaProperty.GetValue(); set => _privateAlphaProperty.SetValue(value, false); }
        public override void Click()
        {
            // 显示气泡
            ActivityManager.Inst.ShowOARewardBubble(rewardItem, BubbleDirection.Auto, TimeManager.Inst.ClientTrustyNowTimeUnix, 4f);
        }

        private readonly UIBinding.FloatProperty _privateAlphaProperty = new UIBinding.FloatProperty();
    }
}
