using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dravinix.OneSDK
{
    /// <summary>
    /// 角色对象类
    /// </summary>
    public class RoleInfo : System.IEquatable<RoleInfo>
    {
        /// <summary>
        /// 角色ID
        /// </summary>
        public string RoleId { get; set; }

        /// <summary>
        /// 角色所属玩家ID
        /// </summary>
        public string PlayerId { get; set; }

        /// <summary>
        /// 角色名称
        /// </summary>
        public string RoleName { get; set; }

        /// <summary>
        /// 角色等级
        /// </summary>
        public string RoleLevel { get; set; }

        /// <summary>
        /// 角色所属服务器ID
        /// </summary>
        public string ServerId { get; set; }

        /// <summary>
        /// APP包版本
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// SDK渠道ID
        /// </summary>
        public string ChannelId { get; set; }

        /// <summary>
        /// 角色创建时间
        /// </summary>
        public string CreateTime { get; set; }

        /// <summary>
        /// 游戏内货币余额
        /// </summary>
        public List<RoleBalanceInfo> Balance { get; set; }

        /// <summary>
        /// 扩展数据
        /// </summary>
        public Dictionary<string, string> ExtraData { get; set; }

        /// <summary>
        /// Equal when RoleId and ServerId match, since the same role id can exist on different
        /// servers. GetHashCode is not overridden.
        /// </summary>
        public bool Equals(RoleInfo other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return RoleId == other.RoleId && ServerId == other.ServerId;
        }
    }
}
