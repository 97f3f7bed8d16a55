/*
 * Plain data holder for a ticket item: a first-free flag, a price, and the raw parameter
 * dictionary. price and oriParam start null, and ToString passes oriParam through MiniJSON.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    // 抽卡道具 也可以被其他系统用 但是现在基本上是只有抽卡用的
    public class GameTicketItem
    {
        // 是否是首抽免费
        public bool firstFree = false;

        // 铜 钻石 卡牌卡包 等价格 及 价格不足奖励的历史遗留问题
        public ResCost price = null;

        public override string ToString()
        {
            return string.Format("[GameTicketItem: firstFree={0}, price={1}, oriParam={2}]",
                                 firstFree, price, Json.Serialize(oriParam));
        }

        // 原始参数
        public Dictionary<string, object> oriParam = null;
    }
}
