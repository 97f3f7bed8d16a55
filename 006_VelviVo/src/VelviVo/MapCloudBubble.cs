/*
 * Shows the price bubble for a locked map cloud and lets the player pay to unlock it. On bring-in
 * it takes the cloud's config and an optional hide callback from Param, then shows the price and
 * whether the player can afford it. Exploring starts a purchase whose completion callback unlocks
 * the cloud's position. Dismissing the bubble runs the hide callback.
 */
using UIBinding;
using Dravinix;

using System;
namespace VelviVo
{
    public class MapCloudBubble : AbstractBubble
    {
        readonly Property<int> _privatePriceProperty = new Property<int>();
        public int Price
        {
            get { return _privatePriceProperty.GetValue(); }
            set { _privatePriceProperty.SetValue(value); }
        }

        readonly BoolProperty _privatePriceEnoughProperty = new BoolProperty();
        public bool PriceEnough
        {
            get { return _privatePriceEnoughProperty.GetValue(); }
            set { _privatePriceEnoughProperty.SetValue(value); }
        }

        private MapPosConfig Config { get; set; }

        private Action OnHide { get; set; }
        

        public override void OnBringIn()
        {
            base.OnBringIn();
            // A config must be passed, because the next lines read its Price straight away.
            Config = Param.TryPopGet("Config", default(MapPosConfig)); //不应该有其他类型
            OnHide = Param.TryPopGet("OnHide", default(Action));
            Price = Config.Price.CostValue;
            PriceEnough = ResHelper.IsResEnough(Config.Price);
        }

        public void OnTapExplore()
        {
            Singleton<PurchaseWorkflow>.Inst.StartPurchase(Config.Price,
                () =>
                {
                    // Runs only when the purchase workflow calls back. The cloud is unlocked by
                    // its PosId.
                    ProfileMgr.MapBuildingProfile.UnlockCloud(Config.PosId);
                });
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);

            // OnHide is optional and runs after the base dismiss has finished.
            if(OnHide != null)
            {
                OnHide();
            }
        }
    }
}
