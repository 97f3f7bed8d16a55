/*
 * Defines JSON response envelopes for API calls: a base result with an integer code and a message,
 * and one subclass per call that adds a typed payload under the data key. Every property carries
 * both Newtonsoft.Json and System.Text.Json attributes, so the same classes map the keys code, msg
 * and data under either serializer. A code of 0 means success, and a shared static instance with
 * code -2 stands for a timeout. Each subclass repeats the base constructors, so a failure result
 * can be built from an error enum value or a raw integer. The parameterless constructors let
 * either serializer create instances before filling properties from JSON.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace Dravinix.OneSDK
{
    public class ApiResult
    {
        /// <summary>
        /// One instance shared by every caller that hands it out, and Code and Msg keep public
        /// setters, so it must be treated as read-only; its code -2 is nonzero, so Successful is
        /// false for it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore,System.Text.Json.Serialization.JsonIgnore]
        public static readonly ApiResult TimeoutResult = new ApiResult
        {
            Code = -2,
            Msg = "请求超时"
        };

        /// <summary>
        /// Each property names its JSON key for both serializers, so writing with one library and
        /// reading with the other still lines up on code, msg and data.
        /// </summary>
        [JsonProperty("code"),JsonPropertyName("code")]
        public int Code { get; set; }

        [JsonProperty("msg"),JsonPropertyName("msg")]
        public string Msg { get; set; }

        /// <summary>
        /// Computed from Code on every read and ignored by both serializers, so it never appears in
        /// JSON and cannot be set from it; every nonzero code, including the timeout's -2, reads as
        /// failure.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore,System.Text.Json.Serialization.JsonIgnore]
        public bool Successful => Code == 0;

        /// <summary>
        /// The enum is cast to its underlying integer and only that number is stored, so Successful
        /// is true only if the given member's value is 0.
        /// </summary>
        public ApiResult(OneSDKErrorCode errorCode, string msg)
        {
            Code = (int)errorCode;
            Msg = msg;
        }
        
        /// <summary>
        /// msg defaults to null, so new ApiResult(0) is a successful result with no message.
        /// </summary>
        public ApiResult(int errorCode, string msg = null)
        {
            Code = errorCode;
            Msg = msg;
        }

        /// <summary>
        /// Used when deserializing; if the JSON has no code key, Code stays at its default 0, so
        /// such an object reports Successful as true.
        /// </summary>
        public ApiResult()
        {
           
        }
    }

    /// <summary>
    /// The error constructors leave Data null, so a caller should check Successful before reading
    /// the order.
    /// </summary>
    public class QueryOrderResult : ApiResult
    {
        [JsonProperty("data"),JsonPropertyName("data")]
        public OneOrder Data { get; set; }
        
        public QueryOrderResult(OneSDKErrorCode errorCode, string msg) : base(errorCode, msg) { }
        public QueryOrderResult(int errorCode, string msg = null) : base(errorCode, msg) { }
        public QueryOrderResult() { }
    }

    public class RealNameInfoResult : ApiResult
    {
        [JsonProperty("data"),JsonPropertyName("data")]
        public RealNameInfo Data { get; set; }
        
        public RealNameInfoResult(OneSDKErrorCode errorCode, string msg) : base(errorCode, msg) { }
        public RealNameInfoResult(int errorCode, string msg = null) : base(errorCode, msg) { }
        public RealNameInfoResult() { }
    }

    public class SessionResult : ApiResult
    {
        /// <summary>
        /// Here the data payload is a plain string rather than an object, so the JSON value under
        /// data is read straight into Session.
        /// </summary>
        [JsonProperty("data"),JsonPropertyName("data")]
        public string Session { get; set; }
        
        public SessionResult(OneSDKErrorCode errorCode, string msg) : base(errorCode, msg) { }
        public SessionResult(int errorCode, string msg = null) : base(errorCode, msg) { }
        public SessionResult() { }
    }

    public class LoginResult : ApiResult
    {
        [JsonProperty("data"),JsonPropertyName("data")]
        public LoginData Data { get; set; }
        
        public LoginResult(OneSDKErrorCode errorCode, string msg) : base(errorCode, msg) { }
        public LoginResult(int errorCode, string msg = null) : base(errorCode, msg) { }
        public LoginResult() { }
    }

    public class UserResult : ApiResult
    {
        [JsonProperty("data"),JsonPropertyName("data")]
        public UserData Data { get; set; }
        
        public UserResult(OneSDKErrorCode errorCode, string msg) : base(errorCode, msg) { }
        public UserResult(int errorCode, string msg = null) : base(errorCode, msg) { }
        public UserResult() { }
    }

    public class CouponInfoResult : ApiResult
    {
        /// <summary>
        /// The payload is a list that stays null, not empty, whenever the result comes from an
        /// error constructor.
        /// </summary>
        [JsonProperty("data"),JsonPropertyName("data")]
        public System.Collections.Generic.List<CouponInfo> Data { get; set; }
        
        public CouponInfoResult(OneSDKErrorCode errorCode, string msg) : base(errorCode, msg) { }
        public CouponInfoResult(int errorCode, string msg = null) : base(errorCode, msg) { }
        public CouponInfoResult() { }
    }

    public class QueryDisplayOrderResult : ApiResult
    {
        [JsonProperty("data"),JsonPropertyName("data")]
        public System.Collections.Generic.List<DisplayOrderData> Data { get; set; }
        
        public QueryDisplayOrderResult(OneSDKErrorCode errorCode, string msg) : base(errorCode, msg) { }

        /// <summary>
        /// Only passes the code and optional message to the base; Data remains null until set or
        /// filled by a deserializer.
        /// </summary>
        public QueryDisplayOrderResult(int errorCode, string msg = null) : base(errorCode, msg)
        {
        }

        public QueryDisplayOrderResult()
        {
            
        }
    }

    public class VerifySDKPayDataResult : ApiResult
    {
        /// <summary>
        /// Each list entry is a string-to-string map, so the payload's fields arrive as untyped
        /// text keyed by name.
        /// </summary>
        [JsonProperty("data"),JsonPropertyName("data")]
        public System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>> Data { get; set; }
        
        public VerifySDKPayDataResult(OneSDKErrorCode errorCode, string msg) : base(errorCode, msg) { }
        public VerifySDKPayDataResult(int errorCode, string msg = null) : base(errorCode, msg) { }
        public VerifySDKPayDataResult() { }
    }

    public class ChangeEmailOrPhoneNumberResult : ApiResult
    {
        [JsonProperty("data"),JsonPropertyName("data")]
        public ChangeEmailOrPhoneNumberData Data { get; set; }
        
        public ChangeEmailOrPhoneNumberResult(OneSDKErrorCode errorCode, string msg) : base(errorCode, msg) { }
        public ChangeEmailOrPhoneNumberResult(int errorCode, string msg = null) : base(errorCode, msg) { }
        public ChangeEmailOrPhoneNumberResult() { }
    }

    public class ChangePasswordResult : ApiResult
    {
        [JsonProperty("data"),JsonPropertyName("data")]
        public ChangePasswordData Data { get; set; }
        
        public ChangePasswordResult(OneSDKErrorCode errorCode, string msg) : base(errorCode, msg) { }
        public ChangePasswordResult(int errorCode, string msg = null) : base(errorCode, msg) { }
        public ChangePasswordResult() { }
    }

    public class SupplyOrderResult : ApiResult
    {
        [JsonProperty("data"),JsonPropertyName("data")]
        public SupplyOrderData Data { get; set; }
        
        public SupplyOrderResult(OneSDKErrorCode errorCode, string msg) : base(errorCode, msg) { }
        public SupplyOrderResult(int errorCode, string msg = null) : base(errorCode, msg) { }
        public SupplyOrderResult() { }
    }

    /// <summary>
    /// List form of SupplyOrderResult: the data key holds an array of the same SupplyOrderData
    /// type.
    /// </summary>
    public class SupplyOrdersResult : ApiResult
    {
        [JsonProperty("data"),JsonPropertyName("data")]
        public System.Collections.Generic.List<SupplyOrderData> Data { get; set; }
        
        public SupplyOrdersResult(OneSDKErrorCode errorCode, string msg) : base(errorCode, msg) { }
        public SupplyOrdersResult(int errorCode, string msg = null) : base(errorCode, msg) { }
        public SupplyOrdersResult() { }
    }
}
