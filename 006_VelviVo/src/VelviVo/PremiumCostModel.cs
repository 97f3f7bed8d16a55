/*
 * Bindable item model for one cost entry: Icon, Val and ValColor reach the UI through binding
 * properties, while costType is a plain field the owner must fill before any click. A click runs
 * the base item click, then opens a "PrototypeBubble" pointing right. The bubble's title and
 * message are both looked up from costType.
 */
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PremiumCostModel : UIBinding.ItemContext
    {
        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        public string Icon { get { return _privateIconProperty.GetValue(); } set { _privateIconProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateValProperty = new UIBinding.Property<string>();
        public string Val { get { return _privateValProperty.GetValue(); } set { _privateValProperty.SetValue(value); } }

        private readonly UIBinding.ColorProperty _privateValColorProperty = new UIBinding.ColorProperty();
        public Color ValColor { get { return _privateValColorProperty.GetValue(); } set { _privateValColorProperty.SetValue(value); } }

        public string costType;
        public override void Click()
        {
            base.Click();
            var title = LocalizeUtils.GetPrototypeModuleName(costType);
            var msg = LocalizeUtils.GetPrototypeModuleDesc(costType);
            MonoSingletonAC<BubbleManager>.Inst.Show("PrototypeBubble", BubbleDirection.Right, PageParam.Hash("title", title, "msg", msg));
        }
    }
}
