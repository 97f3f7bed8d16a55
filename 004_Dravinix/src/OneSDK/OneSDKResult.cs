/*
 * Carries a numeric status code and an untyped payload returned from SDK calls; Code 0 means
 * success, and the error constructors typically put a message string in Data.
 */
using Newtonsoft.Json;

namespace Dravinix.OneSDK
{
    public class OneSDKResult
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("data")]
        public object Data { get; set; }

        [JsonIgnore]
        public bool Success => Code == 0;

        public OneSDKResult()
        {
        }

        public OneSDKResult(OneSDKErrorCode errorCode, string errorMessage)
        {
            Code = (int)errorCode;
            Data = errorMessage;
        }

        public OneSDKResult(OneSDKErrorCode errorCode, object data)
        {
            Code = (int)errorCode;
            Data = data;
        }

        /// <summary>
        /// SuccessResult is one shared static instance with Code 0 and Data "Success". The string
        /// argument selects the message constructor.
        /// </summary>
        [JsonIgnore]
        public static readonly OneSDKResult SuccessResult = new OneSDKResult(0, "Success");
    }
}
