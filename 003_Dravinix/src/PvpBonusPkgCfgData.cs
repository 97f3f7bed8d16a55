// The game's own PvP supply package settings, written from its callers. File "pvpBonusPkg":
// { "itv": <seconds between packages>, "tgt": <wins needed>, "box": <chest id>, "score": <task points> }
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class PvpBonusPkgCfgData : TextCfgData
    {
        public int Interval { get; private set; }
        public int Target { get; private set; } = 10;
        public int BoxId { get; private set; }
        public int Score { get; private set; }

        public override string ConfigFileName => "pvpBonusPkg";

        protected override void Load(string txt)
        {
            var data = string.IsNullOrEmpty(txt) ? null : Json.Deserialize(txt) as Dictionary<string, object>;
            if (data == null) return;
            Interval = DataUtil.TryGetInt(data, "itv");
            Target = DataUtil.TryGetInt(data, "tgt", 10);
            BoxId = DataUtil.TryGetInt(data, "box");
            Score = DataUtil.TryGetInt(data, "score");
        }
    }
}
