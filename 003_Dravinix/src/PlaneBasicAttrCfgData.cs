/*
 * Maps each plane attribute type to a base float value parsed from a flat JSON object, and returns
 * 0 for attributes not in the file.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 飞机基本属性
    /// </summary>
    public class PlaneBasicAttrCfgData : TextCfgData
    {
        private Dictionary<PlaneAttrType, float> basicAttrDic = new Dictionary<PlaneAttrType, float>(new PlaneAttrTypeComparer());
        public override string ConfigFileName => "planeBasicAttr";

        protected override void Load(string txt)
        {
            LoadBasicAttr(txt);
        }


        private void LoadBasicAttr(string txt)
        {
            basicAttrDic.Clear();
            // On a bad key or number the error is logged and loading stops, keeping the attributes
            // read before it.
            try
            {
                Dictionary<string, object> clientData = Json.Deserialize(txt) as Dictionary<string, object>;
                if (clientData is null)
                {
                    Debug.LogError("数据错误");
                    return;
                }


                foreach (var kv in clientData)
                {
                    // Keys must be exact PlaneAttrType member names.
                    PlaneAttrType attrType = (PlaneAttrType)Enum.Parse(typeof(PlaneAttrType), kv.Key);
                    // Values are parsed with the thread's current culture.
                    var basicValue = float.Parse(kv.Value.ToString());
                    basicAttrDic[attrType] = basicValue;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        public float GetBasicAttr(PlaneAttrType attrType)
        {
            float basicValue;
            if (!basicAttrDic.TryGetValue(attrType, out basicValue))
            {
                basicValue = 0;
            }

            return basicValue;
        }
    }
}
