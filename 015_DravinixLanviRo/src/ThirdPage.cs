/*
 * Drives a tabbed account page whose three toggles switch between settings, the game list and the
 * assets/orders area; each tab handler calls ClearSubPages and then ShowSub from the base page.
 * Start shows the account's display identifier, selects the game tab and loads the avatar from its
 * URL through a static per-URL texture cache. The settings handlers fill the account-info and
 * security sub-pages from OneSDKAccountMgr and open popups. Those popups chain into further popups
 * through callbacks and re-run the info handlers when closed. Listeners are added in Awake and
 * removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Dravinix.OneSDK;

namespace Dravinix.LanviRo
{
    public class ThirdPage : LanviRoBasePage
    {
        public RawImage AvatarImage;
        public LoginAccountItem LoginAccountTemp;
        public Text ID_Text;
        public GameObject IDGameObject;

        public GameObject Sub_Setting;
        public GameObject Sub_Setting_ChangeAccount;
        public GameObject Sub_Setting_SetRealName;
        public GameObject Sub_Setting_ShowRealName;
        public GameObject Sub_Setting_AccountInfo;
        public GameObject Sub_Setting_PasswordAndSecurity;
        public GameObject Sub_Setting_PasswordAndSecurity_Password;

        public Text Sub_Setting_AccountInfo_UserName_Text;
        public Text Sub_Setting_AccountInfo_Phone_Text;
        public Text Sub_Setting_AccountInfo_Email_Text;
        public Text Sub_Setting_AccountInfo_RealName_Text;

        public Text Sub_Setting_PasswordAndSecurity_Device_Text;
        public Text Sub_Setting_PasswordAndSecurity_Password_Text;
        public Text Sub_Setting_AccountInfo_UserName_Right;
        public Text Sub_Setting_AccountInfo_Phone_Right;
        public Text Sub_Setting_AccountInfo_Email_Right;
        public Text Sub_Setting_AccountInfo_RealName_Right;

        public Text Sub_Setting_ShowRealName_Name;
        public Text Sub_Setting_ShowRealName_IdNumber;


        public LanviRoSubGameList Sub_GameList;
        public GameInfo Sub_GameInfo;

        public GameObject Sub_Order;
        public GameObject Sub_Order_Coupon;
        public LanviRoSubCouponList Sub_CouponList;
        public LanviRoSubOrderList Sub_OrderList;

        public OrderInfo OrderInfo;

        public Toggle Sub_ToggleSetting;
        public Toggle Sub_ToggleGame;
        public Toggle Sub_ToggleCoupon;

        /// <summary>
        /// Account entries whose delete buttons OnTapEditAccounts shows or hides together.
        /// </summary>
        private readonly List<LoginAccountItem> _loginAccountItems = new();
        /// <summary>
        /// Delete-mode flag, flipped on each edit tap and then pushed to every entry, so all
        /// entries stay in the same mode.
        /// </summary>
        private bool _showDeleteAccount;

        /// <summary>
        /// Static, so downloaded avatars are shared by every page instance; keyed by the raw URL
        /// string.
        /// </summary>
        private static readonly Dictionary<string, Texture2D> CachedAvatar = new();

        /// <summary>
        /// Awake runs before Start, so setting the game toggle on fires OnTapGame through the
        /// listener already registered. If the toggle is already on, Unity raises no change event
        /// and OnTapGame does not run from here.
        /// </summary>
        public override void Start()
        {
            base.Start();
            var nickNameOrPhoneOrEmail = OneSDKAccountMgr.GetNickNameOrPhoneOrEmail();
            if (string.IsNullOrEmpty(nickNameOrPhoneOrEmail))
            {
                IDGameObject.SetActive(false);
            }
            else
            {
                IDGameObject.SetActive(true);
                ID_Text.text = nickNameOrPhoneOrEmail;
            }

            Sub_ToggleGame.isOn = true;
            FillAvatar();
        }

        /// <summary>
        /// The texture's name is the Base64 of the URL's UTF-8 bytes, set in GetAvatarTexture, so a
        /// match means this avatar is already shown and no fetch is needed; for example the URL "a"
        /// gives byte 0x61 and the name "YQ==".
        /// </summary>
        private async void FillAvatar()
        {
            if (!string.IsNullOrWhiteSpace(OneSDKAccountMgr.Avatar))
            {
                if (AvatarImage.mainTexture == null ||
                    AvatarImage.mainTexture.name !=
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(OneSDKAccountMgr.Avatar)))
                {
                    var textureNature = await GetAvatarTexture(OneSDKAccountMgr.Avatar);
                    // Checked again after the await because the page may have been destroyed while
                    // the download ran, and Unity's equality makes a destroyed component compare
                    // equal to null.
                    if (AvatarImage != null)
                    {
                        AvatarImage.texture = textureNature;
                        if (AvatarImage.mainTexture != null)
                        {
                            AvatarImage.gameObject.SetActive(true);
                        }
                    }
                }
                
            }
            else
            {
                // A blank or whitespace URL hides the avatar instead of fetching it.
                AvatarImage.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// A cache hit returns without a request. Two calls for the same URL made before either
        /// finishes both download, and the later one overwrites the cache entry.
        /// </summary>
        private static async UniTask<Texture2D> GetAvatarTexture(string url)
        {
            if (CachedAvatar.TryGetValue(url, out var cachedAvatar))
            {
                return cachedAvatar;
            }
            
            using var unityWebRequest = new UnityWebRequest(url, "GET", new DownloadHandlerTexture(), null);
            await unityWebRequest.SendWebRequest();
            var content = DownloadHandlerTexture.GetContent(unityWebRequest);
            // Tags the texture with the encoded URL so FillAvatar can recognise it later without
            // downloading again.
            content.name = Convert.ToBase64String(Encoding.UTF8.GetBytes(url));
            CachedAvatar[url] = content;
            return content;
        }

        /// <summary>
        /// Listeners are registered here so they exist before Start changes the game toggle. The
        /// coupon toggle may be unassigned, hence the null-conditional calls. The coupon entry's
        /// visibility comes from Utils.IsSupportCoupon.
        /// </summary>
        public void Awake()
        {
            Sub_ToggleSetting.onValueChanged.AddListener(OnTapSetting);
            Sub_ToggleGame.onValueChanged.AddListener(OnTapGame);
            Sub_ToggleCoupon?.onValueChanged.AddListener(OnTapOrderOptions);
            Sub_Order_Coupon.SetActive(Utils.IsSupportCoupon());
        }

        /// <summary>
        /// Removes exactly the handlers added in Awake, with the same null-conditional for the
        /// optional coupon toggle.
        /// </summary>
        private void OnDestroy()
        {
            Sub_ToggleSetting.onValueChanged.RemoveListener(OnTapSetting);
            Sub_ToggleGame.onValueChanged.RemoveListener(OnTapGame);
            Sub_ToggleCoupon?.onValueChanged.RemoveListener(OnTapOrderOptions);
        }

        /// <summary>
        /// Toggle groups also call this with false for the tab being left; only the true call
        /// rebuilds the sub-pages.
        /// </summary>
        public void OnTapSetting(bool isOn)
        {
            if (isOn)
            {
                ClearSubPages();
                ShowSub(Sub_Setting, LanguageMgr.GetValue(LanviRoLanguageKey.设置));
            }
        }

        /// <summary>
        /// Also used as the OnClose callback of the change popups, so running it again refreshes
        /// every label after an edit. The left-hand labels fall back to the localized "none" text
        /// only on null, whereas the right-hand action labels test for null or empty.
        /// </summary>
        public void OnTapSettingAccountInfo()
        {
            ShowSub(Sub_Setting_AccountInfo, LanguageMgr.GetValue(LanviRoLanguageKey.个人信息), OnTapSettingAccountInfo);
            Sub_Setting_AccountInfo_UserName_Text.text =
                LanguageMgr.GetValue(LanviRoLanguageKey.用户名) + ":" +
                (OneSDKAccountMgr.NickName ?? LanguageMgr.GetValue(LanviRoLanguageKey.无));
            Sub_Setting_AccountInfo_Phone_Text.text =
                LanguageMgr.GetValue(LanviRoLanguageKey.手机号) + ":" + (OneSDKAccountMgr.MobilePhoneNumber ??
                    LanguageMgr.GetValue(LanviRoLanguageKey.无));
            Sub_Setting_AccountInfo_Email_Text.text = 
                LanguageMgr.GetValue(LanviRoLanguageKey.邮箱) + ":" + (OneSDKAccountMgr.Email ?? LanguageMgr.GetValue(LanviRoLanguageKey.无));
            Sub_Setting_AccountInfo_RealName_Text.text =
                LanguageMgr.GetValue(LanviRoLanguageKey.实名认证) + ":" + LanguageMgr.GetValue(OneSDKAccountMgr.RealNameVerified ? LanviRoLanguageKey.已实名 : LanviRoLanguageKey.未实名);
            // The username action is visible only without a nickname, matching
            // OnTapSettingChangeUserName, which opens the rename popup only in that case.
            Sub_Setting_AccountInfo_UserName_Right?.gameObject.SetActive(
                string.IsNullOrEmpty(OneSDKAccountMgr.NickName));
            Sub_Setting_AccountInfo_Phone_Right.text = LanguageMgr.GetValue(
                string.IsNullOrEmpty(OneSDKAccountMgr.MobilePhoneNumber)
                    ? LanviRoLanguageKey.去绑定
                    : LanviRoLanguageKey.换绑手机号);
            Sub_Setting_AccountInfo_Email_Right.text = LanguageMgr.GetValue(
                string.IsNullOrEmpty(OneSDKAccountMgr.Email)
                    ? LanviRoLanguageKey.去绑定
                    : LanviRoLanguageKey.换绑邮箱);
            Sub_Setting_AccountInfo_RealName_Right.text = LanguageMgr.GetValue(
                OneSDKAccountMgr.RealNameVerified ? LanviRoLanguageKey.查看 : LanviRoLanguageKey.去认证);
            // Also refreshes the header identifier, which Start set only once.
            ID_Text.text = OneSDKAccountMgr.GetNickNameOrPhoneOrEmail();
        }

        /// <summary>
        /// Also the OnClose callback of the login-device popup, so closing that popup refreshes the
        /// device count.
        /// </summary>
        public void OnTapSettingPasswordAndSecurity()
        {
            ShowSub(Sub_Setting_PasswordAndSecurity);
            // The password row is hidden only when both email and phone are null. An empty string
            // counts as present here.
            if (OneSDKAccountMgr.Email == null && OneSDKAccountMgr.MobilePhoneNumber == null)
            {
                Sub_Setting_PasswordAndSecurity_Password.SetActive(false);
            }
            else
            {
                Sub_Setting_PasswordAndSecurity_Password.SetActive(true);
            }

            // A timestamp of 0 is treated as "never set" and shows the plain password label. Any
            // other value is read as Unix seconds and shown as a local date.
            if (OneSDKAccountMgr.PasswordUpdateTime != 0)
            {
                Sub_Setting_PasswordAndSecurity_Password_Text.text =
                    LanguageMgr.GetValue("LastSetPasswordTime", TimeUtils
                        .ConvertTimestampToLocalDateTime(OneSDKAccountMgr.PasswordUpdateTime)
                        .ToString("yyyy/MM/dd"));
            }
            else
            {
                Sub_Setting_PasswordAndSecurity_Password_Text.text = LanguageMgr.GetValue("Password");
            }

            Sub_Setting_PasswordAndSecurity_Device_Text.text =
                LanguageMgr.GetValue("LoginDeviceNumber", OneSDKAccountMgr.LoginDeviceInfos.Count);
        }

        /// <summary>
        /// Renaming is offered only while no nickname exists; otherwise the tap does nothing.
        /// </summary>
        public async void OnTapSettingChangeUserName()
        {
            if (string.IsNullOrEmpty(OneSDKAccountMgr.NickName))
            {
                var changeUserName = await ShowPop<LanviRoPopupChangeUserName>();
                changeUserName.OnClose = OnTapSettingAccountInfo;
            }
        }

        /// <summary>
        /// An unbound phone opens the change popup directly. A bound one first needs a verification
        /// popup with ChangeMobilePhoneNumber usage, whose token callback opens the change popup
        /// and passes it that token.
        /// </summary>
        public async void OnTapSettingChangePhone()
        {
            if (string.IsNullOrEmpty(OneSDKAccountMgr.MobilePhoneNumber))
            {
                var changePhone = await ShowPop<LanviRoPopupChangePhone>();
                changePhone.OnClose = OnTapSettingAccountInfo;
            }
            else
            {
                var verifyPhone = await ShowPop<LanviRoPopupVerifyPhone>();
                verifyPhone.SetVerifyCodeUsage(VerifyCodeUsage.ChangeMobilePhoneNumber);
                verifyPhone.GetVerifyToken = async verifyToken =>
                {
                    var changePhone = await ShowPop<LanviRoPopupChangePhone>();
                    changePhone.OnClose = OnTapSettingAccountInfo;
                    changePhone.SetVerifyToken(verifyToken);
                };
            }
        }

        /// <summary>
        /// Same flow as the phone change. A bound email is verified through the phone-verify popup
        /// with ChangeEmail usage, and the resulting token is handed to the email popup.
        /// </summary>
        public async void OnTapSettingChangeEmail()
        {
            if (string.IsNullOrEmpty(OneSDKAccountMgr.Email))
            {
                var changeEmail = await ShowPop<LanviRoPopupChangeEmail>();
                changeEmail.OnClose = OnTapSettingAccountInfo;
            }
            else
            {
                var verifyPhone = await ShowPop<LanviRoPopupVerifyPhone>();
                verifyPhone.SetVerifyCodeUsage(VerifyCodeUsage.ChangeEmail);
                verifyPhone.GetVerifyToken = async verifyToken =>
                {
                    var changeEmail = await ShowPop<LanviRoPopupChangeEmail>();
                    changeEmail.OnClose = OnTapSettingAccountInfo;
                    changeEmail.SetVerifyToken(verifyToken);
                };
            }
        }

        public void OnTapEditAccounts()
        {
            _showDeleteAccount = !_showDeleteAccount;
            foreach (var loginAccountItem in _loginAccountItems)
            {
                loginAccountItem.ShowDelete(_showDeleteAccount);
            }
        }

        /// <summary>
        /// Unverified accounts get the real-name form, and its OnSuccess shows the submitted name
        /// and ID on the display sub-page. Verified accounts must first pass a verify-code popup
        /// before their stored real-name info is fetched and shown.
        /// </summary>
        public async void OnTaSettingSetRealName()
        {
            if (!OneSDKAccountMgr.RealNameVerified)
            {
                ShowSub(Sub_Setting_SetRealName, LanguageMgr.GetValue(LanviRoLanguageKey.实名认证));
                Sub_Setting_SetRealName.GetComponent<SettingSetRealName>().OnSuccess = (realName, identityCard) =>
                {
                    Sub_Setting_ShowRealName_Name.text = realName;
                    Sub_Setting_ShowRealName_IdNumber.text = identityCard;
                    ShowSub(Sub_Setting_ShowRealName, LanguageMgr.GetValue(LanviRoLanguageKey.实名认证), null, true);
                };
            }
            else
            {
                var popVerifyPhone = await ShowPop<LanviRoPopupVerifyPhone>();
                popVerifyPhone.SetVerifyCodeUsage(VerifyCodeUsage.GetRealNameInfo);
                popVerifyPhone.GetSmsVerifyCode = async verifyCode =>
                {
                    // The code type follows which contact exists: an empty phone number selects
                    // Email, any phone number selects Phone.
                    var task = OneSDKMgr.Inst.GetRealNameInfo(verifyCode,
                        string.IsNullOrEmpty(OneSDKAccountMgr.MobilePhoneNumber) ? VerifyCodeType.Email : VerifyCodeType.Phone);
                    var result = await task;
                    // On failure the display sub-page is never shown and ErrTips reports the
                    // result.
                    if (result.Successful)
                    {
                        ShowSub(Sub_Setting_ShowRealName, LanguageMgr.GetValue(LanviRoLanguageKey.实名认证));
                        Sub_Setting_ShowRealName_Name.text = result.Data.RealName;
                        Sub_Setting_ShowRealName_IdNumber.text = result.Data.IdentityCard;
                    }
                    else
                    {
                        ErrTips(result);
                    }
                };
            }
        }

        /// <summary>
        /// The verify code is not checked here; it is passed to the change-password popup, which
        /// uses it together with the new password.
        /// </summary>
        public async void OnTapSettingChangePass()
        {
            var popVerifyPhone = await ShowPop<LanviRoPopupVerifyPhone>();
            popVerifyPhone.SetVerifyCodeUsage(VerifyCodeUsage.ResetPass);
            popVerifyPhone.GetSmsVerifyCode = async verifyCode =>
            {
                var popChangePass = await ShowPop<LanviRoPopupChangePass>();
                popChangePass.SetVerifyCode(verifyCode);
                // Reads PasswordUpdateTime at the moment of success to rewrite the security label
                // with the same date format as OnTapSettingPasswordAndSecurity.
                popChangePass.OnChangePassSuccess = () =>
                {
                    Sub_Setting_PasswordAndSecurity_Password_Text.text =
                        LanguageMgr.GetValue("LastSetPasswordTime", TimeUtils
                            .ConvertTimestampToLocalDateTime(OneSDKAccountMgr.PasswordUpdateTime)
                            .ToString("yyyy/MM/dd"));
                };
            };
        }

        public async void OnTapSettingLoginDevice()
        {
            var popLoginDevice = await ShowPop<LanviRoPopupLoginDevice>();
            popLoginDevice.OnClose = OnTapSettingPasswordAndSecurity;
        }

        /// <summary>
        /// OnTapInfoAction is assigned with "=", so selecting the tab again replaces the callback
        /// rather than stacking copies. Show and UpdateInfo run fire-and-forget via Forget.
        /// </summary>
        public void OnTapGame(bool isOn)
        {
            if (isOn)
            {
                ClearSubPages();
                ShowSub(Sub_GameList.gameObject, LanguageMgr.GetValue(LanviRoLanguageKey.我的游戏));
                Sub_GameList.OnTapInfoAction = gameInfo =>
                {
                    // The detail sub-page is pushed with a null title.
                    ShowSub(Sub_GameInfo.gameObject, null);
                    Sub_GameInfo.UpdateInfo(gameInfo).Forget();
                };
                Sub_GameList.Show().Forget();
            }
        }

        public void OnTapOrderOptions(bool isOn)
        {
            if (isOn)
            {
                ClearSubPages();
                ShowSub(Sub_Order, LanguageMgr.GetValue(LanviRoLanguageKey.我的资产));
            }
        }

        /// <summary>
        /// The order callback is also assigned with "=", so repeated taps keep a single handler.
        /// </summary>
        public void OnTapOrderList()
        {
            ShowSub(Sub_OrderList.gameObject);
            Sub_OrderList.Refresh();
            Sub_OrderList.OnTapInfoAction = OnTapInfoAction;
        }

        private void OnTapInfoAction(DisplayOrderData orderData)
        {
            ShowSub(OrderInfo.gameObject);
            OrderInfo.UpdateInfo(orderData);
        }

        public void OnTapCoupon()
        {
            ShowSub(Sub_CouponList.gameObject, LanguageMgr.GetValue(LanviRoLanguageKey.我的优惠券));
            Sub_CouponList.Show();
        }
    }

    /// <summary>
    /// Helpers for account timestamps.
    /// </summary>
    static class TimeUtils
    {
        /// <summary>
        /// Reads the value as seconds since 1970-01-01 UTC; for example 86400 gives 1970-01-02
        /// 00:00 UTC before the shift to the device's local offset. Values outside DateTimeOffset's
        /// range make FromUnixTimeSeconds throw ArgumentOutOfRangeException.
        /// </summary>
        public static DateTimeOffset ConvertTimestampToLocalDateTime(long timestamp)
        {
            // 使用DateTimeOffset.FromUnixTimeSeconds()从时间戳创建DateTimeOffset实例
            DateTimeOffset dateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(timestamp);

            // 使用ToLocalTime()方法将DateTimeOffset转换为本地时间
            return dateTimeOffset.ToLocalTime();
        }
    }
}
