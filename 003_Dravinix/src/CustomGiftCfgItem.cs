using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    /// <summary>  
    /// 自选礼包配置数据  
    /// </summary>  
    public class CustomGiftCfgItem
    {
        ///<summary>   
        ///礼包下标   
        ///<para></para>
        ///</summary>   
        public int Index;
        ///<summary>   
        ///必得奖励   
        ///<para></para>
        ///</summary>   
        public List<RewardContentItem/*奖励组合*/> RewardList;
        ///<summary>   
        ///可选奖励   
        ///<para></para>
        ///</summary>   
        public List<RewardContentItem/*奖励组合*/> OptionalRewardList;
    }
}
