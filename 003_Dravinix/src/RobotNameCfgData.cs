/*
 * Loads a JSON array of name strings into AllRobotNames, picking the file by server region.
 * ServerRegion maps China to 1 and every other region to 0, and RobotNameCfgData uses that value
 * to choose the china or global file name.
 */
using System;
using System.Collections.Generic;
using Dravinix.GameFramework;
using Dravinix.MiniJSON;
using Dravinix;

namespace Dravinix{
    public abstract class RobotNameBaseCfgData:TextCfgData{
        protected int ServerRegion => GameConfig.Region != global::Dravinix.GameFramework.ServerRegion.Region_China ? 0 : 1;
        public List<string> AllRobotNames { get; private set; }
        protected override void Load(string cfgDataContent)
        {
            var json = Json.Deserialize(cfgDataContent) as List<object>;
            // Content that is not a JSON array leaves AllRobotNames unchanged, which is null
            // before any successful load. The (string) cast throws on a non-string element.
            if (json != null)
            {
                AllRobotNames = new List<string>(json.Count);
                foreach (var item in json)
                {
                    AllRobotNames.Add((string)item);
                }
            }
        }
    }
    public class RobotNameCfgData:RobotNameBaseCfgData{
        private const string fileName_global = "robotName_global";
        private const string fileName_china = "robotName_china";

        public override string ConfigFileName => ServerRegion == 0 ? fileName_global : fileName_china;
    }
}
