/*
 * Parses a return-event JSON config into several parts: login rewards, tasks in three groups,
 * per-day good-fortune rewards, two stores split by price type, and cumulative recharge tiers.
 * Load clears every collection first and then fills each section in turn. The accessors index into
 * the results, some with range checks and some without. Recharge tiers choose their money target
 * by server region each time it is read.
 */
using System.Collections.Generic;
using Dravinix.GameFramework;
using Dravinix.MiniJSON;
using Dravinix;

namespace Dravinix{
    /// <summary>
    /// id is the 1-based position within its own store list, set in Load. price and originalPrice
    /// come from a single "original/current" string.
    /// </summary>
    public class ReturnStoreInfo
    {
        public int id;
        public string priType;
        public int price;
        public int originalPrice;
        public string resId;
        public int resAmt;
        public int times;
        public float scale;
    }
    
    public class ReturnRewardTaskCfgItem : RewardTaskCfgItem
    {
        //ccn.
        public float targetAmt_CNY;
        //en
        public float targetAmt_EN;

        /// <summary>
        /// Any region other than China reads the EN amount.
        /// </summary>
        public float TargetMoneyAmt => GameConfig.Region != ServerRegion.Region_China ? targetAmt_EN : targetAmt_CNY;
    }
    public class ReturnCfgData : TextCfgData {

        public override string ConfigFileName {
            get { return "return"; }
        }

        private int _duration;
        private int _goodFortuneDay;

        /// <summary>
        /// The capacity of 3 is only initial; the list grows to one entry per '/' segment of the
        /// reward string.
        /// </summary>
        List<List<RewardContentItem>> _goodFortuneRwd = new List<List<RewardContentItem>>(3);
        private List<RewardTaskCfgItem> _sumLoginList = new List<RewardTaskCfgItem>();
        /// <summary>
        /// After Load this holds exactly three lists: index 0 for sign 1, index 1 for sign 2, and
        /// index 2 for any other sign.
        /// </summary>
        List<List<RewardTaskCfgItem>> _taskDic = new List<List<RewardTaskCfgItem>>();
        private List<ReturnStoreInfo> _goldStoreItems = new List<ReturnStoreInfo>();
        private List<ReturnStoreInfo> _diamondStoreItems = new List<ReturnStoreInfo>();
        private List<ReturnRewardTaskCfgItem> _sumRechargeList = new List<ReturnRewardTaskCfgItem>();
        protected override void Load(string jsonTxt)
        {
            _sumLoginList.Clear();
            _sumRechargeList.Clear();
            _taskDic.Clear();
            _goldStoreItems.Clear();
            _diamondStoreItems.Clear();
            _goodFortuneRwd.Clear();
            var jsonDic = Json.Deserialize(jsonTxt) as Dictionary<string, object>;
            _duration = DataUtil.TryGetInt(jsonDic, "duration");
            var list1 = DataUtil.TryGetList(jsonDic, "sumLogin");
            // sumLogin entries have no explicit target, so the target is the 1-based position: the
            // third reward string gets targetAmount 3.
            int id1 = 1;
            foreach (var item in list1)
            {
                var taskItem = new RewardTaskCfgItem();
                taskItem.targetAmount = id1++;
                taskItem.reward = item.ToString();
                _sumLoginList.Add(taskItem);
            }
            var list2 = DataUtil.TryGetList(jsonDic, "task");
            List<RewardTaskCfgItem> rewards = new List<RewardTaskCfgItem>();
            List<RewardTaskCfgItem> bigrewards = new List<RewardTaskCfgItem>();
            List<RewardTaskCfgItem> spercialrewards = new List<RewardTaskCfgItem>();
            foreach (var item in list2)
            {
                var itemDic = item as Dictionary<string, object>;
                var taskItem = new RewardTaskCfgItem();
                taskItem.targetType = DataUtil.TryGetString(itemDic, "tt");
                taskItem.targetAmount = DataUtil.TryGetInt(itemDic, "ta");
                taskItem.reward = DataUtil.TryGetString(itemDic, "rwd");
                int sign = DataUtil.TryGetInt(itemDic, "sign");
                if(sign == 1)
                {
                    rewards.Add(taskItem);
                }else if(sign == 2)
                {
                    bigrewards.Add(taskItem);
                }else 
                {
                    spercialrewards.Add(taskItem);
                }
            }
            // This order fixes what GetTaskList's idx 0, 1 and 2 return.
            _taskDic = new List<List<RewardTaskCfgItem>>{rewards, bigrewards, spercialrewards};

            //goodFortune 
            var goodFortune = DataUtil.TryGetDictionary(jsonDic,"goodFortune");
            _goodFortuneDay = DataUtil.TryGetInt(goodFortune, "day");
            var goodFortuneRwd = DataUtil.TryGetString(goodFortune, "rwd");
            // Each '/' segment is one day, and ',' separates that day's items. For example,
            // "a:1,b:2/c:3" gives day 0 two items and day 1 one item.
            var goodfortuneRwds = goodFortuneRwd.Split('/');
            for(int i =0; i < goodfortuneRwds.Length; ++i)
            {
                List<RewardContentItem> dayRewards = new List<RewardContentItem>();
                var strs = goodfortuneRwds[i].Split(',');
                for (int j = 0; j < strs.Length; j++)
                {
                    dayRewards.Add(new RewardContentItem(strs[j]));
                }
                _goodFortuneRwd.Add(dayRewards);
                
            }

            int goldIdx = 1;
            int diamondIdx = 1;
            var list3 = DataUtil.TryGetList(jsonDic,"store");
            foreach(var item in list3)
            {
                var storeInfo = new ReturnStoreInfo();
                var itemDic = item as Dictionary<string, object>;
                storeInfo.priType = DataUtil.TryGetString(itemDic,"pType");
                // The price must be "original/current". For example, "300/120" sets originalPrice
                // 300 and price 120. A missing slash throws at strs[1].
                var strs = DataUtil.TryGetString(itemDic,"price").Split('/');
                storeInfo.originalPrice = int.Parse(strs[0]);
                storeInfo.price = int.Parse(strs[1]);
                storeInfo.resId = DataUtil.TryGetString(itemDic,"resId");
                storeInfo.resAmt = DataUtil.TryGetInt(itemDic,"amt");
                storeInfo.times = DataUtil.TryGetInt(itemDic,"limit");
                storeInfo.scale = DataUtil.TryGetFloat(itemDic, "scale");
                // Only the exact type "R-JB" goes to the gold list, and every other type goes to
                // the diamond list. Each list numbers its ids separately from 1.
                if(storeInfo.priType == "R-JB")
                {
                    storeInfo.id = goldIdx++;
                    _goldStoreItems.Add(storeInfo);
                }else{
                    storeInfo.id = diamondIdx++;
                    _diamondStoreItems.Add(storeInfo);
                }
            }

            var list4 = DataUtil.TryGetList(jsonDic, "sumRecharge");
            foreach(var item in list4)
            {
                var itemDic = item as Dictionary<string, object>;
                var taskItem = new ReturnRewardTaskCfgItem();
                taskItem.targetAmt_CNY = DataUtil.TryGetFloat(itemDic, "p_CNY");
                taskItem.targetAmt_EN = DataUtil.TryGetFloat(itemDic, "p_EN");
                taskItem.reward = DataUtil.TryGetString(itemDic, "rwd");
                _sumRechargeList.Add(taskItem);
            }
        }

        public int GetDuration()
        {
            return _duration;
        }

        /// <summary>
        /// day is 0-based. Days at or past the count return a new empty list.
        /// </summary>
        public List<RewardContentItem> GoodFortuneRwd(int day)
        {
            if(day < _goodFortuneRwd.Count)
            {
                return _goodFortuneRwd[day];
            }
            return new List<RewardContentItem>();
        }

        /// <summary>
        /// 累计登陆
        /// </summary>
        public string GetSumLoginRwd(int idx)
        {
            // idx is 0-based, so idx 0 is the reward for a cumulative login count of 1. There is
            // no range check here.
            return _sumLoginList[idx].reward;
        }
        /// <summary>
        /// 任务奖励
        /// </summary>
        public List<RewardTaskCfgItem> GetTaskList(int idx)
        {
            return _taskDic[idx];
        }
        /// <summary>
        /// 商店信息
        /// </summary>
        public List<ReturnStoreInfo> GetStoreGoods(int idx)
        {
            // 0 selects the diamond store and any other value selects the gold store.
            if(idx == 0)
            {
                return _diamondStoreItems;
            }else
            {
                return _goldStoreItems;
            }
        }
        /// <summary>
        /// 累充
        /// </summary>
        public List<ReturnRewardTaskCfgItem> GetSumRechargeItems()
        {
            return _sumRechargeList;
        }

        public ReturnRewardTaskCfgItem GetSumRechargeItem(int idx)
        {
            // Returns null past the end of the tier list.
            if(idx < _sumRechargeList.Count)
            {
                return _sumRechargeList[idx];
            }
            return null;
        }

        public int GoodFortuneDay
        {
            get{
                return _goodFortuneDay;
            }
        }

        public ReturnStoreInfo GetStoreItem(int idx, int goodIdx)
        {
            var storeItems = GetStoreGoods(idx);
            // goodIdx is 1-based to match the ids assigned in Load, so goodIdx 1 returns the first
            // item. A goodIdx past the count returns null.
            if(storeItems.Count > (goodIdx - 1))
            {
                return storeItems[goodIdx - 1];
            }
            return null;
        }
    }

}
