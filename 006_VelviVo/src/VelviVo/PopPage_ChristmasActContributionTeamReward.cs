/*
 * Team reward popup that lists the score tiers of the holiday activity. OnCreate caches the
 * activity config. Each showing sets the title and fills the rows, then keeps them current through
 * the UserProfileUpdate message and a one-second activity check, and OnDismiss removes both.
 * Refresh pushes every configured tier into a ChristmasActContributionTeamRewardItem, which works
 * out its own progress and claim state. It then updates the team flag and the team and personal
 * scores.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PopPage_ChristmasActContributionTeamReward : AbstractPage
    {
        private ChristmasActCfgData _cfgData;

        public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value); } }

        public bool HasTeam { get { return _privateHasTeamProperty.GetValue(); } set { _privateHasTeamProperty.SetValue(value); } }

        public int TeamScore { get { return _privateTeamScoreProperty.GetValue(); } set { _privateTeamScoreProperty.SetValue(value); } }

        public int MyScore { get { return _privateMyScoreProperty.GetValue(); } set { _privateMyScoreProperty.SetValue(value); } }
        public Collection<ChristmasActContributionTeamRewardItem> RewardList => _privateRewardList;



        public override void OnCreate()
        {
            _cfgData = CfgDataCollection.GetChristmasActCfgData();
        }

        public override void OnBringIn()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("TeamRewards"));
            Refresh();
            InvokeRepeating("RefreshPerSec", 0f, 1f);
            // The listener is added after the first Refresh. It is matched by the RemoveListener
            // in OnDismiss, without which Refresh would keep running after the page closes.
            Messenger.AddListener("UserProfileUpdate", Refresh);
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            CancelInvoke();
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
        }

        void Refresh()
        {
            // After the activity ends, Refresh leaves the rows as they are, and RefreshPerSec
            // closes the page in that case.
            if (!CfgDataCollection.GetChristmasActCfgData().IsActive())
                return;

            List<ChristmasActContributionTeamRewardItemData> rewardItems = _cfgData.ContributionTeamRewards;
            for (int i = 0; i < rewardItems.Count; ++i)
            {
                var rewardData = rewardItems[i];
                // Each row recomputes its state and progress from the profiles on every refresh,
                // so a profile update also updates the claim buttons.
                var item = UIBindingHelper.GetItem<ChristmasActContributionTeamRewardItem>(i, RewardList);
                item.SetData(rewardData);
            }

            // HasTeam is read again on each refresh, so joining or leaving a team shows after the
            // next profile update.
            HasTeam = UserProfile.Inst.InTeam;
            TeamScore = ProfileMgr.TeamProfile.ChristmasScore;
            MyScore = ProfileMgr.ChristmasActProfile.ContributionScore;
        }

        private void RefreshPerSec()
        {
            if (!CfgDataCollection.GetChristmasActCfgData().IsActive())
            {
                Hide(true);
                MonoSingletonAC<TipsMgr>.Inst.Create("ActivityEnds");
            }
        }

        void OnTapScore()
        {
            // Shows the reward of the first contribution task, so ContributionTasks must hold at
            // least one entry.
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(_cfgData.ContributionTasks[0].Reward, BubbleDirection.Right);
        }

        readonly Property<string> _privateTitleProperty = new Property<string>();
        readonly Property<bool> _privateHasTeamProperty = new Property<bool>();
        readonly Property<int> _privateTeamScoreProperty = new Property<int>();
        readonly Property<int> _privateMyScoreProperty = new Property<int>();
        readonly Collection<ChristmasActContributionTeamRewardItem> _privateRewardList = new Collection<ChristmasActContributionTeamRewardItem>();
    }
}
