/*
 * Task popup with tabs for the tree tasks. OnTapBtn takes the tab index from the button argument,
 * stores it in ActiveIndex and rebuilds the list. Refresh reads that index, so ActiveIndex must be
 * set first. Showing the page opens tab 0 and subscribes Refresh to UserProfileUpdate, so progress
 * and states update while it is open, and OnDismiss unsubscribes.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PopPage_ChristmasActTreeTask : AbstractPage
    {
        private ChristmasActCfgData _cfgData;

        public bool BackVisible { get { return _privateBackVisibleProperty.GetValue(); } set { _privateBackVisibleProperty.SetValue(value); } }

        public string BtnText1 { get { return _privateBtnText1Property.GetValue(); } set { _privateBtnText1Property.SetValue(value); } }

        public string BtnText2 { get { return _privateBtnText2Property.GetValue(); } set { _privateBtnText2Property.SetValue(value); } }

        public string BtnText3 { get { return _privateBtnText3Property.GetValue(); } set { _privateBtnText3Property.SetValue(value); } }

        public int ActiveIndex { get { return _privateActiveIndexProperty.GetValue(); } set { _privateActiveIndexProperty.SetValue(value); } }
        public Collection<ChristmasActTreeTaskItem> RewardList => _privateRewardList;

        public override void OnCreate()
        {
            BtnText1 = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("DailyTaskTitle"));
            BtnText2 = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("CumulativeTasks"));

            BackVisible = false;
            _cfgData = CfgDataCollection.GetChristmasActCfgData();
        }

        public override void OnBringIn()
        {
            // Passes the int 0 as the tab argument, taking the same path as a button tap.
            OnTapBtn(0);
            Messenger.AddListener("UserProfileUpdate", Refresh);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
        }

        void OnTapBtn(params object[] args)
        {
            // The argument is parsed from its string form, so both an int and a string such as "1"
            // work, while anything non-numeric makes int.Parse throw.
            int type = int.Parse(args[0].ToString());
            ActiveIndex = type;

            Refresh();
        }

        void Refresh()
        {
            // TreeTasks is indexed by the tab index plus one, so tab 0 reads entry 1 and tab 1
            // reads entry 2.
            List<ChristmasActTreeTaskItemData> items = _cfgData.TreeTasks[ActiveIndex + 1];
            // Rows are reused by index. Extra rows from a longer tab are removed after the loop.
            for (int i = 0; i < items.Count; ++i)
            {
                var data = items[i];
                var item = RewardList.GetOrAddItem(i);
                // Each row reads its own state and progress from the profile, so calling Refresh
                // again updates the rows in place.
                item.SetUp(data);
            }
            PageHepler.RemoveMoreoutItem(items.Count, RewardList);
        }

        readonly Property<bool> _privateBackVisibleProperty = new Property<bool>();
        readonly Property<string> _privateBtnText1Property = new Property<string>();
        readonly Property<string> _privateBtnText2Property = new Property<string>();
        readonly Property<string> _privateBtnText3Property = new Property<string>();
        readonly Property<int> _privateActiveIndexProperty = new Property<int>();
        readonly Collection<ChristmasActTreeTaskItem> _privateRewardList = new Collection<ChristmasActTreeTaskItem>();
    }
}
