/*
 * Maps PayType to and from its two member names through switches and fixed tables, with no
 * reflection. Parsing is exact and case-sensitive. The display and description text repeats each
 * name.
 */
using System;
using System.Collections.Generic;
using PayType = Dravinix.OneSDK.PayType;
#pragma warning disable CS8465
#pragma warning disable CS8632
#pragma warning disable CS8774
#pragma warning disable CS8524
namespace Dravinix {
	public static class PayTypeExtensions {
		
		/// <summary>
		/// Unknown, null or differently cased input returns false and leaves value as BuyItem.
		/// Callers must check the flag, since BuyItem is also a valid result.
		/// </summary>
		public static bool TryParse(string name, out PayType value) {
			switch (name) {
				case "BuyItem" :
					value= PayType.BuyItem;
					return true;
				case "Recharge" :
					value= PayType.Recharge;
					return true;
				default:
					value=PayType.BuyItem;
					return false;
			}
		}
		
		/// <summary>
		/// An uncast-to-member value returns defaultValue, or throws ArgumentOutOfRangeException
		/// when no default is given.
		/// </summary>
		public static string ToStringFast(this PayType states, string defaultValue=default(string)) {
			switch (states) {
					case PayType.BuyItem: 
					return "BuyItem";
					case PayType.Recharge: 
					return "Recharge";
					default: return defaultValue??throw new ArgumentOutOfRangeException(nameof(states),states, null);
				}
		}
		
		/// <summary>
		/// True only for BuyItem and Recharge, which catches integer casts outside those two.
		/// </summary>
		public static bool IsDefinedFast(PayType states) {
			switch (states) {
					case PayType.BuyItem: 
					return true;
					case PayType.Recharge: 
					return true;
					default: return false;
				}
		}
		
		public static bool IsDefinedFast(string states) {
			switch (states) {
					case "BuyItem":
					return true;
					case "Recharge":
					return true;
					default:
					return false;
				}
		}
		
		public static string ToDisplayFast(this PayType states, string defaultValue=default(string)) {
			switch (states) {
					case PayType.BuyItem: 
					return "BuyItem";
					case PayType.Recharge: 
					return "Recharge";
					default: return defaultValue??throw new ArgumentOutOfRangeException(nameof(states),states, null);
				}
				
		}
		
		/// <summary>
		/// The indexer throws KeyNotFoundException for a value missing from this table, unlike the
		/// switch methods.
		/// </summary>
		public static readonly Dictionary<PayType,string> DisplayNamesDictionary=new Dictionary<PayType,string>() {
				 {PayType.BuyItem,"BuyItem"},
				 {PayType.Recharge,"Recharge"},
			};
		
		public static readonly Dictionary<PayType,string> DisplayDescriptionsDictionary=new Dictionary<PayType,string>() {
				 {PayType.BuyItem,"BuyItem"},
				 {PayType.Recharge,"Recharge"},
			};
		
		public static string ToDescriptionFast(this PayType states, string defaultValue=default(string)) {
			switch (states) {
					case PayType.BuyItem: 
					return "BuyItem";
					case PayType.Recharge: 
					return "Recharge";
					default: return defaultValue??throw new ArgumentOutOfRangeException(nameof(states),states, null);
				}
				
		}
		
		/// <summary>
		/// A fresh array on each call, in the same order as GetNamesFast.
		/// </summary>
		public static PayType[] GetValuesFast() {
			return new PayType[] {
						PayType.BuyItem,
PayType.Recharge,
			};
		}
		
		public static string[] GetNamesFast() {
			return new string[] {
						"BuyItem",
"Recharge",
			};
		}
		
		/// <summary>
		/// Must equal the array lengths above; it is not derived from them.
		/// </summary>
		public static int GetLengthFast() {
			return 2;
		}
	}
}
