/*
 * Loads airbase slot settings from a JSON object with a "group" section, which maps facility ids
 * to group ids, and a "pos" section, which maps slot ids to positions. While reading positions it
 * counts the slots of each group, where a slot's group is its id divided by 100, but it counts
 * only groups 3 and 5. GetMaxSlotCnt chains the lookups: it finds a facility's group with
 * GetGroupId and then reads that group's slot count. Each lookup returns 0 or Vector3.zero when
 * its key is missing.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 机场设施插槽配置数据
    /// </summary>
    public class AirbaseFacilitySlotCfgData : TextCfgData
    {
        /// <summary>
        /// 机场设施插槽组别表 <设施Id,组别Id>
        /// </summary>
        private readonly Dictionary<int,int> _groupDic = new Dictionary<int, int>();
        /// <summary>
        /// 机场设施插槽坐标表 <插槽位置Id,坐标>
        /// </summary>
        private readonly Dictionary<int, Vector3> _posDic = new Dictionary<int, Vector3>();
        /// <summary>
        /// 机场设施插槽最大可用数量表 <组别Id,最大可用数量>
        /// </summary>
        private readonly Dictionary<int,int> _maxCountDic = new Dictionary<int, int>();

        public override string ConfigFileName
        {
            get { return "airbaseFacilitySlot"; }
        }

        protected override void Load(string data)
        {
            _groupDic.Clear();
            _posDic.Clear();
            _maxCountDic.Clear();
            var dataDic = Json.Deserialize<Dictionary<string, object>>(data);
            // The loaders skip a null section, which leaves that table empty.
            var groupData = DataUtil.TryGetDictionary(dataDic, "group");
            LoadGroupData((Dictionary<string, object>) groupData);
            var posData = DataUtil.TryGetDictionary(dataDic, "pos");
            LoadPosData((Dictionary<string, object>) posData);
        }
        
        /// <summary>
        /// 加载<设施Id,组别Id>
        /// </summary>
        /// <param name="valDic"></param>
        private void LoadGroupData(Dictionary<string, object> valDic)
        {
            if (null != valDic)
            {
                foreach (var pair in valDic)
                {
                    var facilityId = int.Parse(pair.Key);
                    // Values are read through ToString, so both 3 and "3" parse; keys that parse
                    // to the same facility id keep the last group.
                    var groupId = int.Parse(pair.Value.ToString());
                    _groupDic[facilityId] = groupId;
                }
            }
        }
        
        /// <summary>
        /// 加载<插槽位置Id,坐标>
        /// </summary>
        /// <param name="valDic"></param>
        private void LoadPosData(Dictionary<string, object> valDic)
        {
            if (null != valDic)
            {
                foreach (var pair in valDic)
                {
                    var slotId = int.Parse(pair.Key);
                    var pos = DataUtil.ParseVector3(pair.Value.ToString());
                    _posDic[slotId] = pos;
                    // Integer division gives the hundreds, e.g. slot 305 belongs to group 3 and
                    // slot 512 to group 5.
                    var groupId = slotId / 100;
                    if (groupId == 3 || groupId == 5)//只用计算3，5
                    {
                        // Each position entry in group 3 or 5 adds 1, so the count is the number
                        // of slots listed for that group.
                        var value = _maxCountDic.TryGetValue(groupId, out var count) ? count : 0;
                        _maxCountDic[groupId] = value + 1;
                    }
                }
            }
        }
        /// <summary>
        /// 获取设施所属组
        /// </summary>
        /// <param name="facilityCfgId"></param>
        /// <returns></returns>
        public int GetGroupId(int facilityCfgId)
        {
            if (!_groupDic.TryGetValue(facilityCfgId, out var groupId))
            {
                // Group 0 has no slot count, so for an unlisted facility GetMaxSlotCnt returns 0.
                return 0;
            }
            return groupId;
        }
        /// <summary>
        /// 获取插槽坐标
        /// </summary>
        /// <param name="slotId">插槽Id</param>
        /// <returns></returns>
        public Vector3 GetPos(int slotId)
        {
            if (!_posDic.TryGetValue(slotId, out var pos))
            {
                return Vector3.zero;
            }
            return pos;
        }
        /// <summary>
        /// 获取设施所属组允许的插槽数量
        /// </summary>
        /// <param name="facilityCfgId">设施Id</param>
        /// <returns></returns>
        public int GetMaxSlotCnt(int facilityCfgId)
        {
            var groupId = GetGroupId(facilityCfgId);
            if (!_maxCountDic.TryGetValue(groupId, out var count))
            {
                return 0;
            }
            return count;
        }

        /// <summary>
        /// Exposes the live position table, which the next Load clears and refills.
        /// </summary>
        public Dictionary<int, Vector3> AllSlot => _posDic;
    }
}
