/*
 * Parses per-attribute reference ranges from a JSON object of "min~max" strings keyed by attribute
 * name, and returns a default Threshold for attributes that are not listed.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 属性参考值
    /// </summary>
    public class PlaneAttrRefCfgData : TextCfgData
    {
        private Dictionary<PlaneAttrType, Threshold> attrRefDic = new Dictionary<PlaneAttrType, Threshold>(new PlaneAttrTypeComparer());

        public override string ConfigFileName => "planeAttrRef";

        protected override void Load(string txt)
        {
            LoadAttrRef(txt);
        }

        private void LoadAttrRef(string txt)
        {
            attrRefDic.Clear();
            // Any parse error is logged and ends the loop, keeping the entries read before it.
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
                    // Keys must match a PlaneAttrType member name exactly, because Enum.Parse is
                    // case-sensitive here.
                    PlaneAttrType attrType = (PlaneAttrType)Enum.Parse(typeof(PlaneAttrType), kv.Key);
                    string[] strArray = kv.Value.ToString().Split('~');
                    // E.g. "0.5~12" gives Min 0.5 and Max 12; invariant culture keeps '.' as the
                    // decimal point whatever the device locale.
                    Threshold threshold = new Threshold
                    {
                        Min = float.Parse(strArray[0], System.Globalization.CultureInfo.InvariantCulture),
                        Max = float.Parse(strArray[1], System.Globalization.CultureInfo.InvariantCulture),
                    };
                    attrRefDic[attrType] = threshold;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        public Threshold GetAttrRef(PlaneAttrType attrType)
        {
            Threshold threshold;
            if (!attrRefDic.TryGetValue(attrType, out threshold))
            {
                // An attribute without a range gets a newly constructed Threshold with its default
                // values.
                threshold = new Threshold();
            }

            return threshold;
        }
    }
}
