// The account center's, the login popup's and the store's payment jobs the host plays by name.
// register, pwdlogin and resetpwd are played at the login popup at the start (host/AccountLogin.cs), account in the
// account center (host/AccountCenter.cs), buy and store in the store (host/AccountStore.cs).
using System;
using System.Collections.Generic;
using Dravinix.LanviRo;
using Dravinix.OneSDK;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    public static partial class Program
    {
        static Job AccountJobs(string name) => name switch
        {
            "register" or "pwdlogin" or "resetpwd" => PlayedAtLoginPopup,
            "account" => AccountCenterJob,
            "buy" => BuyJob,
            "store" => StoreJob,
            _ => null,
        };

        // A run starts afresh (called by ResetRunState).
        static void ResetAccountRunState()
        {
            _popupStep = 0;
            _accountTipShown = null;
            _accountTip = null;
            RemovePayApp();
        }

        // The login popup's jobs were played before the main page, when the popup showed.
        static bool PlayedAtLoginPopup(Component main) =>
            AccountSay("this job was played at the login popup at the start (see above)");

        // A job's steps in order: each is tried every frame until it says it is done (JobStep counts the steps done);
        // true once all are. The account UI's tips are reported meanwhile.
        static bool AccountSteps(params Func<bool>[] steps)
        {
            ReportAccountTips();
            if (JobStep < steps.Length && steps[JobStep]()) JobStep++;
            return JobStep >= steps.Length;
        }

        static bool AccountSay(string text)
        {
            Console.WriteLine($"host: {text} (frame {EngineLoop.FrameCount})");
            return true;
        }

        // The account UI's component of this type that shows (active in the hierarchy), or null.
        static T ActiveUi<T>() where T : Component
        {
            foreach (var c in Object.FindObjectsOfType<T>())
                if (c.gameObject.activeInHierarchy) return c;
            return null;
        }

        // A tap on a toggle (or a button not wired to a handler) the player sees, through the event system.
        static void TapAccountControl(Selectable control, Component owner) => PendingTaps.Enqueue((control, owner, null));

        // The account UI's tip (LanviRoTips), once each time one shows; _accountTips counts them.
        static LanviRoTips _accountTipShown;
        static string _accountTip;
        static int _accountTips;
        static void ReportAccountTips()
        {
            var tip = ActiveUi<LanviRoTips>();
            var text = tip != null && tip.content != null ? tip.content.text : null;
            if (tip == _accountTipShown && text == _accountTip) return;
            _accountTipShown = tip;
            _accountTip = text;
            if (text == null) return;
            _accountTips++;
            AccountSay($"the account UI's tip \"{text}\" shows");
        }

        // The last verify code the sign-in stand-in sent to an account (as the SMS or mail brings it), and whether a new
        // one has come since the player asked (the code before is kept; a minute's wait takes the same code).
        static string _accountCodeBefore;
        static int _accountCodeAskedFrame;
        static void AskedForCode(string account)
        {
            _accountCodeBefore = GameServerStandIn.GameServer.LastVerifyCode(account);
            _accountCodeAskedFrame = EngineLoop.FrameCount;
        }
        static string NewCode(string account)
        {
            var code = GameServerStandIn.GameServer.LastVerifyCode(account);
            return code != null && (code != _accountCodeBefore || EngineLoop.FrameCount - _accountCodeAskedFrame > 60) ? code : null;
        }

        // What the account UI's prefab holds beyond its serialized fields (called by ResolveAccountUiPrefab): the input
        // type dropdown lists its two types; the account center's real-name panel carries its form; the verify popup's code
        // field is wired to its check; the pay popup's pay way toggles are toggles of its group, each named after
        // its pay way (the popup reads the chosen way from the name), none chosen.
        static void CompleteAccountUiPrefab(GameObject prefab)
        {
            foreach (var input in prefab.GetComponentsInChildren<InputTypeObject>(true))
                if (input.InputTypeDropDown != null && input.InputTypeDropDown.options.Count == 0)
                    input.InputTypeDropDown.options = new List<Dropdown.OptionData> { new Dropdown.OptionData("Phone"), new Dropdown.OptionData("Email") };
            // The account center's real-name panel carries its form.
            foreach (var center in prefab.GetComponentsInChildren<ThirdPage>(true))
                if (center.Sub_Setting_SetRealName != null && center.Sub_Setting_SetRealName.GetComponent<SettingSetRealName>() == null)
                    FillSerializedFields(center.Sub_Setting_SetRealName.AddComponent<SettingSetRealName>(), 1);
            // The verify popup's code field lets its next button be tapped once a code is typed.
            foreach (var verify in prefab.GetComponentsInChildren<LanviRoPopupVerifyPhone>(true))
                UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(verify.VerifyCode.onValueChanged, verify.OnChangeVerifyCode);
            foreach (var pay in prefab.GetComponentsInChildren<LanviRoPopupPay>(true))
                foreach (var field in typeof(LanviRoPopupPay).GetFields())
                    if (field.FieldType == typeof(GameObject) && field.Name.EndsWith("PayToggle", StringComparison.Ordinal) && field.GetValue(pay) is GameObject go)
                    {
                        var way = field.Name.Substring(0, field.Name.Length - "Toggle".Length);
                        if (Enum.TryParse(way, out PayWay _)) go.name = way;
                        go.AddComponent<Toggle>().group = pay.PayTypeGroup;
                    }
        }

        // The device's payment app (the AliPay plugin), while a job buys: the pay popup offers it; a pay call opens it and
        // waits for the player, who does not pay (PayAppCancels answers the game as the app does when the player backs out).
        // Nothing else of the device changes.
        const string PayAppPlugin = "com.fenverix.onesdk.AliPay";
        static (int callIndex, string order)? _payAppOpen;
        static void InstallPayApp() => AndroidJavaObject.Device = (target, method, args) =>
        {
            if (method == "isPluginSupport" && args.Length > 0 && (args[0] as string) == PayAppPlugin) return true;
            if (method == "pay" && args.Length > 2 && (args[0] as string) == PayAppPlugin) _payAppOpen = ((int)args[1], args[2] as string);
            return null;
        };
        static void RemovePayApp()
        {
            AndroidJavaObject.Device = null;
            _payAppOpen = null;
        }

        // The payment app closes without a payment: it answers the pay call "user cancelled" through the SDK's result
        // callback, as the native side's message does (the binding helper's OnResult, called by name).
        static void PayAppCancels()
        {
            var answer = Newtonsoft.Json.JsonConvert.SerializeObject(new { i = _payAppOpen.Value.callIndex, result = new { code = (int)Dravinix.OneSDKErrorCode.IapUserCancel, data = "user cancelled" } });
            _payAppOpen = null;
            typeof(OneSDKBindingHelper).GetMethod("OnResult", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(OneSDKAndroidBinding.Helper, new object[] { answer });
        }
    }
}
