/*
 * Parses the weapon discount config: "open" and "close" times under "date" through
 * TimeManager.ReadTime, an "open" flag, a purchase limit "times", and under "discount" one map of
 * weapon entries per discount type. Each weapon entry is stored in infoDic under the key
 * typeString + "_" + weaponCode. FindWeaponDiscountInfo rebuilds that same key from its two
 * arguments to look an entry up, so the two methods must keep the key format in step.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
    /// <summary>
    /// One weapon's entry under one discount type, read from the keys "amt", "cst" and "dis".
    /// </summary>
    public class WeaponDiscountInfo
    {
        public string weaponCode = string.Empty;
        public WeaponDiscountType discountType;
        public int amount;
        public int costValue; //折后价
        public float display; //折扣显示
        
        public override string ToString()
        {
            return string.Format("[WeaponDiscountInfo: weaponCode={0}, discountType={1}, amount={2}, costValue={3}, display={4}]", weaponCode, discountType, amount, costValue, display);
        }
    }

    public class WeaponDiscountCfgData : TextCfgData
    {
        /// <summary>
        /// Keys join the discount type string and the weapon code, e.g. type "t1" with weapon "C1"
        /// gives "t1_C1".
        /// </summary>
        private Dictionary<string, WeaponDiscountInfo> infoDic = new Dictionary<string, WeaponDiscountInfo>();

        private int openOffset;
        private int closeOffset;
        private bool isOpen;
        private int purchaseLimitTimes;
        public int PurchaseLimitTimes
        {
            get
            {
                return purchaseLimitTimes;
            }
        }

        public bool IsOpen
        {
            get
            {
                return isOpen;
            }
        }

        public int OpenOffset
        {
            get
            {
                return openOffset;
            }
        }

        public int CloseOffset
        {
            get
            {
                return closeOffset;
            }
        }

        public override string ConfigFileName
        {
            get
            {
                return "weaponDiscount";
            }
        }

        protected override void Load(string txt)
        {
            var root = MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
            {
                {
                    var dateDic = root["date"] as Dictionary<string, object>;
                    {
                        // Both values are whatever TimeManager.ReadTime returns for the "open" and
                        // "close" keys of the "date" object.
                        openOffset = TimeManager.ReadTime("open", dateDic);
                        closeOffset = TimeManager.ReadTime("close", dateDic);
                    }
                }

                // Only a value of exactly 1 sets isOpen; any other value gives false.
                isOpen = DataUtil.TryGetInt(root, "open") == 1 ? true : false;
                purchaseLimitTimes = DataUtil.TryGetInt(root, "times");
                
                var discountDic = root["discount"] as Dictionary<string, object>;
                foreach(var discountElem in discountDic)
                {
                    var discountTypeStr = discountElem.Key;       
                    
                    // Type keys other than "t1" and "t2" stay none, and their weapon maps are
                    // skipped.
                    var discountType = WeaponDiscountType.none;
                    if (discountTypeStr == "t1")
                    {
                        discountType = WeaponDiscountType.t1;
                    }
                    else if (discountTypeStr == "t2")
                    {
                        discountType = WeaponDiscountType.t2;
                    }
                    
                    if (discountType != WeaponDiscountType.none)
                    {
                        var weaponDic = discountElem.Value as Dictionary<string, object>;
                        foreach (var weaponElem in weaponDic)
                        {
                            var info = new WeaponDiscountInfo();
                            var elemDic = weaponElem.Value as Dictionary<string, object>;
                            info.weaponCode = weaponElem.Key;
                            info.amount = DataUtil.TryGetInt(elemDic, "amt");
                            info.costValue = DataUtil.TryGetInt(elemDic, "cst");
                            info.display = DataUtil.TryGetFloat(elemDic, "dis");
                            info.discountType = discountType;
                            // The key is built the same way as in FindWeaponDiscountInfo.
                            // Assigning through the indexer, rather than Add, means a reload
                            // replaces an entry with the same key instead of throwing.
                            var key = discountTypeStr + "_" + info.weaponCode;
                            infoDic[key] = info;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when either argument is null or empty, or when no entry has the combined
        /// key, because TryGetValue leaves info null on a miss.
        /// </summary>
        public WeaponDiscountInfo FindWeaponDiscountInfo(string weaponDiscountTypeStr, string weaponCode)
        {
            if(string.IsNullOrEmpty(weaponDiscountTypeStr))
            {
                return null;
            }

            if(string.IsNullOrEmpty(weaponCode))
            {
                return null;
            }

            WeaponDiscountInfo info = null;
            var key = weaponDiscountTypeStr + "_" + weaponCode;
            infoDic.TryGetValue(key, out info);
            return info;
        }
    }
}
