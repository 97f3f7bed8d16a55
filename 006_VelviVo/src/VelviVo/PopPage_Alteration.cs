/*
 * Drives the refit screen, which has three tabs: tech upgrades, blueprints and the lab. The model
 * maps a page index to a tab page, title and background, and switches between the live 3D plane
 * camera and a raw image. The page picks the starting index when shown and keeps the currency bar
 * in step with profile updates. Page index 1 is the only one where the first currency entry is
 * shown and "MSG_InTechPage" is broadcast as true.
 */
using System;
using System.Collections.Generic;
using Dravinix;
using UGUIBinding;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 改装升级界面
/// </summary>
namespace VelviVo
{
	/// <summary>
	/// Index selects entries in TapPageName, TitleName and BKGName, which all have four entries, so
	/// valid indexes run from 0 to 3.
	/// </summary>
	public class PopPage_AlterationModel : PopPageModel3
	{
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateRawImageVisibleProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privateBKGProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Collection<EconomyModel> _privateEconomyList = new UIBinding.Collection<EconomyModel>();
        public readonly UIBinding.BoolProperty _privateForExchangingProperty = new UIBinding.BoolProperty();

        public PopPage_AlterationModel(AbstractPage basePage) : base(basePage)
        {
        }

        public string selectedPlane { get { return MonoSingleton<Han>.Inst.CurrentPlaneCode; } }
        public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value); } }
        public bool RawImageVisible { get { return _privateRawImageVisibleProperty.GetValue(); } set { _privateRawImageVisibleProperty.SetValue(value); } }
        public readonly List<string> TapPageName = new List<string>() { "", "PopPage_TechPage", "Alteration_BlueprintPage", "PopPage_EquipmentPage" };//页名字
        public readonly List<string> TitleName = new List<string>() { "", "UpgradeTech", "Blueprint", "Lab" };//标题名字
        public readonly List<string> BKGName = new List<string>() { "Equipment_BKG", "Armory_BKG", "Blueprint_BKG", "Equipment_BKG" };//背景名字
        public string BKG { get { return _privateBKGProperty.GetValue(); } set { _privateBKGProperty.SetValue(value); } }
        public UIBinding.Collection<EconomyModel> EconomyList { get { return _privateEconomyList; } }
        public bool ForExchanging { get { return _privateForExchangingProperty.GetValue(); } set { _privateForExchangingProperty.SetValue(value); } }

        /// <summary>
        /// The first argument is the tab number the button passes; it is converted to an int and
        /// used as the page index.
        /// </summary>
        public override void ClickButton(params object[] index)
        {
            this.SetPageIndex(Convert.ToInt32(index[0]));
            UnitsAudioHelper.PlayUIClip("BtnClip01");
        }

        //设置页面索引
        public void SetPageIndex(int pageIndex, int subIndex = 1, int tabIndex = 0)
        {
            // Index is set first because the broadcast, the background lookup and the lab check
            // below all read it.
            Index = pageIndex;
            Messenger<bool>.Broadcast("MSG_InTechPage", Index == 1);
            BKG = BKGName[Index];
            // Entry 0 of EconomyList is "T1", the first key passed to PageHepler.Init in OnCreate,
            // so it is visible only on the tech page.
            this.EconomyList.GetItem(0).Visible = pageIndex == 1;

            //需要开启实验室功能
            if (Index == 3 && !GameFuncMgr.IsLabOpened())
            {
                // A locked lab shows LockPage and returns early. It skips storing the current
                // plane and never opens the lab tab, but the camera is still switched off behind
                // the lock screen.
                Page.ShowTabPage("LockPage", PageParam.Hash("Func", "Lab"));
                RawImageVisible = true;
                MonoSingleton<Han>.Inst.Active3DCamera(false);
                MonoSingleton<CameraCloseUp>.Inst.Play(false);
                return;
            }

            // Blueprints (index 2) use the raw image with the 3D camera and close-up off. Every
            // other index turns the camera and close-up on and hides the raw image.
            if (pageIndex == 2)
            { 
                if (!RawImageVisible) RawImageVisible = true;
                MonoSingleton<Han>.Inst.Active3DCamera(false);
                MonoSingleton<CameraCloseUp>.Inst.Play(false);
            }
            else
            {
                if (RawImageVisible) RawImageVisible = false;
                MonoSingleton<Han>.Inst.Active3DCamera(true);
                MonoSingleton<CameraCloseUp>.Inst.Play(true);
            }

            // The selected plane code is stored before the tab opens, so the tab page can read it
            // when it is shown.
            MonoSingletonAC<TempData>.Inst.Put("CurrentPlane", selectedPlane);
            Page.ShowTabPage(TapPageName[Index], PageParam.Hash("subIndex", subIndex, "tabIndex", tabIndex));
        }

        /// <summary>
        /// Applies the reverse of SetPageIndex's mapping to a sub-page number: sub-page 2 turns the
        /// live 3D camera on, and any other number shows the raw image instead.
        /// </summary>
        public void ControlCameraClose(int subIndex)
        {
            if (subIndex == 2)
            {
                if (RawImageVisible) RawImageVisible = false;
                MonoSingleton<Han>.Inst.Active3DCamera(true);
                MonoSingleton<CameraCloseUp>.Inst.Play(true);
            }
            else
            {
                if (!RawImageVisible) RawImageVisible = true;
                MonoSingleton<Han>.Inst.Active3DCamera(false);
                MonoSingleton<CameraCloseUp>.Inst.Play(false);
            }
        }

        /// <summary>
        /// Only moves the tab highlight and background to match rightIndex. It does not broadcast,
        /// switch cameras or open a tab page, so it suits a tab page that is already showing.
        /// </summary>
        public void CorrectSubPageBtnState(int rightIndex)
        {
            if (Index != rightIndex)
            {
                Index = rightIndex;
                BKG = BKGName[Index];
            }
        }

        /// <summary>
        /// The broadcast clears the tech-page flag that SetPageIndex may have raised before control
        /// returns to the previous page.
        /// </summary>
        protected override void OnTapClose()
        {
            Messenger<bool>.Broadcast("MSG_InTechPage", false);
            MonoSingleton<CameraCloseUp>.Inst.Play(false);

            PageMgr.ReturnPage();
        }
    }

    public class PopPage_Alteration : AbstractPage<PopPage_AlterationModel>
    {
        /// <summary>
        /// The garage sound is halved while this screen is open, and the currency bar is refreshed
        /// before any tab shows.
        /// </summary>
        public override void OnBringIn()
        {
            UnitsAudioHelper.SetGarageEnvVolumeScale(0.5f);
            RefreshEconomy();
            var pageIndex = 1;

            // An explicit "Index" parameter wins and is popped, so it is used only once. Otherwise
            // a non-zero index left over from an earlier visit is reused, and the default is 1.
            // For example, reopening after leaving on blueprints with no parameter gives 2.
            if (this.Param.ContainsKey("Index"))
                pageIndex = this.Param.TryPopGet("Index", 1);
            else if (this.StandardModel.Index != 0)
                pageIndex = this.StandardModel.Index;

            // The camera is set before SetPageIndex, which then applies its own per-index rules on
            // top.
            if (pageIndex == 1)
            {
                StandardModel.RawImageVisible = false;
                MonoSingleton<Han>.Inst.Active3DCamera(true);
                MonoSingleton<CameraCloseUp>.Inst.Play(true);
            }
            else
            {
                MonoSingleton<Han>.Inst.Active3DCamera(false);
            }

            // subIndex and tabIndex are popped with defaults of 1 and 0, so they apply only to
            // this opening.
            StandardModel.SetPageIndex(pageIndex, Param.TryPopGet("subIndex", 1), Param.TryPopGet("tabIndex", 0));
            StandardModel.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("Refit"));

            // The listener added here is removed in OnDismiss. Each show and dismiss pair adds
            // exactly one RefreshEconomy handler.
            Messenger.AddListener("UserProfileUpdate", RefreshEconomy);
        }

        public override void OnCreate()
        {
            // The order here fixes the entry positions: SetPageIndex relies on "T1" being entry 0.
            PageHepler.Init(this.StandardModel.EconomyList, new string[] { "T1", "gold", "diamond" });
            StandardModel.Button1Text = LanguageManager.GetValue("UpgradeTech");
            StandardModel.Button2Text = LanguageManager.GetValue("Blueprint");
            StandardModel.Button3Text = LanguageManager.GetValue("Lab");
        }

        /// <summary>
        /// The listener is removed before base dismissal so that no profile update reaches a
        /// dismissed page.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", RefreshEconomy);
            CancelInvoke();
            base.OnDismiss(destroyed);
        }

        /// <summary>
        /// Each entry is refreshed with a null argument, which re-reads its value for every
        /// currency in the bar.
        /// </summary>
        private void RefreshEconomy()
        {
            for (int i = 0; i < this.StandardModel.EconomyList.Count; ++i)
            {
                this.StandardModel.EconomyList.GetItem(i).RefreshVal(null);
            }
        }
    }
}
