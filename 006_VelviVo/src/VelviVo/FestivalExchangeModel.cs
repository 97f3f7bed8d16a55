/*
 * Holds the bound data for one festival exchange row: tip, state, progress, required items and
 * rewards. Its tap handler acts on State: 1 asks for confirmation before exchanging VoucherId, 0
 * shows a not-enough-items tip, and other values do nothing. Activity_FestivalExchange fills and
 * updates these fields.
 */
using System;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class FestivalExchangeModel : ItemContext
    {
        /// <summary>
        /// Voucher sent with the exchange request; Activity_FestivalExchange sets it when it builds
        /// the row.
        /// </summary>
        public int VoucherId;
        private readonly Property<string> _privateTipProperty = new Property<string>();

        [Binding("FestivalExchangeModel", "tip")]
        public string Tip
        {
            get { return _privateTipProperty.GetValue(); }
            set { _privateTipProperty.SetValue(value); }
        }

        private readonly IntProperty _privateStateProperty = new IntProperty();

        /// <summary>
        /// Set by Activity_FestivalExchange: 0 means the requirements aren't met, 1 means
        /// exchangeable, 2 means the limit is reached.
        /// </summary>
        [Binding("FestivalExchangeModel", "state")]
        public int State
        {
            get { return _privateStateProperty.GetValue(); }
            set { _privateStateProperty.SetValue(value); }
        }

        private readonly FloatProperty _privateProgressProperty = new FloatProperty();

        [Binding("FestivalExchangeModel", "progress")]
        public float Progress
        {
            get { return _privateProgressProperty.GetValue(); }
            set { _privateProgressProperty.SetValue(value); }
        }

        private readonly Property<string> _privateProgressStrProperty = new Property<string>();

        [Binding("FestivalExchangeModel", "progressStr")]
        public string ProgressStr
        {
            get { return _privateProgressStrProperty.GetValue(); }
            set { _privateProgressStrProperty.SetValue(value); }
        }

        private readonly Collection<ActivityRewardModel> _privateCollectList = new Collection<ActivityRewardModel>();

        [Binding("FestivalExchangeModel", "collectList")]
        public Collection<ActivityRewardModel> CollectList
        {
            get { return _privateCollectList; }
        }

        private readonly Collection<ActivityRewardModel> _privateRewardList = new Collection<ActivityRewardModel>();

        [Binding("FestivalExchangeModel", "rewardList")]
        public Collection<ActivityRewardModel> RewardList
        {
            get { return _privateRewardList; }
        }

        public void OnTapBtn()
        {
            if (State == 1)
            {
                // Only the first reward supplies the name in the message and the resource checked
                // for exceeding the limit.
                var item = RewardList.GetItem(0);
                var name = LocalizeUtils.GetRewardResName(item.rewardItem);

                var title = LanguageManager.GetValue("ConfirmExchange");
                var msg = LanguageManager.GetValue("ConfirmExchangeTip", name);
                
                Action onConfirm = () =>
                {
                    // The exchange request is sent only through CheckExceedBeforeAdd's callback,
                    // after the capacity check for adding the reward amount.
                    PageHepler.CheckExceedBeforeAdd(item.rewardItem.resId, item.rewardItem.amount, () =>
                    {
                        ProfileMgr.FestivalExchangeProfile.FestivalExchange(VoucherId);
                    },ResAddType.Exchange);
                };
                DialogPage.Show(title, msg, string.Empty, "Cancel", null, "Confirm", onConfirm, true, true, null, "H_BTN_Red_S");
            }
            else if (State == 0)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("NotEnoughItems"), UnityEngine.Color.red);
            }
        }

        public FestivalExchangeModel()
        {
        }
    }
}
