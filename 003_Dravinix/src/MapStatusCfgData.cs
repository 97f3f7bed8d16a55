/*
 * Reads airBaseRefreshProb from the mapStatus JSON object and exposes it as a list of floats.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class MapStatusCfgData : TextCfgData
    {
        public override string ConfigFileName
        {
            get { return "mapStatus"; }
        }

        public List<float> airBaseRefreshProb { get; private set; }

        protected override void Load(string json)
        {
            Dictionary<string, object> dataDic = Json.Deserialize(json) as Dictionary<string, object>;
            
            // The indexer throws if the key is missing, while a value that is not a list leaves
            // the property null.
            airBaseRefreshProb = (dataDic["airBaseRefreshProb"] as List<object>)?.ConvertAll(o => (float) o);
        }
    }
}
