/*
 * Shows the key bonus package: its reward list for the player's medal rank, a reset countdown and
 * a receive button. OnBringIn pops the layout parameters, fills the bindable properties and reward
 * collection from the rank config, and starts a one-second timer. OnDismiss stops that timer and
 * runs the optional onHide callback. OnTapRcv checks reward limits, sends the receive request and,
 * on a successful reply carrying rewards, hides the bubble and shows the reward balance.
 */
using System;
using System.Collections.Generic;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// One row in the reward list; ResId is a plain field, so changing it does not notify the
    /// binding.
    /// </summary>
    public class KeyBonusBubbleRewardItem : ItemContext
    {
        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly Property<string> _privateNameProperty = new Property<string>();
        private readonly Property<string> _privateCntProperty = new Property<string>();
        public string Icon { get => _privateIconProperty.GetValue(); set => _privateIconProperty.SetValue(value); }
        public string Name { get => _privateNameProperty.GetValue(); set => _privateNameProperty.SetValue(value); }
        public string Cnt { get => _privateCntProperty.GetValue(); set => _privateCntProperty.SetValue(value); }
        public string ResId;
    }
    
    public class KeyBonusBubble : AbstractBubble
    {
        private readonly Property<string> _privateInfoProperty = new Property<string>();
        private readonly Property<string> _privateTimeStrProperty = new Property<string>();
        private readonly Property<bool> _privateCntFullProperty = new Property<bool>();
        private readonly Property<bool> _privateCanReceiveProperty = new Property<bool>();
        private readonly Collection<KeyBonusBubbleRewardItem> _privateRewardList = new Collection<KeyBonusBubbleRewardItem>();
        private Action onHide;

        public string Info { get => _privateInfoProperty.GetValue(); set => _privateInfoProperty.SetValue(value); }
        public string TimeStr { get => _privateTimeStrProperty.GetValue(); set => _privateTimeStrProperty.SetValue(value); }
        public bool CntFull { get => _privateCntFullProperty.GetValue(); set => _privateCntFullProperty.SetValue(value); }
        public bool CanReceive { get => _privateCanReceiveProperty.GetValue(); set => _privateCanReceiveProperty.SetValue(value); }
        public Collection<KeyBonusBubbleRewardItem> RewardList => _privateRewardList;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // Direction defaults to LeftDown and the hide callback to null when the caller passed
            // none.
            _direction = Param.TryPopGet("direction", BubbleDirection.LeftDown);
            onHide = Param.TryPopGet<Action>("onHide", null);
            
            Info = LanguageManager.GetValue("KeyChest_Tip");
            CntFull = ProfileMgr.KeyBonusPkgProfile.IsCntFull();
            CanReceive = ProfileMgr.KeyBonusPkgProfile.HasRewardCanReceive();
            
            // The rank is looked up from the player's medal count and then picks the rank's config
            // item, so both lookups use the same table.
            int rank = CfgDataCollection.GetRankEtcCfgData().GetRank(UserProfile.Inst.Medal);
            RankEtcCfgItem item = CfgDataCollection.GetRankEtcCfgData().GetRankEtcCfgItem(rank);
            int idx = 0;
            foreach (var reward in item.KeyBoundsRwd)
            {
                // The airbase tech point reward is hidden unless the airbase season is ongoing and
                // the airbase is unlocked; for example, when the season is not ongoing it is
                // skipped and idx is not advanced.
                if (reward.resId == "AirBaseTechPoint"
                    && (ProfileMgr.AirbaseSeasonProfile.CheckSeasonState(out var level) != AirBaseSeasonState.OngoIng
                    || !GameFuncMgr.IsAirbaseUnlock()))
                {
                    continue;
                }
                // idx counts only the rewards actually shown, so row slots stay contiguous even
                // when a reward is skipped.
                var rewardItem = UIBindingHelper.GetItem(idx++, RewardList);
                rewardItem.Name = LocalizeUtils.GetRewardResName(reward);
                rewardItem.Cnt = $"x{reward.amount}";
                rewardItem.Icon = UIDataUtils.GetRewardIcon(reward.resId);
                rewardItem.ResId = reward.resId;
            }

            // Trims the collection to the idx rows filled now: if a previous showing had 4 rows
            // and only 3 are filled this time, the fourth is removed.
            PageHepler.RemoveMoreoutItem(idx, RewardList);

            // A zero delay fills TimeStr right away, then it refreshes every second.
            InvokeRepeating(nameof(KeyBonusTime), 0f, 1f);
        }
        
        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke(nameof(KeyBonusTime));
            onHide?.Invoke();
        }

        void KeyBonusTime()
        {
            // Once ResetInTime goes negative the timer stops and TimeStr keeps its last shown
            // text.
            if(ProfileMgr.KeyBonusPkgProfile.ResetInTime >= 0)
            {
                TimeStr = TimeFormatter.FormatTime(ProfileMgr.KeyBonusPkgProfile.ResetInTime);
            }
            else
            {
                CancelInvoke(nameof(KeyBonusTime));
            }
        }
        
        public void OnTapRcv()
        {
            // The profile is checked again here, because the bound CanReceive value was set when
            // the bubble opened and may now be out of date.
            if (!ProfileMgr.KeyBonusPkgProfile.HasRewardCanReceive())
            {
                return;
            }

            int rank = CfgDataCollection.GetRankEtcCfgData().GetRank(UserProfile.Inst.Medal);
            // The limit check is given the full config reward list, including a tech point reward
            // that the display may have skipped.
            PageHepler.CheckExceedBeforeAdds(CfgDataCollection.GetRankEtcCfgData().GetRankEtcCfgItem(rank).KeyBoundsRwd,
                () =>
                {
                    ProfileMgr.KeyBonusPkgProfile.RecieveBonus().OnRequestSuccess(t =>
                    {
                        // Only a successful reply containing the reward key hides the bubble and
                        // shows rewards; any other reply leaves the bubble as is.
                        if (t.Success && t.ContainsKey("__KeyBonusRwd"))
                        {
                            Hide(true);
                            // CanReceive is re-read after the receive so the button state matches
                            // the updated profile.
                            CanReceive = ProfileMgr.KeyBonusPkgProfile.HasRewardCanReceive();
                            List<RewardContentItem> rewards = CfgDataUtils.ParseRewardList(t["__KeyBonusRwd"].ToString());
                            GA.GameAnalysis.GA_KeyBonusReward(rewards);
                            PageHepler.Workflow_ShowRewardBalance(rewards);
                        }
                    });
                }, ResAddType.Receive, false);
        }
    }
}
