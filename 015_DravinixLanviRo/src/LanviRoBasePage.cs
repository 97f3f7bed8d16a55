/*
 * Base for full-screen SDK pages, plus static UI helpers they share. The static helpers load
 * prefabs by name through Loader and place them under UIParent: pages by PageType, popups inside a
 * dimming mask, and tips and welcome banners. Each instance keeps a back stack in _subPages, where
 * ShowSub pushes and OnTapBack pops, and both show Back only while two or more entries are
 * stacked. The remaining statics turn invalid input into localized tips and set up the
 * calling-code dropdown and the resend countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;

namespace Dravinix.LanviRo
{
    /// <summary>
    /// One entry in a page's back stack: the object to activate, the title restored when back
    /// returns to it, and a callback run at that moment.
    /// </summary>
    public class SubPage
    {
        public GameObject Page;
        public string Title;
        public Action OnBack;
    }

    public abstract class LanviRoBasePage : MonoBehaviour
    {
        /// <summary>
        /// Maps each page type to the prefab name Show loads, so two types can open the same
        /// prefab; a PageType missing here makes the indexer in Show throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<PageType, string> PageTypeMap = new Dictionary<PageType, string>
        {
            { PageType.GuidePage, "FirstPage" },
            { PageType.LoginPage, "SecondPage" },
            { PageType.MainPage, "ThirdPage" },
            { PageType.AccountSetting, "ThirdPage" } // the account center page, whose first tab is the settings
        };

        /// <summary>
        /// Back stack whose Last entry is the visible sub-page; ShowSub pushes or replaces entries,
        /// while OnTapBack and ClearSubPages pop them.
        /// </summary>
        private readonly LinkedList<SubPage>
            _subPages = new LinkedList<SubPage>();

        public Text Title;
        public GameObject Back;
        /// <summary>
        /// When assigned, Start pushes it as the untitled first entry of the stack.
        /// </summary>
        public GameObject Sub_Cur;
        /// <summary>
        /// Static and overwritten by every Show call, so it refers only to the newest page; Show
        /// does not destroy the page it replaces.
        /// </summary>
        public static GameObject Page_Cur;

        private static Transform _uiParent;
        /// <summary>
        /// Looked up lazily and cached; "LanviRoParent" is preferred and "PopParent" is the
        /// fallback. While neither exists it stays null and the search repeats on each access.
        /// </summary>
        public static Transform UIParent
        {
            get
            {
                if (_uiParent == null)
                {
                    GameObject parent = GameObject.Find("LanviRoParent");
                    if (parent != null)
                    {
                        _uiParent = parent.transform;
                    }
                    else
                    {
                        parent = GameObject.Find("PopParent");
                        if (parent != null)
                        {
                            _uiParent = parent.transform;
                        }
                    }
                }

                return _uiParent;
            }
        }

        public virtual void Start()
        {
            if (Sub_Cur != null)
            {
                ShowSub(Sub_Cur); 
            }
        }

        public static async UniTask Show(PageType pageType)
        {
            // Both checks in Show only log: with no parent the page is created at the scene root,
            // and with no prefab Instantiate receives null and throws.
            if (UIParent == null)
            {
                Debug.LogErrorFormat("UIParent is null");
            }
            
            string pageName = PageTypeMap[pageType];
            var resource = await Loader.LoadLanviRoAssetAsync<GameObject>(pageName);
            if (resource == null)
            {
                Debug.LogErrorFormat("Can't find resource {0}", pageName);
            }

            Page_Cur = GameObject.Instantiate(resource, UIParent);
        }

        /// <summary>
        /// The popup prefab must share its name with T and carry a LanviRoBasePopup, which is
        /// given the mask so closing the popup also removes it.
        /// </summary>
        public static async UniTask<T> ShowPop<T>() where T : UnityEngine.Object
        {
            if (UIParent == null)
            {
                Debug.LogErrorFormat("UIParent is null");
            }

            var resource = await Loader.LoadLanviRoAssetAsync<GameObject>(typeof(T).Name);
            if (resource == null)
            {
                Debug.LogErrorFormat("Can't find resource {0}", typeof(T).Name);
                return null;
            }
            
            var mask = CreateMaskPanel(); 
            Debug.Log($"ShowPop: {resource.name}");
            var pop = GameObject.Instantiate(resource, mask.transform);
            // Instantiate adds "(Clone)" to the name; resetting it keeps the object named exactly
            // after T.
            pop.name = resource.name;
            var popup = pop.GetComponent<LanviRoBasePopup>();
            popup.SetPopupBg(mask);
            return pop.GetComponent<T>();
        }

        /// <summary>
        /// Anchors from 0 to 1 with zero offsets stretch the panel over all of UIParent, and as a
        /// raycast target its half-transparent black image swallows clicks meant for the UI behind
        /// the popup.
        /// </summary>
        private static GameObject CreateMaskPanel()
        {
            var panel = new GameObject("MaskPanel");
            panel.transform.SetParent(UIParent, false);
            RectTransform rt = panel.AddComponent<RectTransform>();
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;
            Image img = panel.AddComponent<Image>();
            img.color = new Color(0, 0, 0, 0.5f);
            img.raycastTarget = true;
            return panel;
        }

        /// <summary>
        /// Pushing the object already on top is ignored, even with a new title. A null title keeps
        /// the current header but is stored as null, so going back to this entry later passes null
        /// to SetTitle. With removeLast the top is replaced instead of stacked: for [A, B],
        /// ShowSub(C, removeLast: true) yields [A, C].
        /// </summary>
        protected void ShowSub(GameObject sub, string title =null, Action onBack =null, bool removeLast = false)
        {
            if (_subPages.Last != null && _subPages.Last.Value.Page.Equals(sub))
            {
                Debug.LogFormat("当前页面已显示： {0}", title);
                return;
            }
            
            if (title != null)
            {
                Title.text = title;
            }
            
            _subPages.Last?.Value.Page.SetActive(false);
            
            if (removeLast)
            {
                _subPages.RemoveLast();
            }
            
            SubPage page = new SubPage()
            {
                Page = sub,
                Title = title,
                OnBack = onBack,
            };
            _subPages.AddLast(page);
            
            page = _subPages.Last.Value;
            page.Page.SetActive(true);
            Back?.SetActive(_subPages.Count > 1);
        }

        /// <summary>
        /// As an async void method it returns to its caller at the first await, so the validators
        /// below return false before the tip exists, and callers cannot await it or catch its
        /// failures.
        /// </summary>
        public static async void ShowTips(string msg)
        {
            if (UIParent == null)
            {
                Debug.LogErrorFormat("UIParent is null");
            }
            
            var resource = await Loader.LoadLanviRoAssetAsync<GameObject>(nameof(LanviRoTips));
            var go = GameObject.Instantiate(resource, UIParent);
            if (go)
            {
                go.GetComponent<LanviRoTips>().SetContent(msg);
            }
        }
        
        public static async void ShowWelcome(string welcomeText)
        {
            if (UIParent == null)
            {
                Debug.LogErrorFormat("UIParent is null");
            }
            
            var resource = await Loader.LoadLanviRoAssetAsync<GameObject>(nameof(LanviRoWelcome));
            var go = GameObject.Instantiate(resource, UIParent);
            if (go)
            {
                go.GetComponent<LanviRoWelcome>().SetWelcomeText(welcomeText);
            }
        }

        public static async void ShowPay(string roleId, string productName, string displayPrice, string currency, decimal decimalPrice,
            Action<PayWay, Dictionary<string, string>, int> btnAction)
        {
            // The order details and the button callback are passed to the popup unchanged.
            var pay = await ShowPop<LanviRoPopupPay>();
            pay.UpdateItem(roleId, productName, displayPrice, currency, decimalPrice, btnAction);
        }


        public static Action UseCouponAction { get; set; }

        /// <summary>
        /// A null result shows nothing. When IsDefinedFast accepts the code, the key is
        /// "OneSDKErrorCode_" plus ToStringFast's text; otherwise the raw integer is used, so a
        /// code of 123 outside the enum looks up "OneSDKErrorCode_123".
        /// </summary>
        public static void ErrTips(ApiResult apiResult)
        {
            if (apiResult == null)
            {
                return;
            }

            OneSDKErrorCode code = (OneSDKErrorCode)apiResult.Code;
            var msg = code.IsDefinedFast()
                ? LanguageMgr.GetValue("OneSDKErrorCode_" + code.ToStringFast(null))
                : LanguageMgr.GetValue("OneSDKErrorCode_" + apiResult.Code.ToString());

            ShowTips(msg);
        }
        
        public static void ErrTips(OneSDKErrorCode errorCode)
        {
            var msg = LanguageMgr.GetValue("OneSDKErrorCode_" + errorCode.ToStringFast(null));
            ShowTips(msg);
        }

        /// <summary>
        /// Emptiness is reported before format, so only one tip shows; the format rule for the
        /// given country code is left to OneSDKMgr.
        /// </summary>
        public static bool CheckInputPhone(string countryCode, string phoneNumber)
        {
            if (string.IsNullOrEmpty(phoneNumber))
            {
                ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.手机号码不能为空));
                return false;
            }

            if (!OneSDKMgr.Inst.IsValidPhoneNumber(countryCode, phoneNumber)) 
            {
                ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.手机号码格式不正确));
                return false;
            }

            return true;
        }

        public static bool CheckInputPhone(string phoneNumber)
        {
            if (string.IsNullOrEmpty(phoneNumber))
            {
                ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.手机号码不能为空));
                return false;
            }

            return true;
        }

        public static bool CheckInputEmail(string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.邮箱不能为空));
                return false;
            }

            if (!Utils.EmailRegex.IsMatch(email))
            {
                ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.邮箱格式不正确));
                return false;
            }
            return true;
        }

        public static bool CheckInputPass(string password)
        {
            if (String.IsNullOrEmpty(password))
            {
                ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.密码不能为空));
                return false;
            }

            // A password that is too long also fails here and gets the same length tip as a short
            // one.
            if (!ValidPassword(password))
            {
                ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.密码不能小于6位));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts lengths from minLength to maxLength inclusive, 6 to 16 by default: 5 or 17
        /// characters fail, while 6 and 16 pass.
        /// </summary>
        private static bool ValidPassword(string password, int minLength =6, int maxLength=16)
        {
            if (String.IsNullOrEmpty(password) || password.Length < minLength || password.Length > maxLength)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only length is checked, so exactly six characters of any kind pass; with tip false it
        /// validates without showing anything.
        /// </summary>
        public static bool CheckInputSmsCode(string smsCode, bool tip = true)
        {
            if (string.IsNullOrEmpty(smsCode))
            {
                if (tip)
                {
                    ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.验证码不能为空));
                }

                return false;
            }

            if (smsCode.Length != 6)
            {
                if (tip)
                {
                    ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.验证码格式不正确));
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Disables the Button component on the label's object, updates the label once a second,
        /// then restores the button, the send label and the original color. The post-decrement
        /// formats the value before it drops, so a start of 60 shows 60 down to 1 over about 60
        /// seconds.
        /// </summary>
        public static IEnumerator RunCountdownTime(Text getSmsCodeText, int countdownTime)
        {
            getSmsCodeText.gameObject.GetComponent<Button>().enabled = false;
            var color = getSmsCodeText.color;
            while (countdownTime > 0)
            {
                getSmsCodeText.text = LanguageMgr.GetValue(LanviRoLanguageKey.重新发送, (countdownTime--));
                getSmsCodeText.color = Color.gray;
                yield return new WaitForSeconds(1);
            }

            getSmsCodeText.gameObject.GetComponent<Button>().enabled = true;
            getSmsCodeText.text = LanguageMgr.GetValue(LanguageMgr.GetValue(LanviRoLanguageKey.发送));
            getSmsCodeText.color = color;
        }

        /// <summary>
        /// Options are added in list order, so an option index equals its index in
        /// SupportCallingCountryCodes, which GetCallingCountryCode relies on. The first code is
        /// preselected, and with one option or none the dropdown is locked.
        /// </summary>
        public static void InitCustomDropDown(CustomDropDown ctDropdown)
        {
            ctDropdown.ClearOptions();
            foreach (var info in OneSDKMgr.Inst.SupportCallingCountryCodes)
            {
                ctDropdown.AddCustomOption(info.LocalizedCountryName, "+" + info.CallingCountryCode);
            }
            if (OneSDKMgr.Inst.SupportCallingCountryCodes.Count >= 1)
            {
                ctDropdown.SetSelectedOption(null, OneSDKMgr.Inst.SupportCallingCountryCodes[0].CallingCountryCode);
            }
            if (ctDropdown.options.Count <= 1)
            {
                ctDropdown.interactable = false;
            }
        }

        public static string GetCallingCountryCode(CustomDropDown ctDropdown)
        {
            // An index outside the list throws, so the options and the list must stay in step.
            var code = OneSDKMgr.Inst.SupportCallingCountryCodes[ctDropdown.value].CallingCountryCode;
            return code;
        }

        /// <summary>
        /// Pops the visible entry and reactivates the one below with its stored title, then runs
        /// that entry's OnBack; the bottom entry is never popped. For [A, B, C] the result is [A,
        /// B] with B shown.
        /// </summary>
        public void OnTapBack()
        {
            if (_subPages.Count > 1)
            {
                _subPages.Last.Value.Page.SetActive(false);
                _subPages.RemoveLast();
                SetTitle(_subPages.Last.Value.Title);
                _subPages.Last.Value.Page.SetActive(true);
                _subPages.Last.Value.OnBack?.Invoke();
            }

            Back?.SetActive(_subPages.Count > 1);
        }

        /// <summary>
        /// Hides and removes every entry, so no sub-page stays visible; the title and the Back
        /// button are left unchanged.
        /// </summary>
        public void ClearSubPages()
        {
            while (_subPages.Last != null)
            {
                _subPages.Last.Value.Page.SetActive(false);
                _subPages.RemoveLast();
            }
        }

        public void SetTitle(string title)
        {
            if (Title != null)
            {
                Title.text = title;
            }
        }

        /// <summary>
        /// Destroys the whole page object together with its children.
        /// </summary>
        public void Close()
        {
            Destroy(this.gameObject);
        }

    }
}
