/*
 * Wraps an API response whose "data" payload is a BalanceData, on top of the error code and
 * message that the constructors pass to ApiResult.
 */
using Newtonsoft.Json;

namespace Dravinix.OneSDK
{
    public class QueryBalanceResult : ApiResult
    {
        [JsonProperty("data")]
        [System.Text.Json.Serialization.JsonPropertyName("data")]
        public BalanceData Data { get; set; }
        
        public QueryBalanceResult(OneSDKErrorCode errorCode, string msg) : base(errorCode, msg)
        {
        }

        public QueryBalanceResult(int errorCode, string msg = null) : base(errorCode, msg)
        {
        }

        /// <summary>
        /// The parameterless constructor lets a JSON deserializer create the object before it fills
        /// Data.
        /// </summary>
        public QueryBalanceResult()
        {
            
        }
    }
}
