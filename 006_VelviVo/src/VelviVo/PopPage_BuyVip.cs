using System;
using GA;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// <p> @Fields code description</p>
    /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_BuyVip</p>
    /// <p> @See <see cref="AbstractPage"/></p>
    /// </summary>
    [AutoAssign]
    public class PopPage_BuyVip : AbstractPage
    {
        /// <summary>
        /// Zero means no VIP option was passed in; buying and the detail fields are skipped while
        /// it stays zero.
        /// </summary>
        private int vipId;

        /// <p> VU (cacheable) </p>
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();

        /// <p> VU (cacheable) </p>
        public string LeftTime
        {
            get => _privateLeftTimeProperty.GetValue();
            set => _privateLeftTimeProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();

        /// <p> VU (cacheable) </p>
        public bool InEffect
        {
            get => _privateInEffectProperty.GetValue();
            set => _privateInEffectProperty.SetValue(value);
        }
        
        private readonly UIBinding.BoolProperty _privateInEffectProperty = new UIBinding.BoolProperty();


        /// <p> VU (cacheable) </p>
        public int CostVal
        {
            get => _privateCostValProperty.GetValue();
            set => _privateCostValProperty.SetValue(value);
        }
        
        private readonly UIBinding.IntProperty _privateCostValProperty = new UIBinding.IntProperty();
        
        /// <p> VU (cacheable) </p>
        public string Day
        {
            get => _privateDayProperty.GetValue();
            set => _privateDayProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateDayProperty = new UIBinding.Property<string>();

        /// <p> VU (cacheable) </p>
        public string Icon
        {
            get => _privateIconProperty.GetValue();
            set => _privateIconProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        
        /// <p> VU (cacheable) </p>
        public bool MoneyEnough
        {
            get => _privateMoneyEnoughProperty.GetValue();
            set => _privateMoneyEnoughProperty.SetValue(value);
        }

        private readonly UIBinding.BoolProperty _privateMoneyEnoughProperty = new UIBinding.BoolProperty();

        /// <p> @method code description</p>
        /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_BuyVip </p>
        /// <p> @Timing Called after install to Scene -> Awake |-> stay active </p>
        /// <p> @See <see cref="PageMgr"/></p>
        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("PurchaseVIP"));
        }

        /// <p> @method code description</p>
        /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_BuyVip </p>
        /// <p> @Timing Called by PageMgr.ShowBasePage -> : active |-> FadeIn -> OnFinishBringIn </p>
        /// <p> @See <see cref="PageMgr"/></p>
        public override void OnBringIn()
        {
            Refresh();

            // Added on every bring-in and removed in OnDismiss, so each showing holds exactly one
            // listener; a profile change refreshes cost and affordability while the page is open.
            Messenger.AddListener("UserProfileUpdate", Refresh);
        }

        /// <p> @method code description</p>
        /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_BuyVip </p>
        /// <p> @Timing Called by PageMgr.HidePage -> : active -> (overrided AbstractPage.OnTapClose -> disable) |-> FadeOut -> inactive</p>
        /// <p> @See <see cref="PageMgr"/></p>
        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);

            // Params are cleared on dismiss, so the next showing must pass "id" again or Refresh
            // treats it as zero.
            Param.Clear();
            
            base.OnDismiss(destroyed);
        }

        public void Refresh()
        {
            // The "id" entry is cast straight to int, so it must be stored as a boxed int.
            vipId = Param.ContainsKey("id") ? ((int) Param["id"]) : 0;

            if (vipId > 0)
            {
                Icon = UIDataUtils.GetVipIcon(vipId);

                VipCfgInfo vipInfo = CfgDataCollection.GetVipCfgData().GetVipCfgInfo(vipId);
                
                var leftTime = ProfileMgr.VipProfile.GetLeftTime();
                InEffect = leftTime > 0;

                // Sustain is in seconds and divided by 86400 as a double, so 604800 shows as "7"
                // and 129600 as "1.5". The singular or plural word follows the VIP id, not the day
                // count.
                Day = vipInfo.sustain / 86400d + LanguageManager.GetLanguageSpace() + (vipId > 1 ? LanguageManager.GetValue("DAYS") : LanguageManager.GetValue("DAY"));
                
                CostVal = vipInfo.price.CostValue;
                
                MoneyEnough = ResHelper.IsResEnough(vipInfo.price, false);
                
                if(InEffect)
                {
                    // Any earlier timer is cancelled first, so repeated refreshes from profile
                    // updates never stack several once-a-second callbacks.
                    CancelInvoke();
                    InvokeRepeating(nameof(RefreshPerSec), 0, 1.0f);
                }
            }
        }

        private void RefreshPerSec()
        {
            // When the membership runs out, the timer stops and the active state is hidden, but
            // the last time string is still written once.
            if (ProfileMgr.VipProfile.GetLeftTime() <= 0)
            {
                CancelInvoke();
                InEffect = false;
            }

            LeftTime = ProfileMgr.VipProfile.GetLeftTimeStr();
        }

        public void OnTapBuy()
        {
            if (vipId > 0)
            {
                var vipInfo = CfgDataCollection.GetVipCfgData().GetVipCfgInfo(vipId);
                Singleton<PurchaseWorkflow>.Inst.StartPurchase(vipInfo.price,delegate
                {
                    ProfileMgr.VipProfile.PurchaseVip(vipId)
                        .OnRequestSuccess((result) =>
                        {
                            string tips = LanguageManager.GetValue("VIPPurchased", Convert.ToInt32(result["_PVip"]));
                            MonoSingletonAC<TipsMgr>.Inst.Create(tips, Color.white);
                            
                            GameAnalysis.GA_PurchaseVip(vipInfo.price, vipId);     
                        });
                    
                    // The page closes as soon as payment succeeds, without waiting for the server
                    // reply; the tip and analytics arrive later from the success callback.
                    OnTapClose();
                });
            }
        }
    }
}
