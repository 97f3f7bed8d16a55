/*
 * Runs the weapon page: it hides the 3D background, picks which of four weapon tabs to open, and
 * shows that tab's sub-page while keeping the gold and diamond displays current. OnBringIn works
 * out BombUnlocked and IsPremiumOpen first, because both are needed to choose the starting tab. It
 * then passes that tab to ClickTabBtn, which looks up the sub-page name in _tabPages and records
 * the choice in ActiveIndex. A listener on "UserProfileUpdate" is added on bring-in and removed on
 * dismiss, so RefreshEconomy only runs while the page is shown. GetTutorialItemPath reads
 * whichever tab is showing and returns the scene path of the button the tutorial should point at.
 */
using UnityEngine;
using UIBinding;
using Dravinix;
using System.Collections.Generic;
namespace VelviVo
{
    /// <summary>
    /// 武器主页面
    /// </summary>
    public class Main_Weapon : AbstractPage
    {
        public override void OnCreate()
        {
            // Fills EconomyList once, at creation, with one model per currency key. RefreshEconomy
            // later updates only these models.
            PageHepler.Init(EconomyList, new string[] { "gold", "diamond" });
        }

        public override void OnBringIn()
        {
            //隐藏3D背景
            if(MonoSingleton<Han>.Exist())
            {
                // The camera is switched off only when the singleton exists, so the page also
                // opens when there is no 3D scene.
                MonoSingleton<Han>.Inst.Active3DCamera(false);
            }

            // Stored before choosing the tab, because the bomb-tab check below reads it.
            BombUnlocked = GameFuncMgr.IsBombWeaponUnlock();

            RefreshEconomy();

            // 可尝试武器
            IsPremiumOpen = Singleton<UserProfile>.Inst.Level >= 19;

            // When returning to this page with a tab already recorded, that tab is restored.
            // Otherwise the "activeIndex" parameter is used, with 1 (missile) as the default. For
            // example, a plain first open gives 1.
            int activeIndex = IsReturning && ActiveIndex != 0 ? ActiveIndex : (int)Param.TryPopGet<int>("activeIndex", 1);
            
            //新手指引
            activeIndex = (activeIndex != 4 && IsPremiumOpen 
                && !ProfileMgr.TutorialProfile.IsComplete(TutorialStage.WEAPON_TUTORIAL_GET)) ? 4 : activeIndex;

            // Runs after the tutorial redirect, which can only choose 4 when premium is open. This
            // line catches a requested 4 at a low level: level 10 asking for tab 4 ends on tab 1.
            // At level 20 with the tutorial unfinished, a request for tab 2 becomes 4.
            activeIndex = (activeIndex == 4 && !IsPremiumOpen)? 1: activeIndex;

            //炸弹
            if (activeIndex == 3 && !BombUnlocked)
            {
                // A locked bomb tab falls back to the missile tab rather than showing an unusable
                // page.
                activeIndex = 1;
            }

            // Wrapped in an object array because ClickTabBtn takes its arguments that way.
            ClickTabBtn(new object[] { activeIndex });
            
            // Paired with the RemoveListener in OnDismiss. Without that removal, the economy would
            // keep refreshing after the page is gone.
            Messenger.AddListener("UserProfileUpdate", RefreshEconomy);
        }

        public override void OnFinishBringIn()
        {
            base.OnFinishBringIn();
            // The main page may not exist yet, so its missile and cannon bubbles are hidden only
            // when it is found.
            MainPage mainPage = PageMgr.GetExistedPage("MainPage") as MainPage;
            if (mainPage != null)
            {
                BubbleUnit.HideBubble(mainPage.missileTrans);
                BubbleUnit.HideBubble(mainPage.cannonTrans);

            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            // Removed before the base dismiss, so no profile update reaches a page that is being
            // torn down.
            Messenger.RemoveListener("UserProfileUpdate", RefreshEconomy);
            base.OnDismiss(destroyed);
        }
        
        /// <summary>
        /// Holds the tab number, from 1 to 4, that was last shown. ClickTabBtn sets it, and
        /// OnBringIn reads it when returning.
        /// </summary>
        readonly IntProperty _privateActiveIndexProperty = new IntProperty();
        public int ActiveIndex
        {
            get { return _privateActiveIndexProperty.GetValue(); }
            set { _privateActiveIndexProperty.SetValue(value); }
        }
        
        readonly BoolProperty _privateIsPremiumOpenProperty = new BoolProperty();
        public bool IsPremiumOpen
        {
            get { return _privateIsPremiumOpenProperty.GetValue(); }
            set { _privateIsPremiumOpenProperty.SetValue(value); }
        }
        
        /// <summary>
        /// Read-only collection. Its items are added by PageHepler.Init in OnCreate.
        /// </summary>
        readonly Collection<EconomyModel> _privateEconomyList = new Collection<EconomyModel>();
        public Collection<EconomyModel> EconomyList { get { return _privateEconomyList; } }
        
        readonly Property<bool> _privateBombUnlockedProperty = new Property<bool>();
        public bool BombUnlocked
        {
            get { return _privateBombUnlockedProperty.GetValue(); }
            set { _privateBombUnlockedProperty.SetValue(value); }
        }

        /// <summary>
        /// Entry 0 is empty so that tab numbers index the list directly: 1 missile, 2 cannon, 3
        /// bomb, 4 premium.
        /// </summary>
        readonly List<string> _tabPages = new List<string>
        {
            string.Empty,
            "Weapon_Missile",
            "Weapon_Cannon",
            "Weapon_Bomb",
            "Weapon_Premium"
        };
        
        /// <summary>
        /// 刷新经济信息
        /// </summary>
        private void RefreshEconomy()
        {
            // Each economy model re-reads its own value. An empty list does nothing.
            for (int i = 0; i < EconomyList.Count; i++)
            {
                EconomyList.GetItem(i).RefreshVal();
            }
        }

        /// <summary>
        /// 获取新手指引物品的路径
        /// </summary>
        public string GetTutorialItemPath()
        {
            // Only the missile and cannon tabs are looked at. Any other tab leaves weaponList
            // null, and the method returns an empty string.
            Collection<UGUIWeaponItemModel> weaponList = null;
            bool isCannon = false;

            Weapon_Missile missiles = CurrentShownTabPage as Weapon_Missile;
            if (missiles != null)
            {
                weaponList = missiles.WeaponList;
            }

            Weapon_Cannon cannon = CurrentShownTabPage as Weapon_Cannon;
            if (cannon != null)
            {
                isCannon = true;
                weaponList = cannon.WeaponList;
            }

            if (weaponList == null)
            {
                return string.Empty;
            }

            // The first item with ammo left wins. For example, a cannon item with PositionIndex 2
            // that is not in the market gives ".../Weapon_Cannon/Scroll
            // View/Viewport/Content/WeaponItem_2/NotInMarket/NotFree/Own/Button_Active".
            for (int i = 0; i < weaponList.Count; i++)
            {
                var item = weaponList.GetItem(i);
                if (item.Amount > 0)
                {
                    string weaponType = isCannon ? "Cannon" : "Missile";
                    string weaponPath = $"BaseParent/Main_Weapon/SubPage/Weapon_{weaponType}/Scroll View/Viewport/Content/WeaponItem_{item.PositionIndex}/";
                    return weaponPath + (item.IsMarket ? "InMarket/Button_Active" : "NotInMarket/NotFree/Own/Button_Active");
                }
            }

            // Reached when no weapon on the tab has ammo.
            return string.Empty;
        }

        /// <summary>
        /// 选中某个状态下的标签
        /// </summary>
        public void ClickTabBtn(object[] paramValue)
        {
            // An empty array is ignored, and the current tab stays as it is.
            if (paramValue.Length == 0)
                return;
            // The first element must be a boxed int from 0 to 4, matching the _tabPages range. Any
            // other type fails this cast.
            int index = (int)paramValue[0];
            // The "gratia" parameter is passed on only to the missile tab. It is then removed, so
            // later tab switches do not send it again.
            if (index == 1 && Param.ContainsKey("gratia"))
            {
                ShowTabPage(_tabPages[index], PageParam.Hash("gratia", Param["gratia"]));
                Param.Remove("gratia");
            }
            else
                ShowTabPage(_tabPages[index]);
            // Set after the tab is shown, so a return to this page reopens the same tab.
            ActiveIndex = index;
        }

        #region 交互
        public void OnTapBack()
        {
            PageMgr.ReturnPage();
        }
        
        /// <summary>
        /// 帮助按钮点击：提示玩家武器类型
        /// </summary>
        void OnTapHelp()
        {
            // The title is localized here. The description is passed as a key ("WeaponDes") for
            // the tip page to resolve.
            var titleStr = LanguageManager.GetValue("WeaponTitle");
            PageMgr.ShowTipPage("PopPage_Info", PageParam.Hash
            (
                "title", titleStr,
                "tipsKey", "WeaponDes"
            ));
        }
        #endregion
    }
}
