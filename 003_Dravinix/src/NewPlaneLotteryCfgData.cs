/*
 * Keeps the timed new-plane lottery activities parsed from a JSON array and picks the one running
 * at the client's trusted current time.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class NewPlaneLotteryCfgData : TextCfgData
    {
        public List<NewPlaneLotteryActConfig> ActList = new List<NewPlaneLotteryActConfig>();

        public override string ConfigFileName => "newPlaneLotteryCfg";

        protected override void Load(string txt)
        {
            ActList.Clear();
            List<object> arrayObject = Json.Deserialize(txt) as List<object>;
            if (arrayObject == null)
            {
                return;
            }

            // Every array element must be a JSON object; anything else fails the cast in this
            // loop.
            foreach (Dictionary<string, object> dic in arrayObject)
            {
                ActList.Add(new NewPlaneLotteryActConfig(dic));
            }
        }

        public NewPlaneLotteryActConfig GetActiveConfig()
        {
            System.DateTime now = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
            foreach (var item in ActList)
            {
                // Both bounds are inclusive, and when windows overlap the first entry in file
                // order wins; null means no activity is running now.
                if (now >= item.StartT && now <= item.EndT)
                {
                    return item;
                }
            }

            return null;
        }
    }
}
