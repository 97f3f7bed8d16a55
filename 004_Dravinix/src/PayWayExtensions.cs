/*
 * Gives reflection-free helpers for the PayWay enum, built as hand-written switches, dictionaries
 * and literal arrays over the same 29 values. They map values to text and text back to values,
 * test whether a value or a name is among them, and list values, names and their count. Every
 * table uses the member's own identifier as its text, so the name, display and description forms
 * are currently identical. String lookups are exact, ordinal and case-sensitive, and the two
 * arrays share one fixed order, so GetValuesFast()[i] and GetNamesFast()[i] pair up. Nothing is
 * derived from the enum at run time, so adding, renaming or removing a PayWay member means editing
 * every switch, both dictionaries, both arrays and the count together.
 */
using System;
using System.Collections.Generic;

namespace Dravinix
{
    public static class PayWayExtensions
    {
        /// <summary>
        /// Maps each of the 29 values to its identifier text. Reading it with the indexer throws
        /// KeyNotFoundException for a value not listed, unlike ToDisplayFast, which can return a
        /// caller's default instead. The field is readonly, but the dictionary it holds is not, so
        /// an Add or Remove by any caller changes it for every user.
        /// </summary>
        public static readonly Dictionary<global::Dravinix.OneSDK.PayWay, string> DisplayNamesDictionary = new Dictionary<global::Dravinix.OneSDK.PayWay, string>()
        {
            { global::Dravinix.OneSDK.PayWay.TestPay, "TestPay" },
            { global::Dravinix.OneSDK.PayWay.WechatPay, "WechatPay" },
            { global::Dravinix.OneSDK.PayWay.AliPay, "AliPay" },
            { global::Dravinix.OneSDK.PayWay.Oppo, "Oppo" },
            { global::Dravinix.OneSDK.PayWay.Selvabex, "Selvabex" },
            { global::Dravinix.OneSDK.PayWay.Huawei, "Huawei" },
            { global::Dravinix.OneSDK.PayWay.Mi, "Mi" },
            { global::Dravinix.OneSDK.PayWay.Google, "Google" },
            { global::Dravinix.OneSDK.PayWay.ApplePay, "ApplePay" },
            { global::Dravinix.OneSDK.PayWay.WechatPayV2, "WechatPayV2" },
            { global::Dravinix.OneSDK.PayWay.Uc, "Uc" },
            { global::Dravinix.OneSDK.PayWay.Meizu, "Meizu" },
            { global::Dravinix.OneSDK.PayWay.Lenovo, "Lenovo" },
            { global::Dravinix.OneSDK.PayWay.Baidu, "Baidu" },
            { global::Dravinix.OneSDK.PayWay.Duoku, "Duoku" },
            { global::Dravinix.OneSDK.PayWay.Honor, "Honor" },
            { global::Dravinix.OneSDK.PayWay.Downjoy, "Downjoy" },
            { global::Dravinix.OneSDK.PayWay.Amazon, "Amazon" },
            { global::Dravinix.OneSDK.PayWay.QQPay, "QQPay" },
            { global::Dravinix.OneSDK.PayWay.DouyinPay, "DouyinPay" },
            { global::Dravinix.OneSDK.PayWay.YYB, "YYB" },
            { global::Dravinix.OneSDK.PayWay.Qihoo, "Qihoo" },
            { global::Dravinix.OneSDK.PayWay.RuStore, "RuStore" },
            { global::Dravinix.OneSDK.PayWay.Samsung, "Samsung" },
            { global::Dravinix.OneSDK.PayWay.WechatMiniPay, "WechatMiniPay" },
            { global::Dravinix.OneSDK.PayWay.WechatJSAPIPay, "WechatJSAPIPay" },
            { global::Dravinix.OneSDK.PayWay.DouyinMiniPay, "DouyinMiniPay" },
            { global::Dravinix.OneSDK.PayWay.HuaweiHarmony, "HuaweiHarmony" },
            { global::Dravinix.OneSDK.PayWay.EditorTestPay, "EditorTestPay" },
        };

        /// <summary>
        /// Holds the same keys and text as DisplayNamesDictionary but is a separate instance.
        /// Editing one does not change the other, and ToDescriptionFast does not read either
        /// dictionary.
        /// </summary>
        public static readonly Dictionary<global::Dravinix.OneSDK.PayWay, string> DisplayDescriptionsDictionary = new Dictionary<global::Dravinix.OneSDK.PayWay, string>()
        {
            { global::Dravinix.OneSDK.PayWay.TestPay, "TestPay" },
            { global::Dravinix.OneSDK.PayWay.WechatPay, "WechatPay" },
            { global::Dravinix.OneSDK.PayWay.AliPay, "AliPay" },
            { global::Dravinix.OneSDK.PayWay.Oppo, "Oppo" },
            { global::Dravinix.OneSDK.PayWay.Selvabex, "Selvabex" },
            { global::Dravinix.OneSDK.PayWay.Huawei, "Huawei" },
            { global::Dravinix.OneSDK.PayWay.Mi, "Mi" },
            { global::Dravinix.OneSDK.PayWay.Google, "Google" },
            { global::Dravinix.OneSDK.PayWay.ApplePay, "ApplePay" },
            { global::Dravinix.OneSDK.PayWay.WechatPayV2, "WechatPayV2" },
            { global::Dravinix.OneSDK.PayWay.Uc, "Uc" },
            { global::Dravinix.OneSDK.PayWay.Meizu, "Meizu" },
            { global::Dravinix.OneSDK.PayWay.Lenovo, "Lenovo" },
            { global::Dravinix.OneSDK.PayWay.Baidu, "Baidu" },
            { global::Dravinix.OneSDK.PayWay.Duoku, "Duoku" },
            { global::Dravinix.OneSDK.PayWay.Honor, "Honor" },
            { global::Dravinix.OneSDK.PayWay.Downjoy, "Downjoy" },
            { global::Dravinix.OneSDK.PayWay.Amazon, "Amazon" },
            { global::Dravinix.OneSDK.PayWay.QQPay, "QQPay" },
            { global::Dravinix.OneSDK.PayWay.DouyinPay, "DouyinPay" },
            { global::Dravinix.OneSDK.PayWay.YYB, "YYB" },
            { global::Dravinix.OneSDK.PayWay.Qihoo, "Qihoo" },
            { global::Dravinix.OneSDK.PayWay.RuStore, "RuStore" },
            { global::Dravinix.OneSDK.PayWay.Samsung, "Samsung" },
            { global::Dravinix.OneSDK.PayWay.WechatMiniPay, "WechatMiniPay" },
            { global::Dravinix.OneSDK.PayWay.WechatJSAPIPay, "WechatJSAPIPay" },
            { global::Dravinix.OneSDK.PayWay.DouyinMiniPay, "DouyinMiniPay" },
            { global::Dravinix.OneSDK.PayWay.HuaweiHarmony, "HuaweiHarmony" },
            { global::Dravinix.OneSDK.PayWay.EditorTestPay, "EditorTestPay" },
        };

        /// <summary>Parses string to enum value</summary>
        public static bool TryParse(string name, out global::Dravinix.OneSDK.PayWay value)
        {
            // A C# switch on a string compares ordinally and case-sensitively, so "wechatpay" or
            // "WechatPay " matches nothing. A null name matches no case either, and falls through
            // to the failure path without throwing.
            switch (name)
            {
                case "TestPay":{value = global::Dravinix.OneSDK.PayWay.TestPay; return true;}
                case "WechatPay":{value = global::Dravinix.OneSDK.PayWay.WechatPay; return true;}
                case "AliPay":{value = global::Dravinix.OneSDK.PayWay.AliPay; return true;}
                case "Oppo":{value = global::Dravinix.OneSDK.PayWay.Oppo; return true;}
                case "Selvabex":{value = global::Dravinix.OneSDK.PayWay.Selvabex; return true;}
                case "Huawei":{value = global::Dravinix.OneSDK.PayWay.Huawei; return true;}
                case "Mi":{value = global::Dravinix.OneSDK.PayWay.Mi; return true;}
                case "Google":{value = global::Dravinix.OneSDK.PayWay.Google; return true;}
                case "ApplePay":{value = global::Dravinix.OneSDK.PayWay.ApplePay; return true;}
                case "WechatPayV2":{value = global::Dravinix.OneSDK.PayWay.WechatPayV2; return true;}
                case "Uc":{value = global::Dravinix.OneSDK.PayWay.Uc; return true;}
                case "Meizu":{value = global::Dravinix.OneSDK.PayWay.Meizu; return true;}
                case "Lenovo":{value = global::Dravinix.OneSDK.PayWay.Lenovo; return true;}
                case "Baidu":{value = global::Dravinix.OneSDK.PayWay.Baidu; return true;}
                case "Duoku":{value = global::Dravinix.OneSDK.PayWay.Duoku; return true;}
                case "Honor":{value = global::Dravinix.OneSDK.PayWay.Honor; return true;}
                case "Downjoy":{value = global::Dravinix.OneSDK.PayWay.Downjoy; return true;}
                case "Amazon":{value = global::Dravinix.OneSDK.PayWay.Amazon; return true;}
                case "QQPay":{value = global::Dravinix.OneSDK.PayWay.QQPay; return true;}
                case "DouyinPay":{value = global::Dravinix.OneSDK.PayWay.DouyinPay; return true;}
                case "YYB":{value = global::Dravinix.OneSDK.PayWay.YYB; return true;}
                case "Qihoo":{value = global::Dravinix.OneSDK.PayWay.Qihoo; return true;}
                case "RuStore":{value = global::Dravinix.OneSDK.PayWay.RuStore; return true;}
                case "Samsung":{value = global::Dravinix.OneSDK.PayWay.Samsung; return true;}
                case "WechatMiniPay":{value = global::Dravinix.OneSDK.PayWay.WechatMiniPay; return true;}
                case "WechatJSAPIPay":{value = global::Dravinix.OneSDK.PayWay.WechatJSAPIPay; return true;}
                case "DouyinMiniPay":{value = global::Dravinix.OneSDK.PayWay.DouyinMiniPay; return true;}
                case "HuaweiHarmony":{value = global::Dravinix.OneSDK.PayWay.HuaweiHarmony; return true;}
                case "EditorTestPay":{value = global::Dravinix.OneSDK.PayWay.EditorTestPay; return true;}
            }

            // An out parameter must be assigned on every path, so a failed parse still sets value,
            // to TestPay. Since parsing "TestPay" also yields TestPay, only the returned bool
            // tells success from failure; for example TryParse("x", out v) gives v == TestPay and
            // false.
            value = global::Dravinix.OneSDK.PayWay.TestPay;
            return false;
        }

        /// <summary>
        /// Returns a string representation of an PayWay.
        /// </summary>
        public static string ToStringFast(this global::Dravinix.OneSDK.PayWay states, string defaultValue = null)
        {
            // This extension is called as payWay.ToStringFast() and returns the identifier for
            // each listed value without Enum.ToString's reflection. An integer cast to PayWay that
            // matches none of the cases falls past the switch to the default handling below.
            switch(states)
            {
                case global::Dravinix.OneSDK.PayWay.TestPay: return "TestPay";
                case global::Dravinix.OneSDK.PayWay.WechatPay: return "WechatPay";
                case global::Dravinix.OneSDK.PayWay.AliPay: return "AliPay";
                case global::Dravinix.OneSDK.PayWay.Oppo: return "Oppo";
                case global::Dravinix.OneSDK.PayWay.Selvabex: return "Selvabex";
                case global::Dravinix.OneSDK.PayWay.Huawei: return "Huawei";
                case global::Dravinix.OneSDK.PayWay.Mi: return "Mi";
                case global::Dravinix.OneSDK.PayWay.Google: return "Google";
                case global::Dravinix.OneSDK.PayWay.ApplePay: return "ApplePay";
                case global::Dravinix.OneSDK.PayWay.WechatPayV2: return "WechatPayV2";
                case global::Dravinix.OneSDK.PayWay.Uc: return "Uc";
                case global::Dravinix.OneSDK.PayWay.Meizu: return "Meizu";
                case global::Dravinix.OneSDK.PayWay.Lenovo: return "Lenovo";
                case global::Dravinix.OneSDK.PayWay.Baidu: return "Baidu";
                case global::Dravinix.OneSDK.PayWay.Duoku: return "Duoku";
                case global::Dravinix.OneSDK.PayWay.Honor: return "Honor";
                case global::Dravinix.OneSDK.PayWay.Downjoy: return "Downjoy";
                case global::Dravinix.OneSDK.PayWay.Amazon: return "Amazon";
                case global::Dravinix.OneSDK.PayWay.QQPay: return "QQPay";
                case global::Dravinix.OneSDK.PayWay.DouyinPay: return "DouyinPay";
                case global::Dravinix.OneSDK.PayWay.YYB: return "YYB";
                case global::Dravinix.OneSDK.PayWay.Qihoo: return "Qihoo";
                case global::Dravinix.OneSDK.PayWay.RuStore: return "RuStore";
                case global::Dravinix.OneSDK.PayWay.Samsung: return "Samsung";
                case global::Dravinix.OneSDK.PayWay.WechatMiniPay: return "WechatMiniPay";
                case global::Dravinix.OneSDK.PayWay.WechatJSAPIPay: return "WechatJSAPIPay";
                case global::Dravinix.OneSDK.PayWay.DouyinMiniPay: return "DouyinMiniPay";
                case global::Dravinix.OneSDK.PayWay.HuaweiHarmony: return "HuaweiHarmony";
                case global::Dravinix.OneSDK.PayWay.EditorTestPay: return "EditorTestPay";
            }
            // If no defaultValue is passed, an unlisted value throws ArgumentOutOfRangeException
            // naming states and carrying the value; any non-null default is returned instead. For
            // example, an unlisted value with ToStringFast("Unknown") yields "Unknown", while the
            // same call without an argument throws. Null cannot serve as the fallback result,
            // because it is what selects the throw.
            if(defaultValue == null) throw new ArgumentOutOfRangeException("states", states, null);
            return defaultValue;
        }

        /// <summary>
        /// Check enum value is defined
        /// </summary>
        /// <param name="states">requested value</param>
        public static bool IsDefinedFast(global::Dravinix.OneSDK.PayWay states)
        {
            // Returns true only for the 29 listed values. An integer cast to PayWay that matches
            // none of them, or a bitwise combination of members, reaches default and returns
            // false. The result follows this list, not the enum declaration, so a member added to
            // PayWay but not here counts as undefined.
            switch (states)
            {
                case global::Dravinix.OneSDK.PayWay.TestPay: return true;
                case global::Dravinix.OneSDK.PayWay.WechatPay: return true;
                case global::Dravinix.OneSDK.PayWay.AliPay: return true;
                case global::Dravinix.OneSDK.PayWay.Oppo: return true;
                case global::Dravinix.OneSDK.PayWay.Selvabex: return true;
                case global::Dravinix.OneSDK.PayWay.Huawei: return true;
                case global::Dravinix.OneSDK.PayWay.Mi: return true;
                case global::Dravinix.OneSDK.PayWay.Google: return true;
                case global::Dravinix.OneSDK.PayWay.ApplePay: return true;
                case global::Dravinix.OneSDK.PayWay.WechatPayV2: return true;
                case global::Dravinix.OneSDK.PayWay.Uc: return true;
                case global::Dravinix.OneSDK.PayWay.Meizu: return true;
                case global::Dravinix.OneSDK.PayWay.Lenovo: return true;
                case global::Dravinix.OneSDK.PayWay.Baidu: return true;
                case global::Dravinix.OneSDK.PayWay.Duoku: return true;
                case global::Dravinix.OneSDK.PayWay.Honor: return true;
                case global::Dravinix.OneSDK.PayWay.Downjoy: return true;
                case global::Dravinix.OneSDK.PayWay.Amazon: return true;
                case global::Dravinix.OneSDK.PayWay.QQPay: return true;
                case global::Dravinix.OneSDK.PayWay.DouyinPay: return true;
                case global::Dravinix.OneSDK.PayWay.YYB: return true;
                case global::Dravinix.OneSDK.PayWay.Qihoo: return true;
                case global::Dravinix.OneSDK.PayWay.RuStore: return true;
                case global::Dravinix.OneSDK.PayWay.Samsung: return true;
                case global::Dravinix.OneSDK.PayWay.WechatMiniPay: return true;
                case global::Dravinix.OneSDK.PayWay.WechatJSAPIPay: return true;
                case global::Dravinix.OneSDK.PayWay.DouyinMiniPay: return true;
                case global::Dravinix.OneSDK.PayWay.HuaweiHarmony: return true;
                case global::Dravinix.OneSDK.PayWay.EditorTestPay: return true;
                default: return false;
            }
        }

        /// <summary>
        /// Check enum value is defined
        /// </summary>
        /// <param name="states">requested value</param>
        public static bool IsDefinedFast(string states)
        {
            // Accepts exactly the names TryParse accepts, by the same ordinal, case-sensitive
            // rule, so IsDefinedFast(s) is true exactly when TryParse(s, out _) returns true. A
            // null name returns false.
            switch (states)
            {
                case "TestPay": return true;
                case "WechatPay": return true;
                case "AliPay": return true;
                case "Oppo": return true;
                case "Selvabex": return true;
                case "Huawei": return true;
                case "Mi": return true;
                case "Google": return true;
                case "ApplePay": return true;
                case "WechatPayV2": return true;
                case "Uc": return true;
                case "Meizu": return true;
                case "Lenovo": return true;
                case "Baidu": return true;
                case "Duoku": return true;
                case "Honor": return true;
                case "Downjoy": return true;
                case "Amazon": return true;
                case "QQPay": return true;
                case "DouyinPay": return true;
                case "YYB": return true;
                case "Qihoo": return true;
                case "RuStore": return true;
                case "Samsung": return true;
                case "WechatMiniPay": return true;
                case "WechatJSAPIPay": return true;
                case "DouyinMiniPay": return true;
                case "HuaweiHarmony": return true;
                case "EditorTestPay": return true;
                default: return false;
            }
        }

        /// <summary>Returns a string representation of an PayWay.</summary>
        public static string ToDisplayFast(this global::Dravinix.OneSDK.PayWay states, string defaultValue = null)
        {
            // Gives the same text as ToStringFast for every listed value, but is a separate
            // switch. Changing a display text here changes neither ToStringFast nor
            // DisplayNamesDictionary.
            switch (states)
            {
                case global::Dravinix.OneSDK.PayWay.TestPay: return "TestPay";
                case global::Dravinix.OneSDK.PayWay.WechatPay: return "WechatPay";
                case global::Dravinix.OneSDK.PayWay.AliPay: return "AliPay";
                case global::Dravinix.OneSDK.PayWay.Oppo: return "Oppo";
                case global::Dravinix.OneSDK.PayWay.Selvabex: return "Selvabex";
                case global::Dravinix.OneSDK.PayWay.Huawei: return "Huawei";
                case global::Dravinix.OneSDK.PayWay.Mi: return "Mi";
                case global::Dravinix.OneSDK.PayWay.Google: return "Google";
                case global::Dravinix.OneSDK.PayWay.ApplePay: return "ApplePay";
                case global::Dravinix.OneSDK.PayWay.WechatPayV2: return "WechatPayV2";
                case global::Dravinix.OneSDK.PayWay.Uc: return "Uc";
                case global::Dravinix.OneSDK.PayWay.Meizu: return "Meizu";
                case global::Dravinix.OneSDK.PayWay.Lenovo: return "Lenovo";
                case global::Dravinix.OneSDK.PayWay.Baidu: return "Baidu";
                case global::Dravinix.OneSDK.PayWay.Duoku: return "Duoku";
                case global::Dravinix.OneSDK.PayWay.Honor: return "Honor";
                case global::Dravinix.OneSDK.PayWay.Downjoy: return "Downjoy";
                case global::Dravinix.OneSDK.PayWay.Amazon: return "Amazon";
                case global::Dravinix.OneSDK.PayWay.QQPay: return "QQPay";
                case global::Dravinix.OneSDK.PayWay.DouyinPay: return "DouyinPay";
                case global::Dravinix.OneSDK.PayWay.YYB: return "YYB";
                case global::Dravinix.OneSDK.PayWay.Qihoo: return "Qihoo";
                case global::Dravinix.OneSDK.PayWay.RuStore: return "RuStore";
                case global::Dravinix.OneSDK.PayWay.Samsung: return "Samsung";
                case global::Dravinix.OneSDK.PayWay.WechatMiniPay: return "WechatMiniPay";
                case global::Dravinix.OneSDK.PayWay.WechatJSAPIPay: return "WechatJSAPIPay";
                case global::Dravinix.OneSDK.PayWay.DouyinMiniPay: return "DouyinMiniPay";
                case global::Dravinix.OneSDK.PayWay.HuaweiHarmony: return "HuaweiHarmony";
                case global::Dravinix.OneSDK.PayWay.EditorTestPay: return "EditorTestPay";
            }
            // Same rule for unlisted values as ToStringFast: it throws when no default is given,
            // and otherwise returns the caller's default.
            if(defaultValue == null) throw new ArgumentOutOfRangeException("states", states, null);
            return defaultValue;
        }

        /// <summary>Returns a string representation of an PayWay.</summary>
        public static string ToDescriptionFast(this global::Dravinix.OneSDK.PayWay states, string defaultValue = null)
        {
            // Returns the identifier text for each listed value from its own switch. It does not
            // consult DisplayDescriptionsDictionary, so a description changed in one place must be
            // changed in the other to keep them matching.
            switch (states)
            {
                case global::Dravinix.OneSDK.PayWay.TestPay: return "TestPay";
                case global::Dravinix.OneSDK.PayWay.WechatPay: return "WechatPay";
                case global::Dravinix.OneSDK.PayWay.AliPay: return "AliPay";
                case global::Dravinix.OneSDK.PayWay.Oppo: return "Oppo";
                case global::Dravinix.OneSDK.PayWay.Selvabex: return "Selvabex";
                case global::Dravinix.OneSDK.PayWay.Huawei: return "Huawei";
                case global::Dravinix.OneSDK.PayWay.Mi: return "Mi";
                case global::Dravinix.OneSDK.PayWay.Google: return "Google";
                case global::Dravinix.OneSDK.PayWay.ApplePay: return "ApplePay";
                case global::Dravinix.OneSDK.PayWay.WechatPayV2: return "WechatPayV2";
                case global::Dravinix.OneSDK.PayWay.Uc: return "Uc";
                case global::Dravinix.OneSDK.PayWay.Meizu: return "Meizu";
                case global::Dravinix.OneSDK.PayWay.Lenovo: return "Lenovo";
                case global::Dravinix.OneSDK.PayWay.Baidu: return "Baidu";
                case global::Dravinix.OneSDK.PayWay.Duoku: return "Duoku";
                case global::Dravinix.OneSDK.PayWay.Honor: return "Honor";
                case global::Dravinix.OneSDK.PayWay.Downjoy: return "Downjoy";
                case global::Dravinix.OneSDK.PayWay.Amazon: return "Amazon";
                case global::Dravinix.OneSDK.PayWay.QQPay: return "QQPay";
                case global::Dravinix.OneSDK.PayWay.DouyinPay: return "DouyinPay";
                case global::Dravinix.OneSDK.PayWay.YYB: return "YYB";
                case global::Dravinix.OneSDK.PayWay.Qihoo: return "Qihoo";
                case global::Dravinix.OneSDK.PayWay.RuStore: return "RuStore";
                case global::Dravinix.OneSDK.PayWay.Samsung: return "Samsung";
                case global::Dravinix.OneSDK.PayWay.WechatMiniPay: return "WechatMiniPay";
                case global::Dravinix.OneSDK.PayWay.WechatJSAPIPay: return "WechatJSAPIPay";
                case global::Dravinix.OneSDK.PayWay.DouyinMiniPay: return "DouyinMiniPay";
                case global::Dravinix.OneSDK.PayWay.HuaweiHarmony: return "HuaweiHarmony";
                case global::Dravinix.OneSDK.PayWay.EditorTestPay: return "EditorTestPay";
            }
            // Same rule for unlisted values as ToStringFast and ToDisplayFast: it throws without a
            // default and returns the default otherwise.
            if(defaultValue == null) throw new ArgumentOutOfRangeException("states", states, null);
            return defaultValue;
        }

        /// <summary>Retrieves an array of the values.</summary>
        public static global::Dravinix.OneSDK.PayWay[] GetValuesFast()
        {
            // Builds a new 29-element array on each call, so a caller may sort or overwrite it
            // without affecting later calls, at the cost of an allocation each time. The order
            // matches GetNamesFast; for example index 0 is TestPay and index 1 is WechatPay in
            // both.
            return new global::Dravinix.OneSDK.PayWay[]{global::Dravinix.OneSDK.PayWay.TestPay, global::Dravinix.OneSDK.PayWay.WechatPay, global::Dravinix.OneSDK.PayWay.AliPay, global::Dravinix.OneSDK.PayWay.Oppo, global::Dravinix.OneSDK.PayWay.Selvabex, global::Dravinix.OneSDK.PayWay.Huawei, global::Dravinix.OneSDK.PayWay.Mi, global::Dravinix.OneSDK.PayWay.Google, global::Dravinix.OneSDK.PayWay.ApplePay, global::Dravinix.OneSDK.PayWay.WechatPayV2, global::Dravinix.OneSDK.PayWay.Uc, global::Dravinix.OneSDK.PayWay.Meizu, global::Dravinix.OneSDK.PayWay.Lenovo, global::Dravinix.OneSDK.PayWay.Baidu, global::Dravinix.OneSDK.PayWay.Duoku, global::Dravinix.OneSDK.PayWay.Honor, global::Dravinix.OneSDK.PayWay.Downjoy, global::Dravinix.OneSDK.PayWay.Amazon, global::Dravinix.OneSDK.PayWay.QQPay, global::Dravinix.OneSDK.PayWay.DouyinPay, global::Dravinix.OneSDK.PayWay.YYB, global::Dravinix.OneSDK.PayWay.Qihoo, global::Dravinix.OneSDK.PayWay.RuStore, global::Dravinix.OneSDK.PayWay.Samsung, global::Dravinix.OneSDK.PayWay.WechatMiniPay, global::Dravinix.OneSDK.PayWay.WechatJSAPIPay, global::Dravinix.OneSDK.PayWay.DouyinMiniPay, global::Dravinix.OneSDK.PayWay.HuaweiHarmony, global::Dravinix.OneSDK.PayWay.EditorTestPay};
        }

        /// <summary>Retrieves an array of the values.</summary>
        public static string[] GetNamesFast()
        {
            // Also a fresh array per call, index-aligned with GetValuesFast. These are exactly the
            // strings that TryParse and IsDefinedFast(string) accept, in the same order as their
            // case lists.
            return new string[]{"TestPay", "WechatPay", "AliPay", "Oppo", "Selvabex", "Huawei", "Mi", "Google", "ApplePay", "WechatPayV2", "Uc", "Meizu", "Lenovo", "Baidu", "Duoku", "Honor", "Downjoy", "Amazon", "QQPay", "DouyinPay", "YYB", "Qihoo", "RuStore", "Samsung", "WechatMiniPay", "WechatJSAPIPay", "DouyinMiniPay", "HuaweiHarmony", "EditorTestPay"};
        }

        /// <summary>Gets the count of enum values </summary>
        public static int GetLengthFast()
        {
            // A literal equal to the number of entries in each array, switch and dictionary above;
            // it is not computed from them, so it has to be changed by hand whenever those lists
            // grow or shrink.
            return 29;
        }
    }
}
