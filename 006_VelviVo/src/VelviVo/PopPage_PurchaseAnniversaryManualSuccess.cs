/*
 * The reward popup shown after the anniversary manual is bought. Each
 * AnniversaryManualPurchaseSuccItem holds an icon, a reward type, an amount and its config entry,
 * and a click shows a reward bubble for that entry. OnBringIn fills RewardList from the
 * anniversary manual config: the special rewards first, in reverse config order, then the summed
 * rewards. A single running index makes the second group follow the first. Silence is then set to
 * true.
 */
using Dravinix;
using Dravinix.CfgData;
using UnityEngine;

namespace VelviVo
{
    /// <summary>
    /// 购买周年纪念册成功后获取奖励弹窗
    /// </summary>
    public class AnniversaryManualPurchaseSuccItem : UIBinding.ItemContext
    {
        private readonly UIBinding.Property<string>
            _privateIconProperty = new UIBinding.Property<string>();

        public string Icon
        {
            get => _privateIconProperty.GetValue();
            set => _privateIconProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string>
            _privateRawIconProperty = new UIBinding.Property<string>();

        public string RawIcon
        {
            get => _privateRawIconProperty.GetValue();
            set => _privateRawIconProperty.SetValue(value);
        }

        private readonly UIBinding.Property<int>
            _privateRwdTypeProperty = new UIBinding.Property<int>();

        public int RwdType
        {
            get => _privateRwdTypeProperty.GetValue();
            set => _privateRwdTypeProperty.SetValue(value);
        }

        private readonly UIBinding.Property<int>
            _privateAmountProperty = new UIBinding.Property<int>();

        public int Amount
        {
            get => _privateAmountProperty.GetValue();
            set => _privateAmountProperty.SetValue(value);
        }

        /// <summary>
        /// This is the config entry that Click passes to the reward bubble; OnBringIn sets it for
        /// every row.
        /// </summary>
        public RewardContentItem Res;

        private void Click()
        {
            // Entries whose k1 is "BX" get a centered bubble; all others open to the left.
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(Res, Res.k1 == "BX" ? BubbleDirection.MIDDLE : BubbleDirection.LEFT);
        }
    }
    
    public class PopPage_PurchaseAnniversaryManualSuccess : AbstractPage
    {
        private readonly UIBinding.Collection<AnniversaryManualPurchaseSuccItem>
            _privateRewardList =
                new UIBinding.Collection<AnniversaryManualPurchaseSuccItem>();

        public UIBinding.Collection<AnniversaryManualPurchaseSuccItem> RewardList =>
            _privateRewardList;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            int count = 0;
            int len = CfgDataCollection.GetAnniversaryManualCfgData().SpecielRewardList.Count;
            // Iterates backwards, so the last configured special reward becomes row 0.
            for (int i = len - 1; i >= 0; i--)
            {
                // count++ gives consecutive indexes that carry on into the summed-reward loop
                // below.
                AnniversaryManualPurchaseSuccItem item = UIBinding.UIBindingHelper.GetItem<AnniversaryManualPurchaseSuccItem>(count++, RewardList);
                RewardContentItem res =
                    CfgDataCollection.GetAnniversaryManualCfgData().SpecielRewardList[i];
                // "FJ" entries set RawIcon and RwdType 1; other special rewards set Icon and
                // RwdType 2; summed rewards use RwdType 0. Only one of the two icon properties is
                // written per row.
                bool raw = res.k1 == "FJ";
                if (raw)
                {
                    item.RawIcon = UIDataUtils.GetRewardIcon(res);
                }
                else
                {
                    item.Icon = UIDataUtils.GetRewardIcon(res);
                }
                item.RwdType = raw ? 1 : 2;
                item.Amount = res.amount;
                item.Res = res;
            }

            foreach (var reward in CfgDataCollection.GetAnniversaryManualCfgData().RewardSumDict)
            {
                AnniversaryManualPurchaseSuccItem item = UIBinding.UIBindingHelper.GetItem<AnniversaryManualPurchaseSuccItem>(count++, RewardList);
                item.Icon = UIDataUtils.GetRewardIcon(reward.Value);
                item.RwdType = 0;
                item.Amount = reward.Value.amount;
                item.Res = reward.Value;
            }

            // Set to true on every opening; nothing in this class sets it back to false.
            Silence = true;
        }

        readonly UIBinding.Property<bool>
            _privateSilenceProperty = new UIBinding.Property<bool>();

        public bool Silence
        {
            get => _privateSilenceProperty.GetValue();
            set => _privateSilenceProperty.SetValue(value);
        }

        private void OnTapConfirm()
        {
            Hide(true);
        }
    }
}
