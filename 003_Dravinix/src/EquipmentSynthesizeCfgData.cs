/*
 * Parses the synthesis config into an array of EquipmentSynthesizeItem, one per top-level JSON key
 * of the form "code_level". Each item holds the costs for synthesizing, reclaiming, installing,
 * uninstalling and strengthening, plus a sustain time. Every public getter finds its item by a
 * linear search on a "code_level" key built from the equipment type and level. When nothing
 * matches, it falls back to ResHelper.EmptyRes, or 0 for the sustain time. Install and uninstall
 * prices are also scaled by the plane's EquipPriceScale and rounded up. The getters need Load to
 * have filled _dataList first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix.MiniJSON;
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 装备合成配置数据
    /// </summary>
    public class EquipmentSynthesizeCfgData : TextCfgData
    {
        /// <summary>
        /// Filled in JSON key order, one slot per top-level key.
        /// </summary>
        private EquipmentSynthesizeItem[] _dataList;

        public override string ConfigFileName
        {
            get
            {
                return "equipmentSynthesize";
            }
        }

        protected override void Load(string txt)
        {
            Dictionary<string, object> dictData = Json.Deserialize(txt) as Dictionary<string, object>;
            if (dictData != null)
            {
                _dataList = CfgDataUtils.NewArrayIfNullOrLengthNotEqual<EquipmentSynthesizeItem>(_dataList, dictData.Count);

                int index = 0;
                foreach (var item in dictData)
                {
                    string key = item.Key;
                    Dictionary<string, object> item1 = item.Value as Dictionary<string, object>;
                    EquipmentSynthesizeItem item2 = new EquipmentSynthesizeItem();
                    item2.equipment = key;
                    // Each cost string is parsed with ':' as separator. A missing field throws
                    // KeyNotFoundException, which is not caught here, so the load stops partway
                    // through.
                    item2.price = CfgDataUtils.ParseResCost(item1["from"].ToString(), ':');
                    item2.reclaim = CfgDataUtils.ParseResCost(item1["to"].ToString(), ':');
                    item2.install = CfgDataUtils.ParseResCost(item1["ins"].ToString(), ':');
                    item2.uninstall = CfgDataUtils.ParseResCost(item1["un"].ToString(), ':');
                    item2.strengthen = CfgDataUtils.ParseResCost(item1["sth"].ToString(), ':');
                    // Only the part after the first colon counts, read as minutes: a second part
                    // of 5 gives 300 seconds. A value with no colon throws.
                    string[] sustainStrings = item1["tm"].ToString().Split(':');
                    item2.sustain = int.Parse(sustainStrings[1]) * 60;
                    _dataList[index++] = item2;
                }
            }
        }

        private EquipmentSynthesizeItem GetEquipmentSynthesizeItem(EquipmentType equipType, int level)
        {
            string typeCode = EquipmentUtils.GetEquipmentCode(equipType);
            string key = typeCode + "_" + level.ToString();
            EquipmentSynthesizeItem result = null;
            // The first item with a matching key wins.
            for (int i = 0; i < _dataList.Length; i ++)
            {
                if (_dataList[i].equipment == key)
                {
                    result = _dataList[i];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取合成价格
        /// </summary>
        /// <param name="equipType">装备类型</param>
        /// <param name="level">装备等级</param>
        /// <returns></returns>
        public ResCost GetPrice(EquipmentType equipType, int level)
        {
            var item = GetEquipmentSynthesizeItem(equipType, level);
            if (item != null)
            {
                return item.price;
            }
            return ResHelper.EmptyRes;
        }

        /// <summary>
        /// 获取回收价格
        /// </summary>
        /// <param name="equipType">装备类型</param>
        /// <param name="level">装备等级</param>
        /// <returns></returns>
        public ResCost GetReclaim(EquipmentType equipType, int level)
        {
            var item = GetEquipmentSynthesizeItem(equipType, level);
            if (item != null)
            {
                return item.reclaim;
            }
            return ResHelper.EmptyRes;
        }

        /// <summary>
        /// 获取安装价格
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public ResCost GetInstallPrice(string planeCode, EquipmentType equipType, int level)
        {
            var item = GetEquipmentSynthesizeItem(equipType, level);
            if (item != null)
            {
                PlaneEtcInfo etcInfo = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
                // For example, an install cost of 15 with a scale of 1.5 gives 22.5, which
                // Mathf.CeilToInt rounds up to 23.
                return new ResCost(item.install.CostType, Mathf.CeilToInt(item.install.CostValue * etcInfo.EquipPriceScale));
            }
            return ResHelper.EmptyRes;
        }

        /// <summary>
        /// 获取卸载价格
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public ResCost GetUninstalPrice(string planeCode, EquipmentType equipType, int level)
        {
            var item = GetEquipmentSynthesizeItem(equipType, level);
            if (item != null)
            {
                PlaneEtcInfo etcInfo = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
                return new ResCost(item.uninstall.CostType, Mathf.CeilToInt(item.uninstall.CostValue * etcInfo.EquipPriceScale));
            }
            return ResHelper.EmptyRes;
        }

        /// <summary>
        /// 获取强化价格
        /// </summary>
        /// <param name="equipType">装备类型</param>
        /// <param name="level">装备等级</param>
        /// <returns></returns>
        public ResCost GetStrengthenPrice(EquipmentType equipType, int level)
        {
            var item = GetEquipmentSynthesizeItem(equipType, level);
            if (item != null)
            {
                return item.strengthen;
            }
            return ResHelper.EmptyRes;
        }

        /// <summary>
        /// 获取装备持续时间
        /// </summary>
        /// <param name="equipType">装备类型</param>
        /// <param name="level">装备等级</param>
        /// <returns></returns>
        public int GetStrengthenSustain(EquipmentType equipType, int level)
        {
            var item = GetEquipmentSynthesizeItem(equipType, level);
            if (item != null)
            {
                // Already in seconds, converted at load.
                return item.sustain;
            }
            return 0;
        }
    }
}
