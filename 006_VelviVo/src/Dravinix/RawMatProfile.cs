/*
 * Keeps raw material amounts parsed from a JSON object of name to number and returns the amount
 * for a given cost type.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class RawMatProfile : JsonProfile
    {
        private Dictionary<string, int> _dataDic = new Dictionary<string, int>();

        protected override void Load(string txtRecord)
        {
            // Cleared first, so an empty or unparsable record leaves no amounts.
            _dataDic.Clear();
            if (!string.IsNullOrEmpty(txtRecord))
            {
                Dictionary<string, object> value = Json.Deserialize(txtRecord) as Dictionary<string, object>;
                if (value != null)
                {
                    foreach (KeyValuePair<string, object> item in value)
                    {
                        // Values go through int.Parse on their text, so text such as "1.5" throws.
                        _dataDic[item.Key] = int.Parse(item.Value.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// A missing type returns 0 and stores a 0 entry for later lookups.
        /// </summary>
        public int GetRawMatNum(string costType)
        {
            if (!_dataDic.TryGetValue(costType, out int value))
            {
                _dataDic[costType] = 0;
            }
            return value;
        }
    }
}
