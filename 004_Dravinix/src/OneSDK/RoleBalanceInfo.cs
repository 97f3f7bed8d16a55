namespace Dravinix.OneSDK
{
    /// <summary>
    /// 角色余额对象类
    /// </summary>
    public class RoleBalanceInfo
    {
        /// <summary>
        /// 角色余额ID
        /// </summary>
        public string BalanceId { get; set; }

        /// <summary>
        /// 角色余额
        /// </summary>
        public string Balance { get; set; }
    }
}
