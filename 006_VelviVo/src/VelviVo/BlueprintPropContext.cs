/*
 * Binds one blueprint-prop entry to the UI through observable properties: icon, name, owned and
 * limit amounts, fill progress, a full-stock flag and a particle name. A click opens a tip page
 * for the resource held in resId.
 */
using UIBinding;

namespace VelviVo
{
    public class BlueprintPropContext : ItemContext
    {
        private readonly Property<string> _privateIconProperty = new Property<string>();

        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value); }
        }

        private readonly Property<string> _privateItemNameProperty = new Property<string>();

        public string ItemName
        {
            get { return _privateItemNameProperty.GetValue(); }
            set { _privateItemNameProperty.SetValue(value); }
        }

        private readonly IntProperty _privateOwnAmtProperty = new IntProperty();

        public int OwnAmt
        {
            get { return _privateOwnAmtProperty.GetValue(); }
            set { _privateOwnAmtProperty.SetValue(value); }
        }

        private readonly IntProperty _privateLimitAmtProperty = new IntProperty();

        public int LimitAmt
        {
            get { return _privateLimitAmtProperty.GetValue(); }
            set { _privateLimitAmtProperty.SetValue(value); }
        }

        /// <summary>
        /// The exchange page sets this to the owned amount divided by the limit as a float, so 3
        /// owned of 12 gives 0.25.
        /// </summary>
        private readonly FloatProperty _privateProgressProperty = new FloatProperty();

        public float Progress
        {
            get { return _privateProgressProperty.GetValue(); }
            set { _privateProgressProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateFullStockProperty = new BoolProperty();

        public bool FullStock
        {
            get { return _privateFullStockProperty.GetValue(); }
            set { _privateFullStockProperty.SetValue(value); }
        }

        private readonly Property<string> _privateParticleNameProperty = new Property<string>();

        public string ParticleName
        {
            get { return _privateParticleNameProperty.GetValue(); }
            set { _privateParticleNameProperty.SetValue(value); }
        }
        /// <summary>
        /// This is a plain field rather than a bound property, so changing it updates nothing on
        /// screen. Click reads it to choose which resource the tip page shows.
        /// </summary>
        public string resId;
        /// <summary>
        /// Runs the base click handling first, then opens "PopPage_UseBpProp" with resId under the
        /// "resId" key.
        /// </summary>
        public override void Click()
        {
            base.Click();
            PageMgr.ShowTipPage("PopPage_UseBpProp", PageParam.Hash("resId", resId));
        }
    }

}
