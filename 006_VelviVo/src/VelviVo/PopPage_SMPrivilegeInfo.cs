using System;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// Season pass privilege overview, with fixed description texts and the current season's key
    /// rewards.
    /// </summary>
    public class PopPage_SMPrivilegeInfo : AbstractPage
    {
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }
        private readonly Property<string> _privateTitleProperty = new Property<string>();

        public int SeasonId
        {
            get { return _privateSeasonIdProperty.GetValue(); }
            set { _privateSeasonIdProperty.SetValue(value); }
        }
        private readonly IntProperty _privateSeasonIdProperty = new IntProperty();

        public int AliasType
        {
            get { return _privateAliasTypeProperty.GetValue(); }
            set { _privateAliasTypeProperty.SetValue(value); }
        }
        private readonly IntProperty _privateAliasTypeProperty = new IntProperty();

        public string UserAlias
        {
            get { return _privateUserAliasProperty.GetValue(); }
            set { _privateUserAliasProperty.SetValue(value); }
        }
        private readonly Property<string> _privateUserAliasProperty = new Property<string>();

        public string Des_1
        {
            get { return _privateDes_1Property.GetValue(); }
            set { _privateDes_1Property.SetValue(value); }
        }
        private readonly Property<string> _privateDes_1Property = new Property<string>();

        public string Des_2
        {
            get { return _privateDes_2Property.GetValue(); }
            set { _privateDes_2Property.SetValue(value); }
        }
        private readonly Property<string> _privateDes_2Property = new Property<string>();

        public string Des_3
        {
            get { return _privateDes_3Property.GetValue(); }
            set { _privateDes_3Property.SetValue(value); }
        }
        private readonly Property<string> _privateDes_3Property = new Property<string>();

        public string Des_4
        {
            get { return _privateDes_4Property.GetValue(); }
            set { _privateDes_4Property.SetValue(value); }
        }
        private readonly Property<string> _privateDes_4Property = new Property<string>();

        public string AvatarIcon
        {
            get { return _privateAvatarIconProperty.GetValue(); }
            set { _privateAvatarIconProperty.SetValue(value); }
        }
        private readonly Property<string> _privateAvatarIconProperty = new Property<string>();

        public string Des_5
        {
            get { return _privateDes_5Property.GetValue(); }
            set { _privateDes_5Property.SetValue(value); }
        }
        private readonly Property<string> _privateDes_5Property = new Property<string>();

        public string Des_6
        {
            get { return _privateDes_6Property.GetValue(); }
            set { _privateDes_6Property.SetValue(value); }
        }
        private readonly Property<string> _privateDes_6Property = new Property<string>();

        public string Des_7
        {
            get { return _privateDes_7Property.GetValue(); }
            set { _privateDes_7Property.SetValue(value); }
        }
        private readonly Property<string> _privateDes_7Property = new Property<string>();

        public Collection<SeasonManualAtLeastRewardContext> RewardList
        {
            get { return _privateRewardListProperty;    }
        }
        private readonly Collection<SeasonManualAtLeastRewardContext> _privateRewardListProperty = new Collection<SeasonManualAtLeastRewardContext>();

        SeasonManualCfgData sznManCfg;
        SeasonManualCfgSeason season;

        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("AcePassPrivilege"));

            sznManCfg = CfgDataCollection.GetSeasonManualCfgData();

            UserAlias = LanguageManager.GetValue("AcePassPriovilegeDes_Nickname");
            AliasType = 2;

            double curTs = TimeManager.Inst.ServerTimestamp;
            // Uses the season in effect at server time. If there is none, it falls back to the
            // player's recorded season. season.id is read with no null check, so one of these two
            // lookups has to find a season.
            season = sznManCfg.GetSeasonAtGivenTime(curTs);

            if (season == null)
                season = sznManCfg.GetSeasonById(ProfileMgr.SeasonManualProfile.GetSeasonId());

            SeasonId = season.id;

            // The icon name is built from the season's avatar id, so id 4 gives "RW_Avatar_4".
            AvatarIcon = "RW_Avatar_" + CfgDataCollection.GetSeasonManualOverviewCfgData().GetAvatarId(SeasonId).ToString();
            // The Des slots do not follow key order, for example Des_1 is privilege 3. Keep each
            // slot paired with its key when editing the layout.
            Des_1 = LanguageManager.GetValue("AcePassPrivilege3");
            Des_2 = LanguageManager.GetValue("AcePassPrivilege2");
            Des_3 = LanguageManager.GetValue("AcePassPrivilege4");
            Des_4 = LanguageManager.GetValue("AcePassPrivilege5");
            Des_5 = LanguageManager.GetValue("AcePassPrivilege7");
            Des_6 = LanguageManager.GetValue("AcePassPrivilege1");
            Des_7 = LanguageManager.GetValue("AcePassPrivilege8");

            var rewards = CfgDataCollection.GetSeasonManualOverviewCfgData().GetImportRewards(SeasonId);

            // Cells are reused by index. RemoveMoreoutItem then drops any cells left over from a
            // longer earlier list, so the count matches rewards.
            for (int i = 0; i < rewards.Count; i++)
            {
                var item = rewards[i];
                UIBindingHelper.GetItem(i, RewardList).SetItem(item);
            }
            PageHepler.RemoveMoreoutItem(rewards.Count, RewardList);
        }

        public override void OnBringIn()
        {
            // Subscribed on every show and removed in OnDismiss, so there is one handler per show.
            RewardList.OnItemSelect += OnItemSelect;
        }

        void OnItemSelect(UIBinding.ItemContext item)
        {
            if (item is SeasonManualAtLeastRewardContext context)
            {
                ActivityManager.Inst.ShowOARewardBubble(context.RewardContentItem, BubbleDirection.BottomLeft);
            }
            // Clearing the selection lets the same reward be tapped again.
            RewardList.SelectedItem = null;
        }

        public override void OnDismiss(bool destroyed)
        {
            RewardList.OnItemSelect -= OnItemSelect;
        }

    }
}
