/*
 * Selectable entry for one resource in the season lottery transform view, holding its id, icon,
 * per-unit cost amount and a Selected flag for binding.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class SeasonLotteryTransformItem : ItemContext
    {
        public string ResIcon { get => _privateResIconProperty.GetValue(); set => _privateResIconProperty.SetValue(value, ignoreEvent: false); }

        public int ResAmt { get => _privateResAmtProperty.GetValue(); set => _privateResAmtProperty.SetValue(value, ignoreEvent: false); }

        public bool Selected { get => _privateSelectedProperty.GetValue(); set => _privateSelectedProperty.SetValue(value, ignoreEvent: false); }

        public string ResId { get; private set; }

        public void SetUp(string resId, int costAmt)
        {
            ResId = resId;
            ResIcon = UIDataUtils.GetRewardIcon(resId);
            ResAmt = costAmt;
        }

        /// <summary>
        /// Scales linearly with the per-unit ResAmt from SetUp: a target of 4 with ResAmt 25 needs
        /// 100.
        /// </summary>
        public int CalcNeedAmt(int targetAmt) => targetAmt * ResAmt;

        private readonly Property<string> _privateResIconProperty = new Property<string>();
        private readonly IntProperty _privateResAmtProperty = new IntProperty();
        private readonly BoolProperty _privateSelectedProperty = new BoolProperty();
    }
}
