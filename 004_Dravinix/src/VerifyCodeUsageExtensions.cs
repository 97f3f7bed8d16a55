/*
 * Converts between VerifyCodeUsage members and fixed text names through hand-written switch
 * statements, two dictionaries and two arrays. Ten members are covered, from None to
 * GetRealNameInfo. For each of them, the name, display text and description are the same string as
 * the member identifier. Each method keeps its own copy of the member list, and nothing links the
 * copies at run time. Adding, renaming or removing a member therefore means updating every switch,
 * both dictionaries, both arrays and the count, or the methods will disagree with one another.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Dravinix.OneSDK;

namespace Dravinix
{
    /// <summary>
    /// TryParse and both IsDefinedFast overloads take no this parameter, so they are called through
    /// the class name. ToStringFast, ToDisplayFast and ToDescriptionFast are extension methods on
    /// the enum.
    /// </summary>
    public static class VerifyCodeUsageExtensions
    {
        /// <summary>
        /// The readonly modifier fixes only the field reference. The ten entries mirror the strings
        /// returned by ToDisplayFast.
        /// </summary>
        public static readonly Dictionary<VerifyCodeUsage,string> DisplayNamesDictionary = new()
        {
            {VerifyCodeUsage.None,"None"},
            {VerifyCodeUsage.Login,"Login"},
            {VerifyCodeUsage.VerifyEmail,"VerifyEmail"},
            {VerifyCodeUsage.ResetPass,"ResetPass"},
            {VerifyCodeUsage.ChangeMobilePhoneNumber,"ChangeMobilePhoneNumber"},
            {VerifyCodeUsage.ChangeEmail,"ChangeEmail"},
            {VerifyCodeUsage.BindingEmail,"BindingEmail"},
            {VerifyCodeUsage.BindingMobilePhoneNumber,"BindingMobilePhoneNumber"},
            {VerifyCodeUsage.ChangeUserName,"ChangeUserName"},
            {VerifyCodeUsage.GetRealNameInfo,"GetRealNameInfo"},
        };

        /// <summary>
        /// Holds the same ten strings that ToDescriptionFast returns. It is a separate table from
        /// DisplayNamesDictionary, so editing one does not change the other.
        /// </summary>
        public static readonly Dictionary<VerifyCodeUsage,string> DisplayDescriptionsDictionary = new()
        {
            {VerifyCodeUsage.None,"None"},
            {VerifyCodeUsage.Login,"Login"},
            {VerifyCodeUsage.VerifyEmail,"VerifyEmail"},
            {VerifyCodeUsage.ResetPass,"ResetPass"},
            {VerifyCodeUsage.ChangeMobilePhoneNumber,"ChangeMobilePhoneNumber"},
            {VerifyCodeUsage.ChangeEmail,"ChangeEmail"},
            {VerifyCodeUsage.BindingEmail,"BindingEmail"},
            {VerifyCodeUsage.BindingMobilePhoneNumber,"BindingMobilePhoneNumber"},
            {VerifyCodeUsage.ChangeUserName,"ChangeUserName"},
            {VerifyCodeUsage.GetRealNameInfo,"GetRealNameInfo"},
        };

        /// <summary>
        /// Reverse of ToStringFast for every listed name. For example, "ResetPass" sets value to
        /// ResetPass and returns true.
        /// </summary>
        public static bool TryParse(string name, out VerifyCodeUsage value)
        {
            bool ret = true;
            // A string switch compares with ordinal equality. "resetpass", " Login" with a leading
            // space, and null all fall through to default.
            switch (name)
            {
                case "None":
                    value = VerifyCodeUsage.None;
                    break;
                case "Login":
                    value = VerifyCodeUsage.Login;
                    break;
                case "VerifyEmail":
                    value = VerifyCodeUsage.VerifyEmail;
                    break;
                case "ResetPass":
                    value = VerifyCodeUsage.ResetPass;
                    break;
                case "ChangeMobilePhoneNumber":
                    value = VerifyCodeUsage.ChangeMobilePhoneNumber;
                    break;
                case "ChangeEmail":
                    value = VerifyCodeUsage.ChangeEmail;
                    break;
                case "BindingEmail":
                    value = VerifyCodeUsage.BindingEmail;
                    break;
                case "BindingMobilePhoneNumber":
                    value = VerifyCodeUsage.BindingMobilePhoneNumber;
                    break;
                case "ChangeUserName":
                    value = VerifyCodeUsage.ChangeUserName;
                    break;
                case "GetRealNameInfo":
                    value = VerifyCodeUsage.GetRealNameInfo;
                    break;
            
                default:
                    ret = false;
                    // On failure the out value is default(VerifyCodeUsage), which may equal a
                    // listed member such as None. The bool is therefore the only reliable signal.
                    value = default;
                    break;
            }
        
            return ret; 
        }

        /// <summary>
        /// Each case returns the member identifier as text. With a value outside the ten members,
        /// for example one produced by a cast, the result is defaultValue when non-null. Otherwise
        /// ArgumentOutOfRangeException is thrown, carrying the parameter name and the offending
        /// value.
        /// </summary>
        public static string ToStringFast(this VerifyCodeUsage states, string defaultValue = null)
        {
            switch (states)
            {
                case VerifyCodeUsage.None:
                    return "None";
                case VerifyCodeUsage.Login:
                    return "Login";
                case VerifyCodeUsage.VerifyEmail:
                    return "VerifyEmail";
                case VerifyCodeUsage.ResetPass:
                    return "ResetPass";
                case VerifyCodeUsage.ChangeMobilePhoneNumber:
                    return "ChangeMobilePhoneNumber";
                case VerifyCodeUsage.ChangeEmail:
                    return "ChangeEmail";
                case VerifyCodeUsage.BindingEmail:
                    return "BindingEmail";
                case VerifyCodeUsage.BindingMobilePhoneNumber:
                    return "BindingMobilePhoneNumber";
                case VerifyCodeUsage.ChangeUserName:
                    return "ChangeUserName";
                case VerifyCodeUsage.GetRealNameInfo:
                    return "GetRealNameInfo";
            
                default:
                    // The ?? operator only evaluates the throw expression when defaultValue is
                    // null, so passing any non-null fallback suppresses the exception.
                    return defaultValue ?? throw new ArgumentOutOfRangeException(nameof(states), states, null);
            }
        }
      
        /// <summary>
        /// Tests membership against the ten listed cases only. It gives the same answer as
        /// DisplayNamesDictionary.ContainsKey would for the current entries.
        /// </summary>
        public static bool IsDefinedFast(VerifyCodeUsage states)
        {
            switch (states)
            {
                case VerifyCodeUsage.None:
                    return true;
                case VerifyCodeUsage.Login:
                    return true;
                case VerifyCodeUsage.VerifyEmail:
                    return true;
                case VerifyCodeUsage.ResetPass:
                    return true;
                case VerifyCodeUsage.ChangeMobilePhoneNumber:
                    return true;
                case VerifyCodeUsage.ChangeEmail:
                    return true;
                case VerifyCodeUsage.BindingEmail:
                    return true;
                case VerifyCodeUsage.BindingMobilePhoneNumber:
                    return true;
                case VerifyCodeUsage.ChangeUserName:
                    return true;
                case VerifyCodeUsage.GetRealNameInfo:
                    return true;
            
                default:
                    return false;
            }
        }
        
         /// <summary>
         /// Accepts exactly the strings that TryParse accepts. IsDefinedFast("Login") is true,
         /// while IsDefinedFast("login") and IsDefinedFast(null) are false.
         /// </summary>
         public static bool IsDefinedFast(string states)
        {
            switch (states)
            {
                case "None":
                    return true;
                case "Login":
                    return true;
                case "VerifyEmail":
                    return true;
                case "ResetPass":
                    return true;
                case "ChangeMobilePhoneNumber":
                    return true;
                case "ChangeEmail":
                    return true;
                case "BindingEmail":
                    return true;
                case "BindingMobilePhoneNumber":
                    return true;
                case "ChangeUserName":
                    return true;
                case "GetRealNameInfo":
                    return true;

                default:
                    return false;
            }
        }
        
        /// <summary>
        /// Currently returns the same text as ToStringFast for every member. It has its own switch,
        /// so a display label can be changed here without touching parsing.
        /// </summary>
        public static string ToDisplayFast(this VerifyCodeUsage states, string defaultValue = null)
        {
            switch (states)
            {
                case VerifyCodeUsage.None:
                    return "None";
                case VerifyCodeUsage.Login:
                    return "Login";
                case VerifyCodeUsage.VerifyEmail:
                    return "VerifyEmail";
                case VerifyCodeUsage.ResetPass:
                    return "ResetPass";
                case VerifyCodeUsage.ChangeMobilePhoneNumber:
                    return "ChangeMobilePhoneNumber";
                case VerifyCodeUsage.ChangeEmail:
                    return "ChangeEmail";
                case VerifyCodeUsage.BindingEmail:
                    return "BindingEmail";
                case VerifyCodeUsage.BindingMobilePhoneNumber:
                    return "BindingMobilePhoneNumber";
                case VerifyCodeUsage.ChangeUserName:
                    return "ChangeUserName";
                case VerifyCodeUsage.GetRealNameInfo:
                    return "GetRealNameInfo";
            
                default:
                    // Undefined values are handled the same way as in ToStringFast: the non-null
                    // defaultValue is returned, or else the exception is thrown.
                    return defaultValue ?? throw new ArgumentOutOfRangeException(nameof(states), states, null);
            }
        }

        /// <summary>
        /// Its output matches DisplayDescriptionsDictionary entry by entry, but the two are
        /// maintained independently.
        /// </summary>
        public static string ToDescriptionFast(this VerifyCodeUsage states, string defaultValue = null)
        {
            switch (states)
            {
                case VerifyCodeUsage.None:
                    return "None";
                case VerifyCodeUsage.Login:
                    return "Login";
                case VerifyCodeUsage.VerifyEmail:
                    return "VerifyEmail";
                case VerifyCodeUsage.ResetPass:
                    return "ResetPass";
                case VerifyCodeUsage.ChangeMobilePhoneNumber:
                    return "ChangeMobilePhoneNumber";
                case VerifyCodeUsage.ChangeEmail:
                    return "ChangeEmail";
                case VerifyCodeUsage.BindingEmail:
                    return "BindingEmail";
                case VerifyCodeUsage.BindingMobilePhoneNumber:
                    return "BindingMobilePhoneNumber";
                case VerifyCodeUsage.ChangeUserName:
                    return "ChangeUserName";
                case VerifyCodeUsage.GetRealNameInfo:
                    return "GetRealNameInfo";
            
                default:
                    return defaultValue ?? throw new ArgumentOutOfRangeException(nameof(states), states, null);
            }
        }
        
        /// <summary>
        /// Allocates a fresh array on every call, so callers can sort or modify the result freely.
        /// Element i pairs with element i of GetNamesFast; for example, index 3 is ResetPass in
        /// both.
        /// </summary>
        public static VerifyCodeUsage[] GetValuesFast() => new VerifyCodeUsage[]
        {
            VerifyCodeUsage.None,
            VerifyCodeUsage.Login,
            VerifyCodeUsage.VerifyEmail,
            VerifyCodeUsage.ResetPass,
            VerifyCodeUsage.ChangeMobilePhoneNumber,
            VerifyCodeUsage.ChangeEmail,
            VerifyCodeUsage.BindingEmail,
            VerifyCodeUsage.BindingMobilePhoneNumber,
            VerifyCodeUsage.ChangeUserName,
            VerifyCodeUsage.GetRealNameInfo,
        };

        /// <summary>
        /// The order must stay aligned with GetValuesFast, because code pairing the two arrays by
        /// index would otherwise map names to the wrong members.
        /// </summary>
        public static string[] GetNamesFast() => new string[]
        {
            "None",
            "Login",
            "VerifyEmail",
            "ResetPass",
            "ChangeMobilePhoneNumber",
            "ChangeEmail",
            "BindingEmail",
            "BindingMobilePhoneNumber",
            "ChangeUserName",
            "GetRealNameInfo",
        };

        /// <summary>
        /// This is a literal equal to the element count of GetValuesFast and GetNamesFast. It must
        /// be changed by hand whenever a member is added or removed.
        /// </summary>
        public static int GetLengthFast() => 10;
        
    }
}
