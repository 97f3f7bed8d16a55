using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// Lists the team's gifts in a popup and refreshes their timers once per second. While the
    /// component is enabled, it listens for "TeamProfileUpdate" and rebuilds the list, and
    /// OnBringIn rebuilds it as well. The Unity Update method uses Time.time to limit calls to
    /// UpdatePerSec to one after each second has passed.
    /// </summary>
    public class PopPage_TeamGiftDetail : AbstractPage
    {
        readonly Property<string> _privateTitleProperty = new Property<string>();
        
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }
        
        private readonly Collection<GiftModel> _privateGiftList = new Collection<GiftModel>();
        public Collection<GiftModel> GiftList => _privateGiftList;

        /// <summary>
        /// Stores the Time.time of the last per-second tick; it starts at 0, so the first tick
        /// comes once the game clock passes one second.
        /// </summary>
        float _lastUpdateTime;
        
        private void OnEnable()
        {
            Messenger.AddListener("TeamProfileUpdate", UpdateGiftList);
        }
        
        private void OnDisable()
        {
            Messenger.RemoveListener("TeamProfileUpdate", UpdateGiftList);
        }

        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("TeamGiftTitle"));
        }

        public override void OnBringIn()
        {
            UpdateGiftList();
        }

        private void Update()
        {
            // Example: with the last tick at 2.1 and Time.time now 3.2, the gap of 1.1 is more
            // than 1, so a tick runs and the stored time becomes 3.2.
            if (Time.time - _lastUpdateTime > 1f)
            {
                _lastUpdateTime = Time.time;
                UpdatePerSec();
            }
        }

        void UpdateGiftList()
        {
            var array = ProfileMgr.TeamProfile.GetTeamGifts();
            int i;
            for (i = 0; i < array.Count; i++)
            {
                UIBindingHelper.GetItem<GiftModel>(i, GiftList).SetUp(array[i]);
            }

            // Goes on from where the first loop stopped to hide leftover rows, e.g. with 5 rows
            // and 3 gifts, rows 3 and 4 are hidden.
            for (; i < GiftList.Count; i ++)
            {
                GiftList.GetItem(i).Visible = false;
            }
        }
        
        void UpdatePerSec()
        {
            var array = ProfileMgr.TeamProfile.GetTeamGifts();
            for (int i = 0; i < array.Count; i++)
            {
                // Gifts without a row yet are skipped, so the per-second tick never adds rows;
                // only UpdateGiftList adds them.
                if (GiftList.Count > i)
                {
                    UIBindingHelper.GetItem<GiftModel>(i, GiftList).UpdatePerSec();
                }
            }
        }
        
    }
}
