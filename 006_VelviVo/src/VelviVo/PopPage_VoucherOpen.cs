/*
 * Fills a voucher popup from the active voucher period in config. It writes the period's date
 * range, then one VoucherItem per discount, paired by index with that discount's condition.
 */
using UnityEngine;
using System;
using VelviVo;
using Messegers;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class PopPage_VoucherOpen : AbstractPage
    {
        private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Collection<VoucherItem> _privateItemList = new UIBinding.Collection<VoucherItem>();

        public string Time
        {
            get { return _privateTimeProperty.GetValue(); }
            set { _privateTimeProperty.SetValue(value, false); }
        }
        public UIBinding.Collection<VoucherItem> ItemList
        {
            get { return _privateItemList; }
        }

        public override void OnCreate()
        {
        }
        public override void OnBringIn()
        {
            VoucherPeriod period = CfgDataCollection.GetVoucherCfgData().GetActivePeriod();
            // With no active period, the method logs an error with the trusted client time and
            // returns. Time and ItemList keep whatever values they held before.
            if (period == null)
            {
                Debugger.LogError(string.Format("当前没有官方优惠券活动 {0}", MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime));
                return;
            }

            // Both dates are formatted as year.month.day and joined with "~".
            Time = LanguageManager.GetAddColonValue("ActivityTime") + period.startTime.ToString("yyyy.MM.dd") + "~" + period.endTime.ToString("yyyy.MM.dd");

            // The loop length comes from Discounts, but Conditions is read at the same index.
            // Conditions therefore needs at least as many entries as Discounts.
            for (int i = 0; i < period.Discounts.Count; i++)
            {
                int dots = i;
                VoucherItem item = UIBindingHelper.GetItem<VoucherItem>(dots, ItemList);
                item.Index = dots;
                // For example, a discount value of 8 gives the icon name "Weekend_Price_8".
                item.Icon = string.Format("Weekend_Price_{0}", period.Discounts[dots]);
                item.Title = LanguageManager.GetValue("VoucherNumber", period.Discounts[dots]);
                // The send requirement and the use requirement are built from the same condition
                // value and joined by a newline.
                item.Content = LanguageManager.GetValue("VoucherSendRequirement", period.Conditions[dots]) +
                    "\n" + LanguageManager.GetValue("VoucherUseRequirement", period.Conditions[dots]);
            }
        }


        private void OnTapGo()
        {
            // Redirects to page id 16 through PageHepler.
            PageHepler.Redirect(16);
        }
    }
}
