/*
 * Turns one comma-separated config row into an AI plane record and answers two queries on it.
 * Fields are positional: id, a '|' separated plane code list, missile id, cannon id, an
 * extra-scale flag that is true only for 1, then '|' separated floats paired by position with
 * paras. GetPlaneCode picks one code at random, and GetAttrValueOrDefault gives 0 for any type the
 * row did not set.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;
using UnityEngine;

namespace Dravinix
{
    [System.Serializable]
    public class AIPlaneAttr
    {
        public int AiID;
        public string[] PlaneCodeList;
        public int MissileID;
        public int CannonID;
        private Dictionary<PlaneAttrType, float> _attrVal;
        public bool UseExtraAttrScale;

        public AIPlaneAttr(string item, PlaneAttrType[] paras)
        {
            var arr = item.Split(',');

            AiID = CfgDataUtils.TryParseInt(arr[0]);
            PlaneCodeList = arr[1].Split('|');
            MissileID = CfgDataUtils.TryParseInt(arr[2]);
            CannonID = CfgDataUtils.TryParseInt(arr[3]);
            UseExtraAttrScale = CfgDataUtils.TryParseInt(arr[4]) == 1;

            var attrArr = arr[5].Split('|');
            _attrVal = new Dictionary<PlaneAttrType, float>();
            // The float count drives the loop, so paras needs at least that many entries, and Add
            // throws if paras repeats a type among them. Example: a field of "0.5|2" maps paras[0]
            // to 0.5 and paras[1] to 2.
            for (int i = 0; i < attrArr.Length; i++)
            {
                var val = CfgDataUtils.TryParseFloat(attrArr[i]);
                var attrType = paras[i];
                _attrVal.Add(attrType, val);
            }
        }

        public override string ToString()
        {
            return string.Format("[AIPlaneAttr: aiID={0}, planeCodeList={1}, missileID={2}, cannonID={3}, attr={4}, UseExtraAttrScale={5}]",
                AiID, Json.Serialize(PlaneCodeList), MissileID, CannonID, Json.Serialize(_attrVal), UseExtraAttrScale);
        }

        #region 外部接口
        public string GetPlaneCode()
        {
            int index = Random.Range(0, PlaneCodeList.Length);
            return PlaneCodeList[index];
        }

        public float GetAttrValueOrDefault(PlaneAttrType pType)
        {
            if (_attrVal.ContainsKey(pType))
            {
                return _attrVal[pType];
            }
            return 0;
        }
        #endregion
    }
}
