/*
 * Maps task ids to jump ids, read from a flat JSON object whose keys and values are both whole
 * numbers.
 */
using System.Collections.Generic;

namespace Dravinix
{
    public class TaskJumpCfgData : TextCfgData
    {
        public override string ConfigFileName
        {
            get { return "taskJump"; }
        }

        protected override void Load(string cfgDataContent)
        {
            Dictionary<string,object> dic = Dravinix.MiniJSON.Json.Deserialize<Dictionary<string,object>>(cfgDataContent);
            _dict.Clear();
            foreach (KeyValuePair<string,object> pair in dic)
            {
                // int.Parse throws on non-numeric text, and Add throws when two keys parse to the
                // same id.
                _dict.Add(int.Parse(pair.Key), int.Parse(pair.Value.ToString()));
            }
        }

        public int GetJumpId(int taskId)
        {
            // Unknown task ids give 0.
            return _dict.GetValueOrDefault(taskId);
        }
        
        private Dictionary<int, int> _dict = new Dictionary<int, int>();
    }
}
