// The game's own premium table, written from its callers. File "premium":
// { "<id>": { "type": <PremiumType int>, "aff": 0.1, "time": 86400, "pri": "P1:1,diamond:50", "show": 1 }, ... }
using System.Collections.Generic;
using System.Linq;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class PremiumCfgData : TextCfgData
    {
        private readonly Dictionary<int, Premium> _byId = new Dictionary<int, Premium>();
        private readonly Dictionary<PremiumType, Premium> _byType = new Dictionary<PremiumType, Premium>();

        /// <summary>Types shown in the premium shop, in display order.</summary>
        public PremiumType[] displayPremiums = new PremiumType[0];

        public override string ConfigFileName => "premium";

        protected override void Load(string txt)
        {
            _byId.Clear();
            _byType.Clear();
            var data = string.IsNullOrEmpty(txt) ? null : Json.Deserialize(txt) as Dictionary<string, object>;
            if (data != null)
            {
                foreach (var kv in data)
                {
                    var row = kv.Value as Dictionary<string, object>;
                    if (row == null || !int.TryParse(kv.Key, out var id)) continue;
                    var premium = new Premium
                    {
                        Id = id,
                        Type = (PremiumType)DataUtil.TryGetInt(row, "type"),
                        Affect = DataUtil.TryGetFloat(row, "aff"),
                        Time = DataUtil.TryGetInt(row, "time"),
                        Price = CfgDataUtils.ParseResCostList(DataUtil.TryGetString(row, "pri")).ToArray(),
                        Show = DataUtil.TryGetInt(row, "show"),
                    };
                    _byId[id] = premium;
                    // One row per type is expected; a later row of the same type replaces an earlier one.
                    _byType[premium.Type] = premium;
                }
            }
            displayPremiums = _byType.Values.Where(p => p.Show > 0).OrderBy(p => p.Show).ThenBy(p => p.Id).Select(p => p.Type).ToArray();
        }

        /// <summary>Null when no row has the type.</summary>
        public Premium GetPremium(PremiumType type)
        {
            _byType.TryGetValue(type, out var premium);
            return premium;
        }

        /// <summary>PremiumType.None when no row has the id.</summary>
        public PremiumType GetPremiumType(int premiumId)
        {
            return _byId.TryGetValue(premiumId, out var premium) ? premium.Type : PremiumType.None;
        }
    }
}
