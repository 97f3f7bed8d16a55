/*
 * Loads a JSON object whose "icon" section maps resource ids to icon keys and whose "scale"
 * section maps icon keys to one number each, then answers icon lookups from them. Load has to run
 * before either GetIcon, because the icon map stays null until then. The scale map is cleared and
 * refilled on each load, so a reload drops stale scales.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class DBIconCfgData : TextCfgData
    {
        public override string ConfigFileName => "DBIconMap";

        private Dictionary<string, object> _iconDic;
        private readonly Dictionary<string, Vector3> _scaleDic = new Dictionary<string, Vector3>();

        protected override void Load(string cfgDataContent)
        {
            var dic = (Dictionary<string, object>)Json.Deserialize(cfgDataContent);

            _iconDic = DataUtil.TryGetDictionary(dic, "icon");
            
            _scaleDic.Clear();
            var scaleDic = DataUtil.TryGetDictionary(dic, "scale");
            foreach (var val in scaleDic)
            {
                // Each number becomes a uniform scale on all three axes; for example, 1.2 gives
                // (1.2, 1.2, 1.2).
                _scaleDic[val.Key] = Convert.ToSingle(val.Value) * Vector3.one;
            }
        }

        public string GetIcon(string resId)
        {
            if (_iconDic is not null && _iconDic.TryGetValue(resId, out object icon))
                return (string)icon;
            
            return null;
        }

        public string GetIcon(string resId, out Vector3 iconScale)
        {
            // Half scale is the default. The caller gets it even when resId is unknown and null is
            // returned.
            iconScale = Vector3.one * 0.5f;
            if (!_iconDic.TryGetValue(resId, out object icon))
            {
                return null;
            }

            string iconKey = (string)icon;
            // Scales are looked up by the icon key found for resId, not by resId itself.
            if (_scaleDic.TryGetValue(iconKey, out Vector3 scale))
            {
                iconScale = scale;
            }

            return iconKey;
        }
    }
}
