/*
 * Wraps an API response whose "data" payload is an OrderData, on top of the error code and message
 * that the constructors pass to ApiResult.
 */
using Newtonsoft.Json;

namespace Dravinix.OneSDK
{
    public class CreateOrderResult : ApiResult
    {
        [JsonProperty("data")]
        [System.Text.Json.Serialization.JsonPropertyName("data")]
        public OrderData Data { get; set; }

        public CreateOrderResult(OneSDKErrorCode errorCode, string msg) : base(errorCode, msg)
        {
        }

        public CreateOrderResult(int errorCode, string msg = null) : base(errorCode, msg)
        {
        }

        /// <summary>
        /// The parameterless constructor lets a JSON deserializer create the object before it fills
        /// Data.
        /// </summary>
        public CreateOrderResult()
        {
            
        }
    }
}
