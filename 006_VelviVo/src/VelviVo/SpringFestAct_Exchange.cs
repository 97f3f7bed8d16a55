/*
 * Shows the festival's exchange offers and a live countdown to the end of the exchange. Refresh
 * copies the configured exchange entries into ExchangeList; it runs on bring-in and on every user
 * profile update. RefreshPerSec rewrites the countdown once a second. OnDismiss removes both the
 * listener and the repeating call.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class SpringFestAct_Exchange : AbstractPage
    {
        private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();

        public string Time
        {
            get { return _privateTimeProperty.GetValue(); }
            set { _privateTimeProperty.SetValue(value); }
        }
        
        
        private readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();

        public string Tip
        {
            get { return _privateTipProperty.GetValue(); }
            set { _privateTipProperty.SetValue(value); }
        }
        
        private readonly UIBinding.Collection<SpringFestActExchangeItem> _privateExchangeList = new UIBinding.Collection<SpringFestActExchangeItem>();

        public UIBinding.Collection<SpringFestActExchangeItem> ExchangeList
        {
            get { return _privateExchangeList; }
        }
        
        
        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            Refresh();
            InvokeRepeating(nameof(RefreshPerSec), 0, 1);
            Messenger.AddListener(Messegers.Update.UserProfile, Refresh);
        }

        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke();
            Messenger.RemoveListener(Messegers.Update.UserProfile, Refresh);
        }

        void Refresh()
        {
            var data = CfgDataCollection.GetSpringFestActCfgData();
            // Once the activity is inactive, the list and the tip keep their last values.
            if (!data.IsActive())
            {
                return;
            }
            List<SpringFestActExchangeItemData> exchanges = data.Exchanges;
            // Item i of ExchangeList receives config entry i, so the collection needs at least as
            // many items as there are exchanges.
            for (var i = 0; i < exchanges.Count; i++)
            {
                ExchangeList.GetItem(i).SetData(exchanges[i]);
            }
            Tip = LanguageManager.GetValue("SpringFestExchangeTip");
        }

        void RefreshPerSec()
        {
            var act = CfgDataCollection.GetSpringFestActCfgData().GetActivePeriod();
            // Without an active period, the countdown text is left unchanged.
            if (act == null)
            {
                return;
            }
            // Remaining time is the period end minus the trusted client clock, in seconds. For
            // example, 90 seconds left is passed to FormatTime as 90.
            var seconds = (act.endTime - MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime).TotalSeconds;
            Time = $"{LanguageManager.GetValue("ExchangeEndsIn")}: {TimeFormatter.FormatTime(seconds)}";
        }
    }
}
