/*
 * Backs one attribute row in a bound list. Each public property reads and writes its own private
 * bindable property, so setting any of them goes straight into the matching binding object rather
 * than into a plain field. Click runs the base item behaviour first. It then asks the bubble
 * manager for a "GeneralBubble" pointing down, titled with AttrName and carrying AttrVal as its
 * message.
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class AttrProgressModel : ItemContext
    {
        private readonly FloatProperty _privateBasicProgressProperty = new FloatProperty();
        private readonly FloatProperty _privateOwnProgressProperty = new FloatProperty();
        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly Property<string> _privateAttrNameProperty = new Property<string>();
        private readonly Property<string> _privateAttrValProperty = new Property<string>();
        private readonly IntProperty _privateAttrValColorIndexProperty = new IntProperty();

        public float BasicProgress
        {
            get { return _privateBasicProgressProperty.GetValue(); }
            set { _privateBasicProgressProperty.SetValue(value, false); }
        }

        public float OwnProgress
        {
            get { return _privateOwnProgressProperty.GetValue(); }
            set { _privateOwnProgressProperty.SetValue(value, false); }
        }

        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value, false); }
        }

        public string AttrName
        {
            get => _privateAttrNameProperty.GetValue();
            set => _privateAttrNameProperty.SetValue(value, false);
        }

        public string AttrVal
        {
            get => _privateAttrValProperty.GetValue();
            set => _privateAttrValProperty.SetValue(value, false);
        }
        
        public int AttrValColorIndex
        {
            get => _privateAttrValColorIndexProperty.GetValue();
            set => _privateAttrValColorIndexProperty.SetValue(value, false);
        }
        /// <summary>
        /// AttrName and AttrVal are read at tap time, so the bubble shows whatever values were last
        /// assigned. The Vector2(0, 20) posOffset moves the bubble 20 units on the y axis only.
        /// </summary>
        public override void Click()
        {
            base.Click();
            
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.TipDown,
                PageParam.Hash("title", AttrName, "msg", AttrVal,
                    "posOffset", new Vector2(0, 20)));
        }
    }
}
