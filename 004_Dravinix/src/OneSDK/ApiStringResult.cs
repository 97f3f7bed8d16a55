/*
 * Wraps an API response whose payload under the JSON key "data" is a plain string, on top of the
 * error code and message that the constructors pass to ApiResult.
 */
using Newtonsoft.Json;

namespace Dravinix.OneSDK
{
    public class ApiStringResult : ApiResult
    {
        [JsonProperty("data")]
        [System.Text.Json.Serialization.JsonPropertyName("data")]
        public string Data { get; set; }
        
        public ApiStringResult(OneSDKErrorCode errorCode, string msg) : base(errorCode, msg)
        {
        }

        public ApiStringResult(int errorCode, string msg = null) : base(errorCode, msg)
        {
        }

        /// <summary>
        /// The parameterless constructor lets a JSON deserializer create the object before it fills
        /// Data.
        /// </summary>
        public ApiStringResult()
        {
            
        }
    }
}
