/*
 * Loads per-nature attribute scale factors from a JSON object of natures, each holding attribute
 * names mapped to numbers. GetExtraAttrScale returns the scale for a nature and attribute pair,
 * and 1 when there is none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class AIPlaneExtraAttrCfgData : TextCfgData
    {
        private Dictionary<PlaneNature, Dictionary<PlaneAttrType, float>> _extraAttrDic
            = new Dictionary<PlaneNature, Dictionary<PlaneAttrType, float>>(new PlaneNatureComparer());

        public override string ConfigFileName => "aiPlaneExtraAttr";

        protected override void Load(string txt)
        {
            LoadAiPlaneExtraAttr(txt);
        }

        private void LoadAiPlaneExtraAttr(string txt)
        {
            try
            {
                // Cleared inside the try, so a parse failure leaves the natures read before the
                // error in place, and only the error is logged.
                _extraAttrDic.Clear();

                var dic = Json.Deserialize(txt) as Dictionary<string, object>;
                foreach (var keyValue in dic)
                {
                    PlaneNature planeNature = (PlaneNature)Enum.Parse(typeof(PlaneNature), keyValue.Key);

                    Dictionary<PlaneAttrType, float> attrScaleDic = new Dictionary<PlaneAttrType, float>();

                    var attrScaleObject = keyValue.Value as Dictionary<string, object>;
                    foreach (var attrKVP in attrScaleObject)
                    {
                        PlaneAttrType attrType = (PlaneAttrType)Enum.Parse(typeof(PlaneAttrType), attrKVP.Key);
                        // An unknown nature or attribute name, or a non-numeric value, throws and
                        // ends loading at that entry.
                        float scale = float.Parse(attrKVP.Value.ToString());

                        attrScaleDic[attrType] = scale;
                    }

                    _extraAttrDic[planeNature] = attrScaleDic;
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e);
            }
        }

        /// <summary>
        /// Falls back to 1 when the nature is missing, its table is null or the attribute is
        /// absent. For example, an unlisted attribute scales by 1 and stays unchanged.
        /// </summary>
        public float GetExtraAttrScale(PlaneNature nature, PlaneAttrType attrType)
        {
            float res = 1;

            Dictionary<PlaneAttrType, float> attrScaleDic;
            if (!_extraAttrDic.TryGetValue(nature, out attrScaleDic))
            {
                return res;
            }
            if (attrScaleDic == null)
            {
                return res;
            }

            if (!attrScaleDic.TryGetValue(attrType, out res))
            {
                res = 1;
            }

            return res;
        }
    }
}
