/*
 * Pending payment order record, built either from the SDK's pay parameter map plus its raw result
 * string, or empty for JSON deserialization. Properties have private setters marked JsonProperty
 * so Newtonsoft can still fill them, and Preserve keeps the parameterless constructor from being
 * stripped by Unity. Identity rests on OrderNo alone: Equals and GetHashCode ignore every other
 * field, so two records for the same order with different prices compare equal.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Scripting;

namespace Dravinix.OneSDK
{
    public class UncompletedOrderInfo : IEquatable<UncompletedOrderInfo>
    {
        [JsonProperty]
        public string OrderNo { get; private set; }
        [JsonProperty]
        public string ProductId { get; private set; }
        [JsonProperty]
        public string PayWay { get; private set; }
        [JsonProperty]
        public decimal Price { get; private set; }
        [JsonProperty]
        public string Currency { get; private set; }
        [JsonProperty]
        public string RoleId { get; private set; }
        [JsonProperty]
        public string Channel { get; private set; }
        [JsonProperty]
        public string Version { get; private set; }
        [JsonProperty]
        public string AppId { get; private set; }
        [JsonProperty]
        public string AccountId { get; private set; }
        [JsonProperty]
        public string SdkPayResult { get; private set; }

        public bool Equals(UncompletedOrderInfo other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // Plain string equality: case-sensitive, and two null order numbers compare equal.
            return OrderNo == other.OrderNo;
        }

        public UncompletedOrderInfo(string orderNo)
        {
            this.OrderNo = orderNo;
        }

        /// <summary>
        /// Every key listed must be present, or the indexer throws KeyNotFoundException; price must
        /// parse as a decimal under the invariant culture.
        /// </summary>
        public UncompletedOrderInfo(Dictionary<string, string> sdkPayParams, string sdkPayResult)
        {
            OrderNo = sdkPayParams["orderNo"];
            ProductId = sdkPayParams["productId"];
            this.PayWay = sdkPayParams["payWay"];
            // Under the invariant culture, "12.50" yields 12.50m on any device locale, while a
            // comma form such as "12,50" throws FormatException.
            Price = decimal.Parse(sdkPayParams["price"], CultureInfo.InvariantCulture);
            Currency = sdkPayParams["currency"];
            RoleId = sdkPayParams["roleId"];
            Channel = sdkPayParams["channel"];
            Version = sdkPayParams["version"];
            AppId = sdkPayParams["appId"];
            AccountId = sdkPayParams["accountId"];
            SdkPayResult = sdkPayResult;
        }

        [Preserve]
        public UncompletedOrderInfo()
        {
        }

        public override int GetHashCode()
        {
            return OrderNo.GetHashCode();
        }
    }
}
