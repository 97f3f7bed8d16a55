/*
 * Loads weapon prices from a JSON object keyed by weapon code into an array. Each entry holds an
 * amount "Amt" and a ResCost built from "CostType", passed through ResHelper.UnifyResId, and
 * "CostValue". GetWeaponPrice scans the array for a code and logs an error when it finds none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    public class WeaponPriceCfgData : TextCfgData
    {
        private WeaponPrice[] weaponPriceList;

        public override string ConfigFileName
        {
            get
            {
                return "weaponPrice";
            }
        }

        protected override void Load(string txt)
        {
            var dic = MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;

            // The array is reused when its length already equals the key count; otherwise a new
            // array of that size is made.
            if (weaponPriceList == null || weaponPriceList.Length != dic.Count)
            {
                weaponPriceList = new WeaponPrice[dic.Count];
            }

            var index = 0;
            foreach (var pair in dic)
            {
                var code = pair.Key;
                var propertyData = pair.Value as Dictionary<string, object>;
                // Entries whose value is not an object or is empty are skipped without moving
                // index forward, so the slots at the end of the array are left unwritten.
                if (propertyData != null && propertyData.Keys.Count > 0)
                {
                    var Amt = int.Parse(propertyData["Amt"].ToString());
                    var CostValue = new ResCost(ResHelper.UnifyResId(propertyData["CostType"].ToString()), int.Parse(propertyData["CostValue"].ToString()));

                    var weaponPrice = new WeaponPrice(code, Amt, CostValue);

                    weaponPriceList[index++] = weaponPrice;
                }
            }
        }

        public WeaponPrice GetWeaponPrice(string code)
        {
            // Null slots left by skipped entries are passed over.
            for (int i = 0; i < weaponPriceList.Length; i++)
            {
                if (weaponPriceList[i] != null && weaponPriceList[i].Code == code)
                {
                    return weaponPriceList[i];
                }
            }
            // An unknown code logs an error and returns null.
            UnityEngine.Debug.LogError(code + " 不存在");
            return null;
        }
    }
}
