/*
 * Fills a friend-help popup on each bring-in with an upper-cased localized title and three
 * rule-tip collections. Each collection is built by RuleTipsFactory from its own message key,
 * covering adding friends, daily gift sending and the blacklist. The view reads the collections
 * through the public getters, and nothing else in this page changes them.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Dravinix;

namespace VelviVo
{
    public class PopPage_FriendTipsHelper : AbstractPage
    {

        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly Collection<RuleTips> _privateAddFriendDes = new Collection<RuleTips>();
        private readonly Collection<RuleTips> _privateDailyGiftSendDes = new Collection<RuleTips>();
        private readonly Collection<RuleTips> _privateBlacklistDes = new Collection<RuleTips>();

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }
        public Collection<RuleTips> AddFriendDes
        {
            get { return _privateAddFriendDes; }
        }
        public Collection<RuleTips> DailyGiftSendDes
        {
            get { return _privateDailyGiftSendDes; }
        }
        public Collection<RuleTips> BlacklistDes
        {
            get { return _privateBlacklistDes; }
        }

        public override void OnCreate()
        {
        }
        public override void OnBringIn()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("FriendIntroTitle"));
            RuleTipsFactory.InitRules(AddFriendDes, "AddFriendRuleMsg");
            RuleTipsFactory.InitRules(DailyGiftSendDes, "DailyGiftSendRuleMsg");
            RuleTipsFactory.InitRules(BlacklistDes, "BlacklistRuleMsg");
        }

    }
}
