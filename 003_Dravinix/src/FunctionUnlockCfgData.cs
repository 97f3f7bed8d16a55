/*
 * Maps player levels to the features they unlock, read from a JSON object whose keys are levels
 * and whose values are comma-separated FunctionUnlockType names, and answers which features are
 * open for a level and medal count and at which level a feature opens.
 */
using Dravinix.MiniJSON;
using System.Collections.Generic;
using System;
namespace Dravinix
{
    public class FunctionUnlockCfgData : TextCfgData
    {

        private Dictionary<int, List<FunctionUnlockType>> unLockListDict = new Dictionary<int, List<FunctionUnlockType>>();

        public override string ConfigFileName { get { return "functionUnlock"; } }

        protected override void Load(string txt)
        {
            Dictionary<string, object> data = Json.Deserialize(txt) as Dictionary<string, object>;

            unLockListDict.Clear();

            foreach (var kv in data)
            {
                int level = int.Parse(kv.Key);

                List<FunctionUnlockType> func = new List<FunctionUnlockType>();
                string[] types = kv.Value.ToString().Split(',');
                foreach (var s in types)
                {
                    // Empty parts, such as from a trailing comma, and names not defined in the
                    // enum, compared case-sensitively, are skipped.
                    if (!string.IsNullOrEmpty(s) && Enum.IsDefined(typeof(FunctionUnlockType),s))
                    {
                        func.Add(Enum.Parse<FunctionUnlockType>(s));
                    }
                }
                unLockListDict.Add(level, func);
            }
        }

        public List<FunctionUnlockType> GetUnlockList(int level,int medal = 0)
        {
            List<FunctionUnlockType> list = new List<FunctionUnlockType>();
            foreach(var kv in unLockListDict)
            {

                // Every level up to and including the given one contributes, so a feature listed
                // at several levels appears more than once.
                if(kv.Key <= level)
                {
                    list.AddRange(kv.Value);
                }
            }

            // Medal thresholds add map features on top, e.g. 550 medals adds MapSatto and
            // MapViktor but not MapChallenge.
            if (medal >= 300)
            {
                list.Add(FunctionUnlockType.MapSatto);
            }

            if (medal >= 500)
            {
                list.Add(FunctionUnlockType.MapViktor);
            }

            if (medal >= 600)
            {
                list.Add(FunctionUnlockType.MapChallenge);
            }


            return list;
        }

        public int GetUnlockLevel(FunctionUnlockType type)
        {
            foreach (var kv in unLockListDict)
            {
                // Returns the key of the first list containing the type in enumeration order, or
                // -1 when no level lists it.
                if (kv.Value.Contains(type)){
                    return kv.Key;
                }
            }
            return -1;
        }
    }
}
