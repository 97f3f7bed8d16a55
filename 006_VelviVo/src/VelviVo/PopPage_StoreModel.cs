/*
 * Model behind the store's four tabs. It maps a tab index to a tab page name, labels the buttons,
 * swaps the currency bar for each tab and opens the newest IAP chest. SetPageIndex stores Index
 * and shows the matching page. The page class calls it together with RefreshPageTab, so the tab
 * and the currency bar stay in step.
 */
using System;
using System.Collections.Generic;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class PopPage_StoreModel : PopPageModel3
    {
        /// <summary>
        /// The sub-page target last passed to the public SetPageIndex. PopPage_Store reuses it when
        /// the page is returned to.
        /// </summary>
        public int toPage;

        /// <summary>
        /// Slot 0 holds an empty name, so button numbers 1 to 4 index this list directly. An index
        /// outside 0 to 4 makes the List indexer throw.
        /// </summary>
        private readonly List<string> _tapPageName = new List<string>() { "", "Store_Discount", "Store_GiftBag", "Store_Senior", "Store_Exchange" };

        public PopPage_StoreModel(AbstractPage basePage) : base(basePage)
        {
            Button1Text = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("Discount"));
            Button2Text = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("GiftBag"));
            Button3Text = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("Privilege"));
            Button4Text = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("Exchange"));
        }

        public readonly UIBinding.Property<string> _privateButton4TextProperty = new UIBinding.Property<string>();
        public string Button4Text
        {
            get => _privateButton4TextProperty.GetValue();
            set => _privateButton4TextProperty.SetValue(value);
        }

        public override void ClickButton(params object[] index)
        {
            var in2 = Convert.ToInt32(index[0]);
            // With one argument, this call binds to the private SetPageIndex(int) overload, so
            // toPage keeps its old value.
            SetPageIndex(in2);
            UnitsAudioHelper.PlayUIClip("BtnClip01", false);
            RefreshPageTab(in2);
        }

        public void RefreshPageTab(int pageIndex)
        {
            // Tab 4 adds HonorCoin ahead of gold and diamond in the currency bar.
            if (pageIndex == 4)//兑换页面
            {
                PageHepler.Init(EconomyList, new[] { "HonorCoin", "gold", "diamond" });
            }
            else
            {
                PageHepler.Init(EconomyList, new[] { "gold", "diamond" });
            }
        }

        private void SetPageIndex(int pageIndex)
        {
            Index = pageIndex;
            Page.ShowTabPage(_tapPageName[Index], null);
        }

        protected override void OnTapClose()
        {
            PageMgr.ReturnPage();
        }

        public void SetPageIndex(int pageIndex, int _toPage = -1)
        {
            Index = pageIndex;
            toPage = _toPage;
            // A toPage other than -1 is forwarded to the tab page as its "To" param.
            if (toPage != -1)
            {
                Page.ShowTabPage(_tapPageName[Index], PageParam.Hash("To", toPage));
            }
            else
            {
                Page.ShowTabPage(_tapPageName[Index], null);
            }
        }

        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        private readonly UIBinding.BoolProperty _privateIsLockProperty = new UIBinding.BoolProperty();
        public bool IsLock
        {
            get => _privateIsLockProperty.GetValue();
            set => _privateIsLockProperty.SetValue(value);
        }

        /// <summary>
        /// 打开礼包
        /// </summary>
        public void OnTapOpenIAPChest()
        {
            var chests = ProfileMgr.IAPRecordProfile.GetAllChestData();
            if (chests.Count == 0)
            {
                return;
            }
            // Only the last chest in the list is opened per tap. OpenChest for that id is passed
            // in as the workflow's callback.
            var chestId = chests[chests.Count - 1].ChestId;
            PageHepler.Workflow_OpenChestReward(chestId, () =>
            {
                ProfileMgr.IAPRecordProfile.OpenChest(chestId);
            });
        }

        private readonly UIBinding.BoolProperty _privateIAPChestButtonVisibleProperty = new UIBinding.BoolProperty();
        public bool IAPChestButtonVisible
        {
            get => _privateIAPChestButtonVisibleProperty.GetValue();
            set => _privateIAPChestButtonVisibleProperty.SetValue(value);
        }

        private readonly UIBinding.Collection<EconomyModel> _privateEconomyList = new UIBinding.Collection<EconomyModel>();
        public UIBinding.Collection<EconomyModel> EconomyList => _privateEconomyList;
    }
}
