/*
 * Defines the body of a token, serialized by Newtonsoft.Json under the short keys given in the
 * JsonProperty attributes. The constructor fills the time, expiry, client id and access level;
 * every other property is set afterwards through its setter.
 */
using Newtonsoft.Json;

namespace Dravinix
{
    /// <summary>
    /// Token 主体内容
    /// </summary>
    public class TokenPayload
    {
        /// <summary>
        /// 令牌生成时间
        /// </summary>
        [JsonProperty("t")]
        public long Time { get; set; }
        /// <summary>
        /// 令牌过期时间 为0时为永不过期
        /// </summary>
        [JsonProperty("et")]
        public long ExpireTime { get; set; }
        /// <summary>
        /// 扩展标签
        /// </summary>
        [JsonProperty("utag")]
        public string UTag { get; set; }
        /// <summary>
        /// 标记玩家OpenID
        /// </summary>
        [JsonProperty("id")]
        public string ClientId { get; set; }
        /// <summary>
        /// 设备ID
        /// </summary>
        [JsonProperty("vid")]
        public string DeviceId { get; set; }
        /// <summary>
        /// 当前玩家IP
        /// </summary>
        [JsonProperty("ip")]
        public long Ip { get; set; }
        /// <summary>
        /// taptap or visitor
        /// </summary>
        [JsonProperty("act")]
        public string AccountType { get; set; }
        /// <summary>
        /// 年龄
        /// </summary>
        [JsonProperty("age")]
        public int Age { get; set; }
        /// <summary>
        /// 追踪码
        /// </summary>
        [JsonProperty("pi")]
        public string Pi { get; set; }
        /// <summary>
        /// Serialized under the key "rnv"; the constructor leaves it false.
        /// </summary>
        [JsonProperty("rnv")]
        public bool RealNameVerified { get; set; }

        /// <summary>
        /// Serialized under the key "acl" and set from the constructor's accessLevel argument.
        /// </summary>
        [JsonProperty("acl")]
        public int AccessLevel { get; set; }

        /// <summary>
        /// The ttl is added directly to startTime, so both must use the same time unit.
        /// </summary>
        public TokenPayload(string clientId, int accessLevel, long startTime, int ttl)
        {
            Time = startTime;
            // A negative ttl produces the never-expires value 0. A ttl of zero gives ExpireTime
            // equal to startTime.
            if (ttl < 0)
            {
                ExpireTime = 0;
            }
            else
            {
                // Example: a startTime of 1000 and a ttl of 3600 give an ExpireTime of 4600.
                ExpireTime = startTime + ttl;
            }

            ClientId = clientId;
            AccessLevel = accessLevel;
        }
    }
}
