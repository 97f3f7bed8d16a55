
/*
 * Fills a voucher activity page from the active voucher config period: a description, a time
 * range, and one row per discount showing its icon, title, and send and use conditions. Tapping go
 * triggers a redirect.
 */
namespace VelviVo
{
    public class Activity_Voucher : AbstractPage
    {
        public override void OnCreate()
        {
           
        }

        public override void OnBringIn()
        {
            var voucherPeriod = Dravinix.CfgDataCollection.GetVoucherCfgData().GetActivePeriod();
            // With no active period, an error that includes the trusted client time is logged and
            // the page keeps its previous fields.
            if (voucherPeriod == null)
            {
                Dravinix.Debugger.LogError($"当前没有官方优惠券活动 {Dravinix.MonoSingleton<Dravinix.TimeManager>.Inst.ClientTrustyNowTime}");
                return;
            }
            
            //des
            Des = LanguageManager.GetValue("ActDes_WeekendOffer");

            // "yyyy.MM.dd" pads month and day to two digits, and the colon-suffixed activity-time
            // label goes in front of the range.
            Time = LanguageManager.GetAddColonValue("ActivityTime", AppendPos.Front) +
                   voucherPeriod.startTime.ToString("yyyy.MM.dd") + "~" + voucherPeriod.endTime.ToString("yyyy.MM.dd");
            
            // Conditions is read at the same index as Discounts, so it needs at least as many
            // entries; a discount of 20 gives the icon "Weekend_Price_20".
            for (int i = 0; i < voucherPeriod.Discounts.Count; i++)
            {
                var item = UIBinding.UIBindingHelper.GetItem<VoucherItem>(i, ItemList);
                item.Index = i;
                item.Icon = $"Weekend_Price_{voucherPeriod.Discounts[i]}";
                item.Title = LanguageManager.GetValue("VoucherNumber", voucherPeriod.Discounts[i]);
                item.Content = LanguageManager.GetValue("VoucherSendRequirement", voucherPeriod.Conditions[i]) +"\n"+
                               LanguageManager.GetValue("VoucherUseRequirement", voucherPeriod.Conditions[i]);
            }
        }

        private void OnTapGo()
        {
            PageHepler.Redirect(16);
        }

        public string Des { get => _privateDesProperty.GetValue(); set => _privateDesProperty.SetValue(value, false); }
        public string Time { get => _privateTimeProperty.GetValue(); set => _privateTimeProperty.SetValue(value, false); }
        public UIBinding.Collection<VoucherItem> ItemList => _privateItemList;
        
        private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Collection<VoucherItem> _privateItemList = new UIBinding.Collection<VoucherItem>();
    }
}
