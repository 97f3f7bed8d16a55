/*
 * Loads full AI plane attribute rows keyed by string id. A "headLine" entry holds the
 * pipe-separated column names. LoadHeadLine turns these into column index maps, and each other
 * entry is a row string built into an AIPlaneFullAttr with those maps. GetAttr then looks rows up
 * by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class AIPlaneFullAttrCfgData : TextCfgData
    {
        private readonly Dictionary<string, AIPlaneFullAttr> _attrDict = new Dictionary<string, AIPlaneFullAttr>(4000);
        private readonly Dictionary<string, int> headLineIndexDict = new Dictionary<string, int>();
        private Dictionary<PlaneAttrType, int> planeAttrTypeIndexDict = new Dictionary<PlaneAttrType, int>(4000);

        public override string ConfigFileName { get { return "aiPlaneFullAttr"; } }

        protected override void Load(string txt)
        {
            _attrDict.Clear();

            var dic = Json.Deserialize(txt) as Dictionary<string, object>;
            // The header has to be parsed before the rows, because each AIPlaneFullAttr is given
            // the two index maps.
            LoadHeadLine(dic["headLine"] as string);

            foreach (var keyValue in dic)
            {
                if (keyValue.Key == "headLine")
                {
                    continue;
                }

                var id = keyValue.Key;
                AIPlaneFullAttr t = new AIPlaneFullAttr(id, keyValue.Value as string,
                    headLineIndexDict, planeAttrTypeIndexDict);

                _attrDict.Add(id, t);
            }
        }

        private void LoadHeadLine(string headLine)
        {
            headLineIndexDict.Clear();
            planeAttrTypeIndexDict.Clear();
           
            var keys = headLine.Split('|');
            for (int i = 0; i < keys.Length; i++)
            {
                var key = keys[i];

                // These seven columns are recorded only by name. Every other column must be a
                // PlaneAttrType name and is also indexed by attribute; an unknown name or a
                // repeated column throws.
                if (key == "PlaneCode" || key == "MId" || key == "CId" || key == "Medal"
                    || key == "MatchFactor1V1" || key == "MatchFactor2V2" ||key == "MaxRotateAngle")
                {
                    headLineIndexDict.Add(key, i);
                }
                else
                {
                    headLineIndexDict.Add(key, i);
                    planeAttrTypeIndexDict.Add((PlaneAttrType) Enum.Parse(typeof(PlaneAttrType), key), i);                   
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public AIPlaneFullAttr GetAttr(string id)
        {
            if (_attrDict.ContainsKey(id))
            {
                return _attrDict[id];
            }

            return null;
        }       
    }
}
