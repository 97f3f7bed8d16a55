/*
 * Hosts the store's tabbed pages and chooses which tab to open. OnBringIn subscribes the
 * chest-button and currency refreshes to "UserProfileUpdate", and OnDismiss removes them again.
 * OnRefresh then picks a tab through JumpToSubPage and passes it to the model's SetPageIndex and
 * RefreshPageTab. Reading IsShopLock changes the model, so each check also applies the locked
 * view.
 */
using UIBinding;
using UIMark;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PopPage_Store : AbstractPage<PopPage_StoreModel>
    {
        public override void OnBringIn()
        {
            Messenger.AddListener("UserProfileUpdate", RefreshIAPChestButton);
            Messenger.AddListener("UserProfileUpdate", RefreshEconomy);
            UnitsAudioHelper.SetGarageEnvVolumeScale(0.0f);
            // Index is only checked here, not consumed; JumpToSubPage pops it later. On a plain
            // first entry, ClickButton(1) opens tab 1, and OnRefresh may then switch to the tab
            // that JumpToSubPage picks.
            if (IsReturning || Param.ContainsKey("Index"))
            {
                // 返回来的时候 不做 任何事情
                // 有值传入的时候，直接跳入 子 页面
            }
            else
            {
                // 直接进入的时候，显示 第一个 子页面
                StandardModel.ClickButton(1);
            }
            RefreshEconomy();
            // When the shop is locked, the lock page stays shown and no tab or camera change
            // happens.
            if (IsShopLock)
            {
                return;
            }
            OnRefresh();
            if (MonoSingleton<Han>.Exist())
            {
                MonoSingleton<Han>.Inst.Active3DCamera(false);
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            Messenger.RemoveListener("UserProfileUpdate", RefreshIAPChestButton);
            Messenger.RemoveListener("UserProfileUpdate", RefreshEconomy);
        }

        private void RefreshEconomy()
        {
            for (int i = 0; i < StandardModel.EconomyList.Count; i++)
            {
                var model = StandardModel.EconomyList.GetItem(i);
                model.RefreshVal(null);
            }
        }

        public static void SaveShowPlaneCode(string planeCode)
        {
            SGData.Put("@ShowPlaneCode", planeCode, SGData.DataScope.Scene);
            if (MonoSingletonAC<MarkStorage>.Exist())
            {
                MonoSingletonAC<MarkStorage>.Inst.MultipleUseSet(planeCode);
            }
        }

        private void RefreshIAPChestButton()
        {
            var chests = ProfileMgr.IAPRecordProfile.GetAllChestData();
            StandardModel.IAPChestButtonVisible = chests.Count > 0;
        }

        public override void OnRefresh()
        {
            if (IsShopLock)
            {
                return;
            }
            RefreshIAPChestButton();
            int idx;
            idx = JumpToSubPage();
            
            // A returning page reuses the model's stored toPage. Otherwise the "To" param is
            // popped, and -1 means there is no sub-page target.
            StandardModel.SetPageIndex(idx, IsReturning ? StandardModel.toPage : Param.TryPopGet("To", -1));
            StandardModel.RefreshPageTab(idx);
        }

        public override void OnCreate()
        {
            StandardModel.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("Store"));// 商店
        }

        bool IsShopLock
        {
            get
            {
                // Each read recomputes the lock from GameFuncMgr. When the shop is locked, it also
                // hides the chest button and shows LockPage with Func set to Store.
                StandardModel.IsLock = !GameFuncMgr.IsShopOpened();
                if (StandardModel.IsLock)
                {
                    StandardModel.IAPChestButtonVisible = false;
                    ShowTabPage("LockPage", PageParam.Hash("Func", "Store"));
                }
                return StandardModel.IsLock;
            }
        }

        int JumpToSubPage()
        {
            // A returning page keeps its previous Index. A passed nonzero Index wins outright, and
            // 0 means the tab is chosen by marks.
            int idx = IsReturning ? StandardModel.Index : Param.TryPopGet("Index", 0);
            if (idx != 0)
            {
                return idx;
            }
            //索引超出范围或者没有传索引：
            //付费打折黄点优先
            if (ProfileMgr.MarketProfile.DiscountStore_MarkCnt() > 0)
            {
                // Tabs are tried in this order: discount marks give 1, a free festival gift that
                // can be received gives 2, senior marks give 3 and store gift marks give 2.
                return 1;
            }
            //节日礼包（含免费礼包）优先
            if (CfgDataCollection.GetIAPFestivalGiftCfgData().FreeAndCanReceive(ProfileMgr.IAPRecordProfile.CanBuyFreeHolidayGift))
            {
                // Both paths that lead to tab 2 broadcast MSG_GiftStoreMarkClick before returning.
                Messenger.Broadcast("MSG_GiftStoreMarkClick");
                return 2;
            }
            //特权页面的标记次之
            if (ProfileMgr.IAPRecordProfile.SeniorStore_MarkCnt() > 0)
            {
                return 3;
            }
            if (MarkMgr.StoreGiftMark(true) > 0)
            {
                Messenger.Broadcast("MSG_GiftStoreMarkClick");
                return 2;
            }
            if(idx == 0)
            {
                // With no mark, the last shown tab is kept, or tab 1 if Index is 0 or below.
                idx = StandardModel.Index <= 0 ? 1 : StandardModel.Index;
            }
            return idx;
        }
    }
}
