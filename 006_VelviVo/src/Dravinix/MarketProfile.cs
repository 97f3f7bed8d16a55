/*
 * Keeps the market's recommended item list and converts between the server's item keys and the
 * client's reward type codes. Load splits each JSON key at "-" into a server main class and an
 * object id. It then maps the class to a client k1 code, derives a display id, and stores the item
 * with its stock, cost and list index. MarketPurchase goes the other way, rebuilding the server
 * key from k1 and the object id before the blocking purchase request. Several server classes map
 * to the same k1, so the reverse mapping picks one server class per code.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;
using VelviVo;

namespace Dravinix
{
    public class MarketProfile : JsonProfile, IProfile
    {
        public double MarketCurID
        {
            get;
            set;
        } //最后抽卡的Id

        public Cysharp.Threading.Tasks.UniTask<JsonRPCResult> MarketPurchase(string k1, string objectId)
        {
            string viewItemID = GetFinalItemId(k1, objectId) ;
            return Client.BlockedRequest("StoreLogic:MarketPurchase", viewItemID);
        }

        public Cysharp.Threading.Tasks.UniTask<JsonRPCResult> MarketFresh()
        {
            return Client.Request("StoreLogic:MarketFresh");
        }

        public MarketRecItem GetMarketRecItem(string k1, string objectId)
        {
            // Linear search on both k1 and object id; returns null when nothing matches.
            for (int i = 0; i < RecItemList.Count; i++)
            {
                var item = RecItemList[i];
                if (item.k1 == k1 && item.objectID == objectId)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the list itself, which Load clears and refills.
        /// </summary>
        public List<MarketRecItem> GetRecItemList()
        {
            return RecItemList;
        }

        /// <summary>
        /// Counts items with cost zero or below that are not sold out; for example, three free
        /// items with one sold out gives 2.
        /// </summary>
        public int DiscountStore_MarkCnt()
        {
            int mark = 0;
            foreach (var item in RecItemList)
            {
                if (item.cost <= 0 && !item.OverSale())
                {
                    mark++;
                }
            }

            return mark;
        }

        #region 私有

        public List<MarketRecItem> RecItemList { get; } = new List<MarketRecItem>();

        protected override void Load(string json)
        {
            RecItemList.Clear();
            if (!String.IsNullOrEmpty(json))
            {
                var dic = Json.Deserialize(json) as Dictionary<string, object>;
                if (dic != null)
                {
                    foreach (var kvs in dic)
                    {
                        // Only the first two parts are used, so "E-ab_ALL" gives class "E" and id
                        // "ab_ALL".
                        string[] arr = kvs.Key.Split('-');
                        var val = (Dictionary<string, object>)kvs.Value;
                        MarketRecItem item = new MarketRecItem();
                        item.k1 = MarketClass2RewardContentItemK1(arr[0]);
                        item.objectID = arr[1];
                        item.k2 = GetDisplayObjectId(arr[0], arr[1]);
                        item.stock = DataUtil.TryGetInt(val, "stock");
                        item.amout = DataUtil.TryGetInt(val, "amout");
                        item.costType = DataUtil.TryGetString(val, "costType");
                        item.cost = DataUtil.TryGetInt(val, "cost");
                        item.rec = DataUtil.TryGetInt(val, "rec");
                        // Index1 is the item's position in RecItemList at the time it was added.
                        item.Index1 = RecItemList.Count;
                        RecItemList.Add(item);
                    }
                }
            }
        }

        #region 资源类型兼容

        /// <summary>
        /// 原先服务器为了合并两个商店，改动了主类型， 这里兼容原先自己的东西
        /// </summary>
        string MarketClass2RewardContentItemK1(string mainClassStr)
        {
            // Pay, T and X all become "R", while server "R" becomes "LJ"; unknown classes pass
            // through unchanged.
            switch (mainClassStr)
            {
                case "Pay": return "R";
                case "T": return "R";
                case "CAD": return "LT"; //等量战机
                case "P": return "MK"; //MP5卡
                case "Cannon": return "JP";
                case "Missile": return "DD";
                case "Bomb": return "ZD";
                case "R": return "LJ";
                case "E": return "E";
                case "X": return "R";
            }

            return mainClassStr;
        }

        string GetFinalItemId(string k1, string k2)
        {
            // CKey and T1 are checked first because their server classes, X and T, map to "R",
            // which the generic path would turn into "Pay".
            if (k2 == "CKey")
            {
                return "X-CKey";
            }
            else if (k2 == "T1")
            {
                return "T-T1";
            }

            var finalMainClass = k1;
            if (k1 == "R")
            {
                finalMainClass = "Pay";
            }
            else if (k1 == "LT")
            {
                finalMainClass = "CAD";
            }
            else if (k1 == "MK")
            {
                finalMainClass = "P";
            }
            else if (k1 == "JP")
            {
                finalMainClass = "Cannon";
            }
            else if (k1 == "DD")
            {
                finalMainClass = "Missile";
            }
            else if (k1 == "ZD")
            {
                finalMainClass = "Bomb";
            }
            else if (k1 == "LJ")
            {
                finalMainClass = "R";
            }

            // Codes without a mapping pass through, so "E" with "x" gives "E-x".
            return $"{finalMainClass}-{k2}";
        }

        string GetDisplayObjectId(string mainClass, string objectId)
        {
            // Only class "E" ids are reshaped, and they need at least one underscore: "name_ALL"
            // becomes "name_1_1_1_0", while any other weapon part keeps its value.
            if (mainClass == "E")
            {
                var arr = objectId.Split('_');
                var pName = arr[0];
                var pWeapon = arr[1];
                if (pWeapon == "ALL")
                {
                    pWeapon = "1";
                }
                
                return $"{pName}_{pWeapon}_1_1_0";
            }

            return objectId;
        }

        #endregion

        #endregion
    }
}
