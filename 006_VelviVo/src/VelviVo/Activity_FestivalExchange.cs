/*
 * Shows the festival exchange page: one row per voucher of the period active now, each listing
 * required items with owned counts, rewards, and an exchange state. The full build runs only when
 * the active period id differs from the cached _lastId. Profile updates re-evaluate only the
 * states of the rows already built, through RefreshState and GetState.
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class Activity_FestivalExchange : AbstractPage
    {
        private readonly Property<string> _privateTimeProperty = new Property<string>();

        [Binding("Activity_FestivalExchange", "time")]
        public string Time
        {
            get { return _privateTimeProperty.GetValue(); }
            set { _privateTimeProperty.SetValue(value); }
        }

        private readonly Property<string> _privateDesProperty = new Property<string>();

        [Binding("Activity_FestivalExchange", "des")]
        public string Des
        {
            get { return _privateDesProperty.GetValue(); }
            set { _privateDesProperty.SetValue(value); }
        }

        private readonly Collection<FestivalExchangeModel> _privateTargetList = new Collection<FestivalExchangeModel>();

        [Binding("Activity_FestivalExchange", "targetList")]
        public Collection<FestivalExchangeModel> TargetList
        {
            get { return _privateTargetList; }
        }
        /// <summary>
        /// Id of the period the rows were last built from; RefreshState looks up the period by this
        /// id.
        /// </summary>
        int _lastId;

        public override void OnCreate()
        {

        }

        public override void OnBringIn()
        {
            Refresh();
            // Only RefreshState listens to profile updates, since an update changes owned counts
            // and exchange times but not the row layout.
            Messenger.AddListener("UserProfileUpdate", RefreshState);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", RefreshState);
            base.OnDismiss(destroyed);
        }

        void Refresh()
        {
            // GetActivePeriod resolves the period for ActivityManager.Now; with no active period
            // the existing rows are left unchanged.
            var period = CfgDataCollection.GetFestivalExchangeCfgData().GetActivePeriod(ActivityManager.Now);
            if (period != null)
            {
                if (_lastId != period.id)
                {
                    Time = ActivityManager.Inst.GetActivityTime(ActivityType.FestivalExchange);
                    Des = LocalizeUtils.GetActivityDes(period.tag);
                    var voucherList = period.voucherList;
                    var itemCount = voucherList.Count;
                    for (int i = 0; i < itemCount; i++)
                    {
                        // Row models are fetched by index and the lists are trimmed to the new
                        // counts afterwards, so rows left over from a longer previous period are
                        // removed.
                        var model = UIBindingHelper.GetItem<FestivalExchangeModel>(i, TargetList);
                        var voucher = voucherList[i];
                        model.VoucherId = voucher.voucherId;
                        var collections = voucher.fromRes;
                        var collectionCount = collections.Count;
                        for (var j = 0; j < collectionCount; j++)
                        {
                            GetExchangeItem(collections[j], UIBindingHelper.GetItem<ActivityRewardModel>(j, model.CollectList));
                        }
                        PageHepler.RemoveMoreoutItem(collectionCount, model.CollectList);

                        ActivityManager.Inst.GetActivityRewardModel(voucher.toRes, model.RewardList);
                        GetState(model, voucher);
                    }

                    PageHepler.RemoveMoreoutItem(itemCount, TargetList);
                    _lastId = period.id;
                }
                else
                {
                    // Same period as before, so only owned counts and states are updated.
                    RefreshState();
                }
            }
        }

        void RefreshState()
        {
            var period = CfgDataCollection.GetFestivalExchangeCfgData().GetPeriod(_lastId);
            if (period != null)
            {
                var voucherList = period.voucherList;
                // Rows were built from this period's voucherList in the same order, so index i
                // refers to the same voucher in both.
                for (int i = 0; i < TargetList.Count; i++)
                {
                    var model = TargetList.GetItem(i);
                    var voucher = voucherList[i];
                    GetState(model, voucher);
                }
            }
        }

        void GetExchangeItem(RewardContentItem rewardItem, ActivityRewardModel model)
        {
            model.Icon = UIDataUtils.GetRewardIcon(rewardItem);
            // The resource key is k1, a '-' and k2. For example, 3 owned of 10 needed shows
            // "3/10".
            var count = ProfileMgr.MiscResProfile.GetResAmount(rewardItem.k1 + '-' + rewardItem.k2);
            model.Amount = string.Format("{0}/{1}", count, rewardItem.amount);
            model.rewardItem = rewardItem;
        }

        /// <summary>
        /// Sets a row's state: 2 when the exchange limit is reached, 1 when every required resource
        /// is enough, 0 otherwise. It also refreshes the owned/needed text of each requirement.
        /// </summary>
        void GetState(FestivalExchangeModel model, FestivalExchangeVoucher item)
        {
            var coll_count = model.CollectList.Count;
            for (var j = 0; j < coll_count; j++)
            {
                var coll = model.CollectList.GetItem(j);
                if (coll.rewardItem != null)
                {
                    var own = ProfileMgr.MiscResProfile.GetResAmount(coll.rewardItem.k1 + '-' + coll.rewardItem.k2);
                    var need = coll.rewardItem.amount;
                    coll.Amount = string.Format("{0}/{1}", own, need);
                }
            }
            var times = ProfileMgr.FestivalExchangeProfile.GetExchangeTimes(item.voucherId);
            // Clamping keeps the tip and progress within 0..max even if the profile count is
            // outside that range.
            times = Mathf.Clamp(times, 0, item.maxExchangeTimes);
            model.Tip = LanguageManager.GetValue("CanExchangeTip", times, item.maxExchangeTimes);
            // A maxExchangeTimes of 0 also lands here, because the clamped times is 0, so the
            // division below never divides by zero.
            if (times >= item.maxExchangeTimes)
            {
                model.State = 2;
                model.Progress = 1;
                model.ProgressStr = item.maxExchangeTimes + "/" + item.maxExchangeTimes;
                return;
            }
            var resEug = true;
            // Stops at the first requirement that isn't enough; one short resource makes the row
            // state 0.
            foreach (var item2 in item.fromRes)
            {
                var need = item2.amount;
                var has = ProfileMgr.MiscResProfile.IsResEnough(item2.k1 + '-' + item2.k2, need);
                if (!has)
                {
                    resEug = false;
                    break;
                }
            }
            if (resEug)
            {
                model.State = 1;
            }
            else
            {
                model.State = 0;
            }
            // For example, 1 exchange out of 3 gives a progress of about 0.333 and the text "1/3".
            model.Progress = Mathf.Clamp01(times / (float)item.maxExchangeTimes);
            model.ProgressStr = times + "/" + item.maxExchangeTimes;
        }
    }
}
