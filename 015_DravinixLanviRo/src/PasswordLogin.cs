/*
 * Runs a login panel that offers account-and-password login, guest login and many third-party SDK
 * logins, all of which go through ThirdPartSDKLogin. Awake runs once and shows only the
 * third-party buttons the SDK reports as supported. Most store-specific buttons also need an exact
 * match on the app's channel id. Every login path first checks that the user agreement is accepted
 * and uses a busy flag to stop overlapping requests. It then awaits OneSDKMgr.Inst and passes a
 * successful result to OnLoginSuccess; a failure becomes a tip. All third-party attempts share one
 * cancellation source, which is cancelled and replaced on each new attempt and on destroy.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;
using Application = UnityEngine.Application;

namespace Dravinix.LanviRo
{
    public class PasswordLogin : BaseLogin
    {
        /// <summary>
        /// The password is read from here at tap time, and OnTapShowPassword switches its
        /// contentType between masked and plain.
        /// </summary>
        public InputField Password;
        /// <summary>
        /// Nothing in this class uses it; SecondPage.OnTapLogin turns it off when that page shows
        /// its login view.
        /// </summary>
        public GameObject OtherLoginObject;

        /// <summary>
        /// This guards only password login. It is separate from _requestDisable, so a password
        /// request and a guest or third-party request do not block each other.
        /// </summary>
        private bool _requestingLogin;

        public Image ShowPassword;//眼睛显隐
        /// <summary>
        /// Index 0 is shown while the text is masked and index 1 while it is visible, so the array
        /// needs both entries.
        /// </summary>
        public Sprite[] ShowPasswordSprites = new Sprite[2];

        /// <summary>
        /// Guest and third-party logins share this busy flag; it is set before the request and
        /// cleared in each path's finally.
        /// </summary>
        private bool _requestDisable;

        /// <summary>
        /// When set, this replaces the default reset-password popup; SecondPage assigns it so the
        /// tap routes back to its own view.
        /// </summary>
        public Action OnTapForgetPasswordAction;
        public Action OnTapQuickRegisterAction;
        /// <summary>
        /// SetOtherLoginState shows or hides each of these buttons through its parent object, so
        /// anything else under that parent appears and disappears with it.
        /// </summary>
        public Button OneKeyLoginButton;
        public Button GoogleButton;
        public Button AppleIdButton;
        public Button FacebookButton;
        public Button WechatButton;
        public Button QQButton;
        public Button GuestButton;
        public Button HuaweiButton;
        public Button MiButton;
        public Button OppoButton;
        public Button SelvabexButton;
        public Button HonorButton;
        public Button YYBButton;
        public Button UcButton;
        public Button VKButton;
        public Button DouyinButton;
        public Button DownjoyButton;
        public Button MeizuButton;
        public Button QihooButton;
        public Button LenovoButton;
        public Button BaiduButton;
        public Button DuokuButton;
        public Button AmazonButton;
        public Button GameCenterButton;
        /// <summary>
        /// This is the source for the single pending third-party login. A new attempt cancels and
        /// disposes it before creating a new one, and OnDestroy cancels it.
        /// </summary>
        CancellationTokenSource _thirdPartLoginCts;
        /// <summary>
        /// Counts taps made while a third-party login is busy. The first such tap raises it to 1
        /// and only shows a tip; the second raises it to 2 and goes through, replacing the pending
        /// attempt. Regaining app focus sets it back to 0.
        /// </summary>
        private int _requestDisableCount;

        /// <summary>
        /// Base setup runs before the button visibility is chosen. In this class SetOtherLoginState
        /// is called only here, so visibility is fixed for the component's lifetime.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            SetOtherLoginState();
        }

        public async void OnTapPasswordLogin()
        {
            // Returns the typed account text and reports whether it is a phone number or an email.
            // For any other input type both format checks below are skipped.
            var inputValue = InputTypeObject.GetInputValue(out var inputType);

            if (inputType == InputType.Phone)
            {
                var countryCode = InputTypeObject.GetCountryCode();
            }

            // A failed format check returns before any request is made, and the busy flag is left
            // untouched.
            if (inputType == InputType.Phone)
            {
                if (!LanviRoBasePage.CheckInputPhone(inputValue))
                {
                    return;
                }
            }
            else if (inputType == InputType.Email)
            {
                if (!LanviRoBasePage.CheckInputEmail(inputValue))
                {
                    return;
                }
            }

            // Only null or empty is rejected, so a password made only of spaces passes on to the
            // SDK.
            if (string.IsNullOrEmpty(Password.text))
            {
                LanviRoBasePage.ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.密码不能为空));
                return;
            }

            if (!UserAgreementMgr.LoginAgreed)
            {
                LanviRoBasePage.ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.请先同意下方的用户协议和隐私政策));
                return;
            }
            // The busy check comes after validation, so a tap during a pending request still shows
            // validation tips and then returns silently.
            if (_requestingLogin)
            {
                return;
            }

            try
            {
                // The flag is set inside the try so the finally clears it on success, on failure
                // and when the await throws.
                _requestingLogin = true;
                var pass = Password.text;

                var loginResult = await OneSDKMgr.Inst.LoginWithUserNameAndPass(inputValue, pass);
                if (loginResult.Successful)
                {
                    // The account type and value are saved only after a successful login, so a
                    // failed attempt keeps the previous stored value; the password is not saved
                    // here.
                    LanviRoMgr.SaveInputTypeValue(inputType, inputValue);
                    OnLoginSuccess(loginResult);
                }
                else
                {
                    LanviRoBasePage.ErrTips(loginResult);
                }
            }
            finally
            {
                _requestingLogin = false;
            }
        }

        public void OnTapShowPassword()
        {
            // Switches masked to Standard and any other type to Password. ForceLabelUpdate redraws
            // the shown text at once, and the sprite is then chosen from the new type.
            Password.contentType = Password.contentType == InputField.ContentType.Password ?
                InputField.ContentType.Standard : InputField.ContentType.Password;
            Password.ForceLabelUpdate();
            ShowPassword.sprite = Password.contentType == InputField.ContentType.Password ?
                ShowPasswordSprites[0] : ShowPasswordSprites[1];
        }

        /// <summary>
        /// 游客登录
        /// </summary>
        public async void OnTapGuestLogin()
        {
            Debug.Log("OnTapGuestLogin");
            if (!UserAgreementMgr.LoginAgreed)
            {
                LanviRoBasePage.ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.请先同意下方的用户协议和隐私政策));
                return;
            }

            // Unlike ThirdPartSDKLogin, every tap during a pending request is refused with the
            // same tip.
            if (_requestDisable)
            {
                LanviRoBasePage.ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.账号登录中));

                return;
            }
            _requestDisable = true;

            try
            {
                // The guest identity is the device id that LanviRoMgr supplies.
                var loginResult = await OneSDKMgr.Inst.GuestLogin(LanviRoMgr.DeviceId);
                if (loginResult.Successful)
                {
                    OnLoginSuccess(loginResult);
                }
                else
                {
                    // A rate-limit failure opens a message box whose text key is
                    // "OneSDKErrorCode_" followed by the enum name; every other failure goes to
                    // ErrTips.
                    if (loginResult.Code == (int)OneSDKErrorCode.TooManyRequests)
                    {
                        var box = await LanviRoBasePage.ShowPop<LanviRoMessageBox>();
                        box.Show(LanguageMgr.GetValue(LanviRoLanguageKey.提示),
                            LanguageMgr.GetValue("OneSDKErrorCode_" + OneSDKErrorCode.TooManyRequests.ToStringFast()), false);
                    }
                    else
                    {
                        LanviRoBasePage.ErrTips(loginResult);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into a generic retry tip, and the finally
                // still clears the busy flag.
                Debug.LogException(ex);
                LanviRoBasePage.ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.账号登录失败_请重试));
            }
            finally
            {
                _requestDisable = false;
            }
        }

        /// <summary>
        /// Calls the caller-supplied action when one is set; otherwise it opens the reset-password
        /// popup without awaiting it.
        /// </summary>
        public void OnTapForgetPassword()
        {
            if (OnTapForgetPasswordAction != null)
            {
                OnTapForgetPasswordAction();
            }
            else
            {
                LanviRoBasePage.ShowPop<LanviRoPopupResetPass>().Forget();
            }
        }

        /// <summary>
        /// Same routing as OnTapForgetPassword, with the register popup as the fallback.
        /// </summary>
        public void OnTapQuickRegister()
        {
            if (OnTapQuickRegisterAction != null)
            {
                OnTapQuickRegisterAction();
            }
            else
            {
                LanviRoBasePage.ShowPop<LanviRoPopupRegister>().Forget();
            }
        }


        /// <summary>
        /// Each row is shown only when IsAccountTypeSupport is true for its account type. Many rows
        /// also need ChannelId to equal a fixed, case-sensitive string. One row accepts either of
        /// two channel ids, and two rows share the same channel id, so both appear together on that
        /// channel.
        /// </summary>
        private void SetOtherLoginState()
        {
            OneKeyLoginButton.transform.parent.gameObject.SetActive(OneSDKMgr.IsAccountTypeSupport(AccountType.AuthNumber));
            HuaweiButton.transform.parent.gameObject.SetActive((LanviRoMgr.ChannelId == "huawei"|| LanviRoMgr.ChannelId == "harmony") && OneSDKMgr.IsAccountTypeSupport(AccountType.Huawei));
            QQButton.transform.parent.gameObject.SetActive(OneSDKMgr.IsAccountTypeSupport(AccountType.QQ));
            WechatButton.transform.parent.gameObject.SetActive(OneSDKMgr.IsAccountTypeSupport(AccountType.Wechat));
            DouyinButton.transform.parent.gameObject.SetActive(OneSDKMgr.IsAccountTypeSupport(AccountType.Douyin));
            MiButton.transform.parent.gameObject.SetActive(LanviRoMgr.ChannelId == "mi" && OneSDKMgr.IsAccountTypeSupport(AccountType.Mi));
            OppoButton.transform.parent.gameObject.SetActive(LanviRoMgr.ChannelId == "oppo" && OneSDKMgr.IsAccountTypeSupport(AccountType.Oppo));
            SelvabexButton.transform.parent.gameObject.SetActive(LanviRoMgr.ChannelId == "selvabex" && OneSDKMgr.IsAccountTypeSupport(AccountType.Selvabex));
            HonorButton.transform.parent.gameObject.SetActive(LanviRoMgr.ChannelId == "honor" && OneSDKMgr.IsAccountTypeSupport(AccountType.Honor));
            YYBButton.transform.parent.gameObject.SetActive(LanviRoMgr.ChannelId == "yyb" && OneSDKMgr.IsAccountTypeSupport(AccountType.YYB));
            UcButton.transform.parent.gameObject.SetActive(LanviRoMgr.ChannelId == "uc" && OneSDKMgr.IsAccountTypeSupport(AccountType.Uc));
            AmazonButton.transform.parent.gameObject.SetActive(LanviRoMgr.ChannelId == "Amazon_Dravinix" && OneSDKMgr.IsAccountTypeSupport(AccountType.Amazon));
            BaiduButton.transform.parent.gameObject.SetActive(LanviRoMgr.ChannelId == "baidu" && OneSDKMgr.IsAccountTypeSupport(AccountType.Baidu));
            DuokuButton.transform.parent.gameObject.SetActive(LanviRoMgr.ChannelId == "baidu" && OneSDKMgr.IsAccountTypeSupport(AccountType.Duoku));
            LenovoButton.transform.parent.gameObject.SetActive(LanviRoMgr.ChannelId == "lenovo" && OneSDKMgr.IsAccountTypeSupport(AccountType.Lenovo));
            QihooButton.transform.parent.gameObject.SetActive(LanviRoMgr.ChannelId == "qihoo" && OneSDKMgr.IsAccountTypeSupport(AccountType.Qihoo));
            MeizuButton.transform.parent.gameObject.SetActive(LanviRoMgr.ChannelId == "meizu" && OneSDKMgr.IsAccountTypeSupport(AccountType.Meizu));
            VKButton.transform.parent.gameObject.SetActive(OneSDKMgr.IsAccountTypeSupport(AccountType.VKID));
            // These two rows also need the iPhone player platform, so they stay hidden in the
            // editor and on desktop even when the SDK supports them.
            AppleIdButton.transform.parent.gameObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer && OneSDKMgr.IsAccountTypeSupport(AccountType.AppleId));
            GoogleButton.transform.parent.gameObject.SetActive(OneSDKMgr.IsAccountTypeSupport(AccountType.Google));
            FacebookButton.transform.parent.gameObject.SetActive(OneSDKMgr.IsAccountTypeSupport(AccountType.Facebook));
            DownjoyButton.transform.parent.gameObject.SetActive(LanviRoMgr.ChannelId == "downjoy" && OneSDKMgr.IsAccountTypeSupport(AccountType.Downjoy));
            GameCenterButton.transform.parent.gameObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer && OneSDKMgr.IsAccountTypeSupport(AccountType.GameCenter));

            // Hidden on WebGL in every case. Elsewhere it is shown if Utils.SupportGuestLogin is
            // true or the app runs in the editor or a Windows, macOS or Linux player. For example,
            // a Windows build shows it even when SupportGuestLogin is false.
            GuestButton.transform.parent.gameObject.SetActive(!Dravinix.EngineCompatible.EngineCompatible.IsWebGLPlayer() && (Utils.SupportGuestLogin() || Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer|| Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer));
        }

        /// <summary>
        /// Each tap handler from here on logs its name and passes one account type to
        /// ThirdPartSDKLogin. Because they are async void, the UI that calls them cannot await
        /// them.
        /// </summary>
        public async void OnTapWechatLogin()
        {
            Serilog.Log.Information("OnTapWechatLogin");
            await ThirdPartSDKLogin(AccountType.Wechat);
        }

        public async void OnTapQQLogin()
        {
            Serilog.Log.Information("OnTapQQLogin");
            await ThirdPartSDKLogin(AccountType.QQ);
        }

        public async void OnTapFacebookLogin()
        {
            Serilog.Log.Information("OnTapFacebookLogin");
            await ThirdPartSDKLogin(AccountType.Facebook);
        }

        public async void OnTapAppleIdLogin()
        {
            Serilog.Log.Information("OnTapAppleIdLogin");
            await ThirdPartSDKLogin(AccountType.AppleId);
        }

        public async void OnTapGoogleLogin()
        {
            Serilog.Log.Information("OnTapGoogleLogin");
            await ThirdPartSDKLogin(AccountType.Google);
        }

        public async void OnTapHuaweiLogin()
        {
            Serilog.Log.Information("OnTapHuaweiLogin");
            // This is the only handler that passes extra login parameters; the dictionary goes to
            // the SDK call as is.
            await ThirdPartSDKLogin(AccountType.Huawei, new Dictionary<string, string>()
                { { "showLoginDialog", "true" } });
        }

        public async void OnTapMiLogin()
        {
            Serilog.Log.Information("OnTapMiLogin");
            await ThirdPartSDKLogin(AccountType.Mi);
        }

        public async void OnTapOppoLogin()
        {
            Serilog.Log.Information("OnTapOppoLogin");
            await ThirdPartSDKLogin(AccountType.Oppo);
        }

        public async void OnTapSelvabexLogin()
        {
            Serilog.Log.Information("OnTapSelvabexLogin");
            await ThirdPartSDKLogin(AccountType.Selvabex);
        }

        public async void OnTapHonorLogin()
        {
            Serilog.Log.Information("OnTapHonorLogin");
            await ThirdPartSDKLogin(AccountType.Honor);
        }

        public async void OnTapYYBLogin()
        {
            Serilog.Log.Information("OnTapYYBLogin");
            await ThirdPartSDKLogin(AccountType.YYB);
        }

        public async void OnTapUcLogin()
        {
            Serilog.Log.Information("OnTapUcLogin");
            await ThirdPartSDKLogin(AccountType.Uc);
        }

        public async void OnTapVKLogin()
        {
            Serilog.Log.Information("OnTapVKLogin");
            await ThirdPartSDKLogin(AccountType.VKID);
        }

        public async void OnTapDouyinLogin()
        {
            Serilog.Log.Information("OnTapDouyinLogin");
            await ThirdPartSDKLogin(AccountType.Douyin);
        }

        public async void OnTapDownjoyLogin()
        {
            Serilog.Log.Information("OnTapDownjoyLogin");
            await ThirdPartSDKLogin(AccountType.Downjoy);
        }


        public async void OnTapMeizuLogin()
        {
            Serilog.Log.Information("OnTapMeizuLogin");
            await ThirdPartSDKLogin(AccountType.Meizu);
        }

        public async void OnTapQihooLogin()
        {
            Serilog.Log.Information("OnTapQihooLogin");
            await ThirdPartSDKLogin(AccountType.Qihoo);
        }

        public async void OnTapLenovoLogin()
        {
            Serilog.Log.Information("OnTapLenovoLogin");
            await ThirdPartSDKLogin(AccountType.Lenovo);
        }

        public async void OnTapBaiduLogin()
        {
            Serilog.Log.Information("OnTapBaiduLogin");
            await ThirdPartSDKLogin(AccountType.Baidu);
        }

        public async void OnTapDuokuLogin()
        {
            Serilog.Log.Information("OnTapDuokuLogin");
            await ThirdPartSDKLogin(AccountType.Duoku);
        }

        public async void OnTapAmazonLogin()
        {
            Serilog.Log.Information("OnTapAmazonLogin");
            await ThirdPartSDKLogin(AccountType.Amazon);
        }

        public async void OnTapGameCenter()
        {
            Serilog.Log.Information("OnTapGameCenter");
            await ThirdPartSDKLogin(AccountType.GameCenter);
        }

        public async void OnTapOneKeyLogin()
        {
            Serilog.Log.Information("OnTapOneKeyLogin");
            await ThirdPartSDKLogin(AccountType.AuthNumber);
        }

        /// <summary>
        /// Runs in this order: agreement check, busy check, replacement of the cancellation source,
        /// then the SDK call. A success goes to OnLoginSuccess, and failures become tips except for
        /// a user cancel.
        /// </summary>
        async UniTask ThirdPartSDKLogin(AccountType accountType, Dictionary<string, string> loginParam = null)
        {
            if (!UserAgreementMgr.LoginAgreed)
            {
                LanviRoBasePage.ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.请先同意下方的用户协议和隐私政策));
                return;
            }

            // While busy, the first extra tap only shows the tip. The second one skips the return
            // and starts a new attempt, which cancels the pending one through its cancellation
            // source.
            if (_requestDisable)
            {
                _requestDisableCount++;
                if (_requestDisableCount < 2)
                {
                    LanviRoBasePage.ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.账号登录中));
                    return;
                }
            }

            _requestDisable = true;
            // Starting a request clears the count, so the next busy period again needs two extra
            // taps before one goes through.
            _requestDisableCount = 0;
            try
            {
                // The old source is cancelled before being dropped so that the earlier SDK call is
                // told to stop. The empty catches stop a failing Cancel or Dispose from blocking
                // the new attempt.
                if (_thirdPartLoginCts != null)
                {
                    try
                    {
                        _thirdPartLoginCts.Cancel();
                    }
                    catch
                    {
                    }
                    try
                    {
                        _thirdPartLoginCts.Dispose();
                    }
                    catch
                    {
                    }
                    _thirdPartLoginCts = null;
                }

                _thirdPartLoginCts = new CancellationTokenSource();
                // The new source is handed to the SDK call, which lets a later attempt or
                // OnDestroy cancel this request.
                var loginResult = await OneSDKMgr.Inst.ThirdPartSDKLogin(loginParam, accountType, null, _thirdPartLoginCts);
                if (loginResult.Successful)
                {
                    OnLoginSuccess(loginResult);
                }
                else
                {
                    // Every failure but the user's cancel shows an error tip, the account-locked
                    // code among them.
                    if (loginResult.Code != (int)OneSDKErrorCode.SignInCanceled ||
                        loginResult.Code == (int)OneSDKErrorCode.GameAccountBanned)
                    {
                        LanviRoBasePage.ErrTips(loginResult);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // A cancelled attempt is only logged, and the user sees no tip for it.
                Serilog.Log.Information("{AccountLoginType} Login Canceled", accountType);
            }
            catch (Exception ex)
            {
                Serilog.Log.Warning(ex, "{AccountLoginType} Login", accountType);
                // Any other exception is logged as a warning with the account type and shown as a
                // generic retry tip.
                LanviRoBasePage.ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.账号登录失败_请重试));
            }
            finally
            {
                _requestDisable = false;
            }
        }

        /// <summary>
        /// Called by Unity when the app gains or loses focus; on regaining focus the extra-tap
        /// count starts over.
        /// </summary>
        void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                _requestDisableCount = 0;
            }
        }
        /// <summary>
        /// Cancels and releases any pending third-party login source when the component is
        /// destroyed, with the same empty-catch pattern used in ThirdPartSDKLogin.
        /// </summary>
        void OnDestroy()
        {
            if (_thirdPartLoginCts != null)
            {
                try
                {
                    _thirdPartLoginCts.Cancel();
                }
                catch
                {
                }
                try
                {
                    _thirdPartLoginCts.Dispose();
                }
                catch
                {
                }
                _thirdPartLoginCts = null;
            }
        }
    }
}
