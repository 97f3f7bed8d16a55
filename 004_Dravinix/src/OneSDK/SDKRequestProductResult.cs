/*
 * Product query result that holds either an error code and message or a product list; both
 * Newtonsoft and System.Text.Json map the list to the JSON key data.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Dravinix.OneSDK
{
    public class SDKRequestProductResult : ApiResult
    {
        [JsonProperty("data")]
        [JsonPropertyName("data")]
        public List<ProductInfo> ProductInfos { get; set; }

        public SDKRequestProductResult(int errorCode, string msg = null)
        {

            Code = errorCode;
            Msg = msg;
        }

        public SDKRequestProductResult(List<ProductInfo> productInfos)
        {
            this.ProductInfos = productInfos;
        }
    }
}
