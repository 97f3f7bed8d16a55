/*
 * Store gift badge that shows a 1 while a free festival gift can be claimed, and otherwise a green
 * count from MarkMgr.StoreGiftMark.
 */
using Dravinix;

namespace UIMark
{
    public class Mark_StoreGift : UGUIMark
    {
        protected override void AwakeMark() 
        {
            // The fixed id lets MSG_RefrehMarkItem broadcasts that list this mark reach
            // DesignateRefresh.
            id = (int)ConstMark.CommonlyUsedStoreGiftFeedbackMark;
        }

        [MarkTag(ConstMark.CommonlyUsedStoreGiftFeedbackMark, false)]
        public override void Refresh()
        {
            if (CfgDataCollection.GetIAPFestivalGiftCfgData().FreeAndCanReceive(ProfileMgr.IAPRecordProfile.CanBuyFreeHolidayGift))
            {
                ActiveTip(1);
                return;
            }

            ActiveTip(MarkMgr.StoreGiftMark(true), MarkStatus.Green);
        }

        public override void Record()
        {
            // StoreGiftMark(false) runs before the free-gift check, so it is called even when that
            // branch returns early.
            var unseenGiftCount = MarkMgr.StoreGiftMark(false);
            if (CfgDataCollection.GetIAPFestivalGiftCfgData().FreeAndCanReceive(ProfileMgr.IAPRecordProfile.CanBuyFreeHolidayGift))
            {
                ActiveTip(1);
                return;
            }
            ActiveTip(unseenGiftCount, MarkStatus.Green);
        }

        protected override void AddEventListener()
        {
            base.AddEventListener();
            // Lets the gift store trigger the throttled Click, and so Record, by message.
            Messenger.AddListener(nameof(MSG.MSG_GiftStoreMarkClick), Click);
        }

        protected override void RemoveEventListener()
        {
            base.RemoveEventListener();
            Messenger.RemoveListener(nameof(MSG.MSG_GiftStoreMarkClick), Click);
        }
    }
}
