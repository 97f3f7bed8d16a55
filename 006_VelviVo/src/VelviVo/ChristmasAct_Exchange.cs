/*
 * Shows the Christmas exchange tab: a list of exchange entries filled from the activity config, a
 * tip text and a countdown to the exchange end. The list is refilled on bring-in and on each
 * profile update, and the countdown ticks once per second. Both do nothing while the activity has
 * no active period.
 */
using Cysharp.Threading.Tasks;
using Dravinix;
using UIBinding;
using UIBinding.Attr;
using UnityEngine;

namespace VelviVo
{
    public class ChristmasAct_Exchange : AbstractPage
    {
        [PropertyGen("")] public string Time { get; set; }
        [PropertyGen] public string Tip { get; set; }
        [PropertyGen] public readonly Collection<ChristmasActExchangeItem> ExchangeList = new Collection<ChristmasActExchangeItem>();

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            Refresh();
            InvokeRepeating(nameof(RefreshPerSec) , 0 , 1f);
            Messenger.AddListener("UserProfileUpdate" , Refresh);
        }

        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke();
            Messenger.RemoveListener("UserProfileUpdate" , Refresh);
        }

        private void Refresh()
        {
            // With no active period the list and tip keep their previous contents.
            if (CfgDataCollection.GetChristmasActCfgData().GetActivePeriod() == null) return;
            var data = CfgDataCollection.GetChristmasActCfgData().Exchanges;
            for (var i = 0; i < data.Count; i++)
            {
                // Reuses or creates the row at position i, so repeated refreshes update the same
                // rows in config order.
                var item = UIBindingHelper.GetItem<ChristmasActExchangeItem>(i , ExchangeList);
                item.SetData(data[i]);
            }

            Tip = LanguageManager.GetValue("ChristmasActExchangeTip");
        }

        private void RefreshPerSec()
        {
            var period = CfgDataCollection.GetChristmasActCfgData().GetActivePeriod();
            if (period == null) return;
            // Remaining seconds until the period end by the server clock, shown after the
            // localized "ExchangeEndsIn" label.
            var t = (period.endTime - TimeManager.Inst.ServerNowTime).TotalSeconds;
            Time = LanguageManager.GetValue("ExchangeEndsIn") + ": " + TimeFormatter.FormatTime(t);
        }
    }
}
