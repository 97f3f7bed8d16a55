/*
 * Builds a full AI plane record from one '|' separated row, finding each named column through
 * indexDict and each attribute column through planeAttrTypeDict, which maps an attribute type to
 * its column index. Float cells are read with the invariant culture, so a decimal point is
 * expected whatever the device locale. Medal and both match factors fall back to 0 when their cell
 * is empty, while the other named cells must hold numbers. GetAttrValueOrDefault returns the
 * caller's default for any type not in planeAttrTypeDict.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;
using UnityEngine;
using System;
using System.Globalization;

namespace Dravinix
{
    [System.Serializable]
    public class AIPlaneFullAttr
    {

        private Dictionary<PlaneAttrType, float> _attrVal = new Dictionary<PlaneAttrType, float>();

        public string AiID;

        public string PlaneCode;

        public int MissileID;

        public int CannonID;

        public int Medal;

        private float MatchFactor1V1;//加权系数

        private float MatchFactor2V2;//加权系数

        public int MaxRotateAngle;//最大角度

        public AIPlaneFullAttr(string aiId, string item, Dictionary<string, int> indexDict, Dictionary<PlaneAttrType, int> planeAttrTypeDict)
        {
            _attrVal.Clear();
            AiID = aiId;
            var arr = item.Split('|');

            this.PlaneCode = arr[indexDict["PlaneCode"]];
            // Convert.ToInt32 throws FormatException on an empty or non-numeric cell, and
            // indexDict must hold every column name used here or the lookup throws
            // KeyNotFoundException.
            this.MissileID = Convert.ToInt32(arr[indexDict["MId"]]);
            this.CannonID = Convert.ToInt32(arr[indexDict["CId"]]);

            //刚开始这一列是没有的，所以减少了开发渠道的报错警告提示；
            if (!string.IsNullOrEmpty(arr[indexDict["Medal"]]))
            {
                this.Medal = Convert.ToInt32(arr[indexDict["Medal"]]);
            }
            else
            {
                this.Medal = 0;
            }

            if (!string.IsNullOrEmpty(arr[indexDict["MatchFactor1V1"]]))
            {
                this.MatchFactor1V1 = Convert.ToSingle(arr[indexDict["MatchFactor1V1"]], CultureInfo.InvariantCulture);
            }
            else
            {
                this.MatchFactor1V1 = 0f;
            }

            if (!string.IsNullOrEmpty(arr[indexDict["MatchFactor2V2"]]))
            {
                this.MatchFactor2V2 = Convert.ToSingle(arr[indexDict["MatchFactor2V2"]], CultureInfo.InvariantCulture);
            }
            else
            {
                this.MatchFactor2V2 = 0f;
            }
            this.MaxRotateAngle = Convert.ToInt32(arr[indexDict["MaxRotateAngle"]]);
            foreach (var kv in planeAttrTypeDict)
            {
                _attrVal.Add(kv.Key, Convert.ToSingle(arr[kv.Value], CultureInfo.InvariantCulture));
            }

        }

        public override string ToString()
        {
            // Placeholders 7 and 8 appear out of order but match argument positions, so
            // MaxRotateAngle and the serialized attribute map print in their labelled spots.
            return string.Format("[AIPlaneFullAttr: AiID={0}, PlaneCode={1}, MissileID={2}, CannonID={3}, Medal={4}, MatchFactor1V1={5} , MatchFactor2V2={6} , MaxRotateAngle={8} , attrVal={7}]", AiID, PlaneCode, MissileID, CannonID, Medal, MatchFactor1V1, MatchFactor2V2, Json.Serialize(_attrVal), MaxRotateAngle);
        }
        #region 外部接口

        public float GetAttrValueOrDefault(PlaneAttrType pType, float defalut = 0f)
        {
            if (_attrVal.ContainsKey(pType))
            {
                return _attrVal[pType];
            }
            return defalut;
        }
        #endregion
    }
}
