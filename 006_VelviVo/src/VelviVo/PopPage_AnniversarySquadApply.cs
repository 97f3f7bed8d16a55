/*
 * Pop-up that lists pending squad applications from the profile, one row per applicant. The list
 * is redrawn whenever "MSG_AnniversarySquad" is broadcast while the page is shown. OnBringIn sets
 * the title, draws once and subscribes; OnDismiss unsubscribes.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class PopPage_AnniversarySquadApply: AbstractPage
    {
        #region binding
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        /// <summary>
        /// False when the profile holds no applications.
        /// </summary>
        public bool HasData
        {
            get { return _privateHasDataProperty.GetValue(); }
            set { _privateHasDataProperty.SetValue(value); }
        }

        public UIBinding.Collection<AnniversarySquadApplyItem> ApplyList
        {
            get { return _privateApplyList; }
        }

        private readonly UIBinding.Property<string>        _privateTitleProperty = 
            new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool>        _privateHasDataProperty = 
            new UIBinding.Property<bool>();
        private readonly UIBinding.Collection<AnniversarySquadApplyItem>    _privateApplyList = 
            new UIBinding.Collection<AnniversarySquadApplyItem>();
        #endregion
        
        public override void OnCreate()
        {
        }
        
        public override void OnBringIn()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("ApplicationList"));
            DisplayApplyList();
            Messenger.AddListener("MSG_AnniversarySquad", DisplayApplyList);
        }
        
        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("MSG_AnniversarySquad", DisplayApplyList);
        }
        
        private void DisplayApplyList()
        {
            var list = ProfileMgr.AnniversarySquadProfile.ApplyList;
            HasData = list.Count > 0;
            // Rows are fetched by index; rows past a shorter list are removed after the loop.
            for (int i = 0; i < list.Count; i++)
            {
                var item = ApplyList.GetItem(i);
                var data = list[i];
                item.Avatar = UIDataUtils.GetAvatarSprite(data.avatar);
                item.Name = data.name;
                // Converts experience to whole levels by integer division: exp 250 with ExpPerLv
                // 100 gives 2.
                item.Level = data.exp / CfgDataCollection.GetAnniversaryManualCfgData().ExpPerLv;
                // Stored on the row so its agree and refuse taps know which applicant to answer.
                item.JoinPlayerId = data.userId;
            }
            ApplyList.RemoveMoreoutItem(list.Count);
        }

        protected override void OnTapClose()
        {
            Hide(true);
        }
    }
}
