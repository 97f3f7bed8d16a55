/*
 * Converts PayStatus values to and from text with hard-coded switches and fixed tables. Name
 * matching is exact and case-sensitive, and the name, display and description forms are all the
 * same member spelling. The six members appear in the same order in every switch, dictionary and
 * array. Adding a member means editing each of these places and the count in GetLengthFast.
 */
using System;
using System.Collections.Generic;
using PayStatus = Dravinix.OneSDK.PayStatus;
#pragma warning disable CS8465
#pragma warning disable CS8632
#pragma warning disable CS8774
#pragma warning disable CS8524
namespace Dravinix {
	public static class PayStatusExtensions {
		
		/// <summary>
		/// A null, differently cased or padded name falls to the default branch. On failure value
		/// is still set to Unpaid, so only the return flag tells a real Unpaid from a failed parse.
		/// </summary>
		public static bool TryParse(string name, out PayStatus value) {
			switch (name) {
				case "Unpaid" :
					value= PayStatus.Unpaid;
					return true;
				case "Paid" :
					value= PayStatus.Paid;
					return true;
				case "PaidButPriceNotMatch" :
					value= PayStatus.PaidButPriceNotMatch;
					return true;
				case "Refunded" :
					value= PayStatus.Refunded;
					return true;
				case "ParamInvalid" :
					value= PayStatus.ParamInvalid;
					return true;
				case "Cancelled" :
					value= PayStatus.Cancelled;
					return true;
				default:
					value=PayStatus.Unpaid;
					return false;
			}
		}
		
		/// <summary>
		/// An integer cast to PayStatus that names no member returns defaultValue. If defaultValue
		/// is left null, it throws ArgumentOutOfRangeException carrying the bad value.
		/// </summary>
		public static string ToStringFast(this PayStatus states, string defaultValue=default(string)) {
			switch (states) {
					case PayStatus.Unpaid: 
					return "Unpaid";
					case PayStatus.Paid: 
					return "Paid";
					case PayStatus.PaidButPriceNotMatch: 
					return "PaidButPriceNotMatch";
					case PayStatus.Refunded: 
					return "Refunded";
					case PayStatus.ParamInvalid: 
					return "ParamInvalid";
					case PayStatus.Cancelled: 
					return "Cancelled";
					default: return defaultValue??throw new ArgumentOutOfRangeException(nameof(states),states, null);
				}
		}
		
		/// <summary>
		/// Rejects out-of-range values that an enum variable can hold after an integer cast.
		/// </summary>
		public static bool IsDefinedFast(PayStatus states) {
			switch (states) {
					case PayStatus.Unpaid: 
					return true;
					case PayStatus.Paid: 
					return true;
					case PayStatus.PaidButPriceNotMatch: 
					return true;
					case PayStatus.Refunded: 
					return true;
					case PayStatus.ParamInvalid: 
					return true;
					case PayStatus.Cancelled: 
					return true;
					default: return false;
				}
		}
		
		/// <summary>
		/// Accepts exactly the strings TryParse accepts, so the two agree; null returns false.
		/// </summary>
		public static bool IsDefinedFast(string states) {
			switch (states) {
					case "Unpaid":
					return true;
					case "Paid":
					return true;
					case "PaidButPriceNotMatch":
					return true;
					case "Refunded":
					return true;
					case "ParamInvalid":
					return true;
					case "Cancelled":
					return true;
					default:
					return false;
				}
		}
		
		/// <summary>
		/// Display text equals the member name here, so this behaves exactly like ToStringFast.
		/// </summary>
		public static string ToDisplayFast(this PayStatus states, string defaultValue=default(string)) {
			switch (states) {
					case PayStatus.Unpaid: 
					return "Unpaid";
					case PayStatus.Paid: 
					return "Paid";
					case PayStatus.PaidButPriceNotMatch: 
					return "PaidButPriceNotMatch";
					case PayStatus.Refunded: 
					return "Refunded";
					case PayStatus.ParamInvalid: 
					return "ParamInvalid";
					case PayStatus.Cancelled: 
					return "Cancelled";
					default: return defaultValue??throw new ArgumentOutOfRangeException(nameof(states),states, null);
				}
				
		}
		
		/// <summary>
		/// Unlike the switch methods, an indexer lookup of an unknown value throws
		/// KeyNotFoundException instead of using a default.
		/// </summary>
		public static readonly Dictionary<PayStatus,string> DisplayNamesDictionary=new Dictionary<PayStatus,string>() {
				 {PayStatus.Unpaid,"Unpaid"},
				 {PayStatus.Paid,"Paid"},
				 {PayStatus.PaidButPriceNotMatch,"PaidButPriceNotMatch"},
				 {PayStatus.Refunded,"Refunded"},
				 {PayStatus.ParamInvalid,"ParamInvalid"},
				 {PayStatus.Cancelled,"Cancelled"},
			};
		
		public static readonly Dictionary<PayStatus,string> DisplayDescriptionsDictionary=new Dictionary<PayStatus,string>() {
				 {PayStatus.Unpaid,"Unpaid"},
				 {PayStatus.Paid,"Paid"},
				 {PayStatus.PaidButPriceNotMatch,"PaidButPriceNotMatch"},
				 {PayStatus.Refunded,"Refunded"},
				 {PayStatus.ParamInvalid,"ParamInvalid"},
				 {PayStatus.Cancelled,"Cancelled"},
			};
		
		public static string ToDescriptionFast(this PayStatus states, string defaultValue=default(string)) {
			switch (states) {
					case PayStatus.Unpaid: 
					return "Unpaid";
					case PayStatus.Paid: 
					return "Paid";
					case PayStatus.PaidButPriceNotMatch: 
					return "PaidButPriceNotMatch";
					case PayStatus.Refunded: 
					return "Refunded";
					case PayStatus.ParamInvalid: 
					return "ParamInvalid";
					case PayStatus.Cancelled: 
					return "Cancelled";
					default: return defaultValue??throw new ArgumentOutOfRangeException(nameof(states),states, null);
				}
				
		}
		
		/// <summary>
		/// Builds a new array on each call, so callers may modify it freely. Its order matches
		/// GetNamesFast index for index; for example, index 2 is PaidButPriceNotMatch in both.
		/// </summary>
		public static PayStatus[] GetValuesFast() {
			return new PayStatus[] {
						PayStatus.Unpaid,
PayStatus.Paid,
PayStatus.PaidButPriceNotMatch,
PayStatus.Refunded,
PayStatus.ParamInvalid,
PayStatus.Cancelled,
			};
		}
		
		public static string[] GetNamesFast() {
			return new string[] {
						"Unpaid",
"Paid",
"PaidButPriceNotMatch",
"Refunded",
"ParamInvalid",
"Cancelled",
			};
		}
		
		/// <summary>
		/// Written by hand rather than taken from the arrays, so it must be changed when a member
		/// is added.
		/// </summary>
		public static int GetLengthFast() {
			return 6;
		}
	}
}
