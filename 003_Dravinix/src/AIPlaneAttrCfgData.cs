/*
 * Loads plane attribute rows from a JSON array. The first element is a comma-separated header of
 * PlaneAttrType names, and each later element is one row parsed against that header. Lookups
 * search the rows by AI id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class AIPlaneAttrCfgData : TextCfgData
    {
        private AIPlaneAttr[] _attrList;

        public override string ConfigFileName { get { return "aiPlaneAttr"; } }

        protected override void Load(string txt)
        {
            var lines = Json.Deserialize(txt) as IList<object>;
            // One slot per data row, since element 0 is the header.
            _attrList = CfgDataUtils.NewArrayIfNullOrLengthNotEqual(_attrList, lines.Count - 1);

            string[] strs = lines[0].ToString().Split(',');
            PlaneAttrType[] attrIndex = new PlaneAttrType[strs.Length];
            for (int j = 0; j < strs.Length; j++)
            {
                attrIndex[j] = (PlaneAttrType)Enum.Parse(typeof(PlaneAttrType), strs[j]);
            }

            for (int i = 1; i < lines.Count; i++)
            {
                string str = lines[i].ToString();

                AIPlaneAttr t = new AIPlaneAttr(str,attrIndex);
                _attrList[i - 1] = t;

            }
        }

        public AIPlaneAttr GetAttr(int id)
        {
            AIPlaneAttr attr = null;
            foreach (AIPlaneAttr a in _attrList)
            {
                if (a.AiID == id)
                {
                    attr = a;
                    break;
                }
            }
            // When no row matches the id, the first data row is returned instead of null.
            return attr ?? _attrList[0];
        }
    }
}
