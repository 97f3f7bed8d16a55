// The game's own per-plane attribute table, written from its callers. File "planeSpecAttr":
// { "<planeCode>": { "<PlaneAttrType name>": value, ..., "exChar": "<exclusive trait id>", "rndExChar": "id1,id2" }, ... }
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;
using UnityEngine;

namespace Dravinix
{
    public class PlaneSpecAttrCfgData : TextCfgData
    {
        private readonly Dictionary<string, Dictionary<PlaneAttrType, float>> _specAttrs = new Dictionary<string, Dictionary<PlaneAttrType, float>>();
        private readonly Dictionary<string, string> _exclusiveChars = new Dictionary<string, string>();
        private readonly Dictionary<string, List<string>> _randomExChars = new Dictionary<string, List<string>>();

        public override string ConfigFileName => "planeSpecAttr";

        protected override void Load(string txt)
        {
            _specAttrs.Clear();
            _exclusiveChars.Clear();
            _randomExChars.Clear();
            var data = string.IsNullOrEmpty(txt) ? null : Json.Deserialize(txt) as Dictionary<string, object>;
            if (data == null) return;
            foreach (var plane in data)
            {
                var row = plane.Value as Dictionary<string, object>;
                if (row == null) continue;
                var attrs = new Dictionary<PlaneAttrType, float>(new PlaneAttrTypeComparer());
                foreach (var kv in row)
                {
                    if (kv.Key == "exChar")
                        _exclusiveChars[plane.Key] = kv.Value?.ToString() ?? string.Empty;
                    else if (kv.Key == "rndExChar")
                        _randomExChars[plane.Key] = new List<string>((kv.Value?.ToString() ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    else if (Enum.TryParse(kv.Key, out PlaneAttrType attrType))
                        attrs[attrType] = DataUtil.TryGetFloat(row, kv.Key);
                    else
                        Debug.LogError($"planeSpecAttr: {plane.Key} has unknown key {kv.Key}");
                }
                _specAttrs[plane.Key] = attrs;
            }
        }

        /// <summary>The plane's own attribute values (zeros included); null for an unknown plane.</summary>
        public IDictionary<PlaneAttrType, float> GetSpecAttr(string planeCode)
        {
            if (planeCode != null && _specAttrs.TryGetValue(planeCode, out var attrs)) return attrs;
            return null;
        }

        /// <summary>The plane's exclusive trait type id; empty when it has none.</summary>
        public string GetPlaneExclusiveChar(string planeCode)
        {
            if (planeCode != null && _exclusiveChars.TryGetValue(planeCode, out var id)) return id;
            return string.Empty;
        }

        /// <summary>Full trait ids the plane may roll besides the ones its nature allows; null when none.</summary>
        public List<string> GetPlaneRandomExchars(string planeCode)
        {
            if (planeCode != null && _randomExChars.TryGetValue(planeCode, out var ids)) return ids;
            return null;
        }
    }
}
