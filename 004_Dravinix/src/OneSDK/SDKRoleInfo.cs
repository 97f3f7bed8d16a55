/*
 * Role and account description exchanged as JSON through Newtonsoft, whose attributes fix a
 * camelCase key for each property whatever the C# name; level is an int, creation time a long, and
 * Ext carries extra string pairs under the key ext.
 */
using Newtonsoft.Json;

namespace Dravinix.OneSDK
{
    public class SDKRoleInfo
    {
        [JsonProperty("sdkAccountId")]
        public string SdkAccountId { get; set; }

        [JsonProperty("sdkAccountKey")]
        public string SdkAccountKey { get; set; }

        [JsonProperty("roleId")]
        public string RoleId { get; set; }

        [JsonProperty("roleName")]
        public string RoleName { get; set; }

        [JsonProperty("roleLevel")]
        public int RoleLevel { get; set; }

        [JsonProperty("serverId")]
        public string ServerId { get; set; }

        [JsonProperty("serverName")]
        public string ServerName { get; set; }

        [JsonProperty("createTime")]
        public long CreateTime { get; set; }

        [JsonProperty("ext")]
        public System.Collections.Generic.Dictionary<string, string> Ext { get; set; }
    }
}
