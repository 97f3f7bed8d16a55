/*
 * Loads a flat JSON object that maps keys to OA festival display names, and looks names up with a
 * fallback to the key itself.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>OA活动名称CfgData</summary>
    public class OAFestivalNamesCfgData : TextCfgData
    {
        public readonly Dictionary<string, string> FestivalNameDic = new Dictionary<string, string>();

        public override string ConfigFileName => "oAFestivalNames";

        /// <summary>
        /// The dictionary is cleared first, so loading again replaces the previous names.
        /// </summary>
        protected override void Load(string txt)
        {
            FestivalNameDic.Clear();
            Dictionary<string, object> clientData = Json.Deserialize(txt) as Dictionary<string, object>;
            if (clientData is not null)
            {
                foreach (var kv in clientData)
                {
                    // Values are stored through ToString, so a numeric JSON value becomes its text
                    // form.
                    FestivalNameDic.Add(kv.Key, kv.Value.ToString());
                }
            }
        }

        /// <summary>获取OA活动名称</summary>
        public string GetOAFestivalName(string key)
        {
            if (FestivalNameDic.TryGetValue(key, out string value))
            {
                return value;
            }

            // An unknown key returns the key unchanged, so callers get displayable text rather
            // than null.
            return key;
        }
    }
}
