/*
 * Backs the settings page. OnCreate loads company info and hides the device link entry on editor,
 * Android and iOS builds. OnBringIn sets account binding and logout visibility, the LanviRo entry,
 * and the audio and language state, then listens for "BindAccountSuccess" so the binding buttons
 * refresh after a bind; OnDismiss removes that listener. Account deletion runs as a chain: a
 * dialog, a delete confirmation popup, a page where the player must retype their player tag, and
 * finally the SDK delete call.
 */
using UIBinding;
using UnityEngine;
using Dravinix;
using Messager = Messenger;
using Dravinix.GameFramework;
using Utils = Dravinix.Utils;

namespace VelviVo
{
    public class Setting_Settings : AbstractPage
    {
        readonly BoolProperty _privateNeedBindAccountProperty = new BoolProperty();
        readonly BoolProperty _privateLogoutVisibleProperty = new BoolProperty();
        readonly BoolProperty _privatePermissionVisibleProperty = new BoolProperty();
        readonly Property<bool> _privateLanviRoVisibleProperty = new Property<bool>();

        public bool NeedBindAccount
        {
            get { return _privateNeedBindAccountProperty.GetValue(); }
            set { _privateNeedBindAccountProperty.SetValue(value); }
        }
        public bool LogoutVisible
        {
            get => _privateLogoutVisibleProperty.GetValue();
            set => _privateLogoutVisibleProperty.SetValue(value);
        }
        public bool PermissionVisible
        {
            get => _privatePermissionVisibleProperty.GetValue();
            set => _privatePermissionVisibleProperty.SetValue(value);
        }
        public bool LanviRoVisible
        {
            get => _privateLanviRoVisibleProperty.GetValue();
            set => _privateLanviRoVisibleProperty.SetValue(value);
        }

        CompanyInfos _companyInfos;

        /// <summary>
        /// 设置界面进入时执行
        /// </summary>
        public override void OnBringIn()
        {
            UpdateBidingButton();
            LanviRoVisible = ProfileMgr.GameFunctionProfile.LanviRoBeOpen();
            Refresh();
            // Balanced by the RemoveListener call in OnDismiss, which names the same handler.
            Messager.AddListener("BindAccountSuccess", UpdateBidingButton);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messager.RemoveListener("BindAccountSuccess", UpdateBidingButton);
        }

        public void UpdateBidingButton()
        {
            NeedBindAccount = Utils.NeedBindAccount();
            // Logout is offered only when a login type exists and the "BindAccNow" flag is not
            // set; the flag defaults to false.
            LogoutVisible = AccountLoginTypeMgr.GetLoginType() != AccountLoginType.None && !SGData.GetBool("BindAccNow", false);
            PermissionVisible = true;
        }
        public override void OnCreate()
        {
            _companyInfos = Loader.ScriptableConfigLoader<CompanyInfos>("CompanyInfos");
            // Device link is hidden on Editor, Android, IOS and WRG_IOS, and shown on any other
            // platform.
            if (GameConfig.Platform == Platform.Editor || GameConfig.Platform == Platform.Android ||
                GameConfig.Platform == Platform.IOS || GameConfig.Platform == Platform.WRG_IOS)
            {
                DeviceLinkVisible = false;
            }
            else
                DeviceLinkVisible = true;
        }

        private readonly BoolProperty _privateMusicOnProperty = new BoolProperty();

        public bool MusicOn
        {
            get { return _privateMusicOnProperty.GetValue(); }
            set { _privateMusicOnProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateSoundOnProperty = new BoolProperty();

        public bool SoundOn
        {
            get { return _privateSoundOnProperty.GetValue(); }
            set { _privateSoundOnProperty.SetValue(value); }
        }

        /// <summary>
        /// ClickSound increments tapSoundCnt and resets tapMusicCnt to 0; ClickMusic changes
        /// neither counter.
        /// </summary>
        int tapMusicCnt = 0;
        int tapSoundCnt = 0;

        private readonly Property<string> _privateLanguageProperty = new Property<string>();

        public string Language
        {
            get { return _privateLanguageProperty.GetValue(); }
            set { _privateLanguageProperty.SetValue(value); }
        }

        public void Refresh()
        {
            MusicOn = LocalSettings.MusicOn;
            SoundOn = LocalSettings.SoundOn;
            // Maps the current language key to its display entry in SupportedLanguages.
            Language = LanguageManager.SupportedLanguages[LanguageManager.CurrentLanguage];
        }

        private readonly BoolProperty _privateDeviceLinkVisibleProperty = new BoolProperty();

        public bool DeviceLinkVisible
        {
            get { return _privateDeviceLinkVisibleProperty.GetValue(); }
            set { _privateDeviceLinkVisibleProperty.SetValue(value); }
        }

        public void ClickMusic()
        {
            // Toggles the stored setting first, then copies it back, so the bound flag always
            // matches what was saved.
            LocalSettings.MusicOn = !LocalSettings.MusicOn;
            MusicOn = LocalSettings.MusicOn;
        }

        public void ClickSound()
        {
            LocalSettings.SoundOn = !LocalSettings.SoundOn;
            SoundOn = LocalSettings.SoundOn;
            tapSoundCnt++;
            tapMusicCnt = 0;
        }

        public void ClickChangeName()
        {
            PageMgr.ShowPopPage(Constant.Setting_ChangeNamePage);
        }

        public void ClickTutorial()
        {
            // When the airbase page is active, its scene is recorded in game scope before the
            // tutorial starts.
            if (PageMgr.IsPageActive(Constant.AirbasePage))
            {
                SGData.Put(Constant.ReturnSceneName, "Level2_Airbase", SGData.DataScope.Game);
            }
            TutorialMgr.Inst.LearnHowToFight();
            GA.GameAnalysis.GA_TapTutorial();
        }

        public void ClickLanguage()
        {
            // On the Oppo channel the language tab is not opened.
            if (GameConfigExtensions.IsOppoChannel()) return;
            ParentPage.ShowTabPage(Constant.Setting_Language);
        }

        public void ClickCredit()
        {
            PageMgr.ShowPopPage(Constant.PopPage_CreditPage);
        }

        public void OnTapCancelAccount()
        {
            // The body shows alias, tag and level. Its confirm action awaits the LanviRo
            // delete-confirmation popup and sets DeleteUserData as that popup's confirmed
            // callback.
            DialogPage.Show("DeleteAccount"
                , LanguageManager.GetValue("DeleteAccountDetails"
                    , UserProfile.Inst.UserAlias, UserProfile.Inst.PlayerTag
                    , UserProfile.Inst.Level)
                , string.Empty, "Cancel", null, "DeleteAccountConditions"
                , async () =>
                {
                    var c = await Dravinix.LanviRo.LanviRoBasePage.ShowPop<Dravinix.LanviRo.LanviRoPopupDeleteConfirm>();
                    c.Show(LanguageManager.GetValue("DeleteAccountPreCondition")
                        ,LanguageManager.GetValue("DeleteAccountDoubleConfirm"));
                    c.OnDeleteConfirmed = DeleteUserData;
                }
                , true, true, null, "H_BTN_Red_S"
            );
        }

        void DeleteUserData()
        {
            // The confirmation page receives the player tag as keyCode, so the player has to type
            // it, with onOK as the handler.
            PageMgr.ShowPopPage(Constant.PopPage_ReplaceAccountConfirmPage
                , PageParam.Hash(
                    "msg", LanguageManager.GetValue("DeleteAccountConfirmMsg", UserProfile.Inst.UserAlias, UserProfile.Inst.PlayerTag, UserProfile.Inst.Level)
                    , "tip", LanguageManager.GetValue("InputPlayerTagTip")
                    , "handle", new System.Action(onOK)
                    , "keyCode", UserProfile.Inst.PlayerTag
                    , "title", "DeleteAccountWarning"
                    , "wrongTips", "WrongPlayerTagTip"
                )
            );
        }
        
        /// <summary>
        /// Awaits the SDK deletion for the current user id. Only on success does it show a dialog
        /// whose exit button switches account; a failed result shows nothing.
        /// </summary>
        static async void onOK()
        {
            Dravinix.OneSDK.ApiResult dr = await Dravinix.OneSDK.OneSDKMgr.Inst.DeleteRoleData(Identifys.UserId);
            if (dr.Successful)
            {
                DialogPage.Show("Tip"
                    , "UnregisterSuccess"
                    , null
                    , "ExitGame"
                    , ()=> Utils.SwitchAccount()
                    , false, false, null);
            }
        }

        public void OnTapLogOut()
        {
            // Logging out is done by switching account, the same call used after a successful
            // deletion.
            Utils.SwitchAccount();
        }
        public async void OnTapCommonUserGuideTitle()
        {
            await UserAgreementMgr.Show();
        }
        public void OnTapPrivacySettings()
        {
            ParentPage.ShowTabPage(Constant.Setting_Privacy);
        }

        public void OnTapLanviRo()
        {
            Dravinix.LanviRo.LanviRoBasePage.Show(Dravinix.LanviRo.PageType.AccountSetting);
        }
    }
}
