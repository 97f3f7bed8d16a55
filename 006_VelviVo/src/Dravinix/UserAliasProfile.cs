/*
 * Counts alias changes read from a JSON "changed" field and allows a change only while that count
 * is below one.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class UserAliasProfile : JsonProfile, IProfile
    {
        public bool CanUserAliasChange => ChangeTime < 1;
        public int ChangeTime { get; set; }
        
        protected override void Load(string jsonRecord)
        {
            var result = Json.Deserialize(jsonRecord) as Dictionary<string, object>;

            if (result != null)
            {
                // A missing key gives 0; a null parse result keeps the previous count.
                ChangeTime = result.ContainsKey("changed") ? int.Parse(result["changed"].ToString()) : 0;
            }
        }

        public void SetUserAliasChanged()
        {
            // Only the local count is incremented here.
            ChangeTime++;
        }
    }
    
    
}
