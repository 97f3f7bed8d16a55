/*
 * Converts between VerifyCodeType members and their text names using switch statements and fixed
 * tables rather than reflection-based enum calls. Every lookup lists Phone and Email separately.
 * When a member is added, the switches, both dictionaries, both arrays and the count must all be
 * edited together.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Dravinix.OneSDK;

namespace Dravinix
{
    public static class VerifyCodeTypeExtensions
    {
        /// <summary>
        /// Keyed by member. Each value equals what ToDisplayFast returns for that key.
        /// </summary>
        public static readonly Dictionary<VerifyCodeType,string> DisplayNamesDictionary = new()
        {
            {VerifyCodeType.Phone,"Phone"},
            {VerifyCodeType.Email,"Email"},
        };

        /// <summary>
        /// Each value equals what ToDescriptionFast returns for that key.
        /// </summary>
        public static readonly Dictionary<VerifyCodeType,string> DisplayDescriptionsDictionary = new()
        {
            {VerifyCodeType.Phone,"Phone"},
            {VerifyCodeType.Email,"Email"},
        };
        /// <summary>
        /// Matching is exact and case-sensitive. "Email" yields true with value Email, while
        /// "email", null or any other text yields false.
        /// </summary>
        public static bool TryParse(string name, out VerifyCodeType value)
        {
            bool ret = true;
            switch (name)
            {
                case "Phone":
                    value = VerifyCodeType.Phone;
                    break;
                case "Email":
                    value = VerifyCodeType.Email;
                    break;
            
                default:
                    ret = false;
                    // default(VerifyCodeType) may coincide with a listed member, so callers must
                    // rely on the returned bool.
                    value = default;
                    break;
            }
        
            return ret; 
        }

        /// <summary>
        /// A value outside the two members returns defaultValue when that is non-null, and
        /// otherwise throws ArgumentOutOfRangeException.
        /// </summary>
        public static string ToStringFast(this VerifyCodeType states, string defaultValue = null)
        {
            switch (states)
            {
                case VerifyCodeType.Phone:
                    return "Phone";
                case VerifyCodeType.Email:
                    return "Email";
            
                default:
                    return defaultValue ?? throw new ArgumentOutOfRangeException(nameof(states), states, null);
            }
        }
      
        public static bool IsDefinedFast(VerifyCodeType states)
        {
            switch (states)
            {
                case VerifyCodeType.Phone:
                    return true;
                case VerifyCodeType.Email:
                    return true;
            
                default:
                    return false;
            }
        }
        
         /// <summary>
         /// A null string matches no case and returns false.
         /// </summary>
         public static bool IsDefinedFast(string states)
        {
            switch (states)
            {
                case "Phone":
                    return true;
                case "Email":
                    return true;

                default:
                    return false;
            }
        }
        
        public static string ToDisplayFast(this VerifyCodeType states, string defaultValue = null)
        {
            switch (states)
            {
                case VerifyCodeType.Phone:
                    return "Phone";
                case VerifyCodeType.Email:
                    return "Email";
            
                default:
                    return defaultValue ?? throw new ArgumentOutOfRangeException(nameof(states), states, null);
            }
        }

        public static string ToDescriptionFast(this VerifyCodeType states, string defaultValue = null)
        {
            switch (states)
            {
                case VerifyCodeType.Phone:
                    return "Phone";
                case VerifyCodeType.Email:
                    return "Email";
            
                default:
                    return defaultValue ?? throw new ArgumentOutOfRangeException(nameof(states), states, null);
            }
        }
        
        /// <summary>
        /// Builds a new array on each call. Index i lines up with index i of GetNamesFast.
        /// </summary>
        public static VerifyCodeType[] GetValuesFast() => new VerifyCodeType[]
        {
            VerifyCodeType.Phone,
            VerifyCodeType.Email,
        };

        public static string[] GetNamesFast() => new string[]
        {
            "Phone",
            "Email",
        };

        /// <summary>
        /// This count is hard-coded and is not derived from the arrays.
        /// </summary>
        public static int GetLengthFast() => 2;
        
    }
}
