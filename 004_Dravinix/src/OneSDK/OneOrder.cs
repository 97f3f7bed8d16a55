/*
 * Order payload that declares explicit camelCase JSON names for both Newtonsoft.Json and
 * System.Text.Json, so either library reads and writes the same keys. Price and Time are strings.
 * PayStatus and PayWay are enums, which both libraries write as numbers by default. Sign travels
 * alongside the other fields.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace Dravinix.OneSDK
{
    public class OneOrder
    {
        /// <summary>
        /// JsonProperty is the Newtonsoft attribute and JsonPropertyName is the System.Text.Json
        /// one. Both must be changed together when a key is renamed, or the two libraries will
        /// disagree on it.
        /// </summary>
        [JsonProperty("appId")]
        [JsonPropertyName("appId")]
        public string AppId { get; set; }

        [JsonProperty("orderNo")]
        [JsonPropertyName("orderNo")]
        public string OrderNo { get; set; }

        [JsonProperty("roleId")]
        [JsonPropertyName("roleId")]
        public string RoleId { get; set; }

        [JsonProperty("productId")]
        [JsonPropertyName("productId")]
        public string ProductId { get; set; }

        [JsonProperty("currency")]
        [JsonPropertyName("currency")]
        public string Currency { get; set; }

        /// <summary>
        /// Price is a string rather than a decimal, so its text passes through unchanged; for
        /// example, "6.00" stays "6.00".
        /// </summary>
        [JsonProperty("price")]
        [JsonPropertyName("price")]
        public string Price { get; set; }

        [JsonProperty("payStatus")]
        [JsonPropertyName("payStatus")]
        public PayStatus PayStatus { get; set; }

        [JsonProperty("channel")]
        [JsonPropertyName("channel")]
        public string Channel { get; set; }
        
        [JsonProperty("version")]
        [JsonPropertyName("version")]
        public string Version { get; set; }

        [JsonProperty("serverId")]
        [JsonPropertyName("serverId")]
        public string ServerId  { get; set; }

        [JsonProperty("payWay")]
        [JsonPropertyName("payWay")]
        public PayWay PayWay { get; set; }

        [JsonProperty("time")]
        [JsonPropertyName("time")]
        public string Time  { get; set; }

        [JsonProperty("ext")]
        [JsonPropertyName("ext")]
        public string Ext { get; set; }

        [JsonProperty("purchaseToken")]
        [JsonPropertyName("purchaseToken")]
        public string PurchaseToken  { get; set; }

        [JsonProperty("sign")]
        [JsonPropertyName("sign")]
        public string Sign { get; set; }
    }
}
