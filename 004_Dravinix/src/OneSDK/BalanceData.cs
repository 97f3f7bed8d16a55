/*
 * Wraps an account balance together with an optional string dictionary of extras; the constructor
 * sets only Balance, so ExtraInfo starts null.
 */
using System.Collections.Generic;

namespace Dravinix.OneSDK
{
    public class BalanceData
    {
        /// <summary>
        /// 余额
        /// 如果返回正的话就是剩余多少钱，等于或大于0的话表示玩家有余额
        /// 如果值等于 -1 则表示玩家无余额
        /// 如果返回的值小于 -1，则表示查询失败，请忽略本次查询结果。
        /// </summary>
        public decimal Balance { get; set; }
        public Dictionary<string, string> ExtraInfo { get; set; }

        public BalanceData(decimal balance)
        {
            Balance = balance;
        }
    }
}
