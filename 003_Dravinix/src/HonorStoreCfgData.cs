/*
 * Builds the honor store list from a JSON object whose values each give a reward string and an
 * integer price, pairing each reward with its price in the object's enumeration order; a missing
 * reward or price falls back to an empty string or 0.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;
using Dravinix;

namespace Dravinix
{
	public class HonorStoreCfgData : TextCfgData
	{
		public List<(RewardContentItem, int)> ItemList { get; } = new List<(RewardContentItem, int)>();

		public override string ConfigFileName => "honorStore";
		
		protected override void Load(string cfgDataContent)
		{
			var dict = (Dictionary<string, object>) Json.Deserialize(cfgDataContent);

			ItemList.Clear();
			foreach (var kv in dict)
			{
				var property = (Dictionary<string, object>)kv.Value;
				var reward = new RewardContentItem(DataUtil.TryGetString(property, "reward", ""));
				var price = DataUtil.TryGetInt(property, "price", 0);

				ItemList.Add((reward, price));
			}
		}
	}
}
