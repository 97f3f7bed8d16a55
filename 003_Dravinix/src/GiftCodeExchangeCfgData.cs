/*
 * Reads a JSON array of gift-code exchange windows, each with an id, tag, reward, a start time and
 * a length in hours. Callers can find the window covering a given time or the one matching an id,
 * and both lookups scan in config order and return the first match.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;
using System;

namespace Dravinix
{
	public class GiftCodeExchangePeriod: BasicActivityCfgPeriod
	{
		public string reward;

		public override string ToString ()
		{
			return string.Format ("[GiftCodeExchangePeriod: id={0}, tag={1}, startTime={2}, endTime={3}, reward={4}]", id, tag, startTime, endTime, reward);
		}
	}
	public class GiftCodeExchangeCfgData : TextCfgData
	{
		public override string ConfigFileName {
			get { return "giftCodeExchange"; }
		}

		protected override void Load(string txt)
		{
			allItems.Clear();
			foreach (object data in Json.Deserialize(txt) as List<object>) {
				Dictionary<string, object> dict = data as Dictionary<string, object>;
				GiftCodeExchangePeriod p = new GiftCodeExchangePeriod ();
				p.id = DataUtil.TryGetInt (dict, "id", 0);
				p.tag = DataUtil.TryGetString (dict, "tag", "");

				// DateTime.Parse throws on a missing or unreadable "s"; the end is derived, so a
				// start at 10:00 with "h" 1.5 ends at 11:30.
				p.startTime = DateTime.Parse ((string)dict ["s"]);

				float hours = System.Convert.ToSingle( dict ["h"] );
				p.endTime = p.startTime.AddHours (hours);

				p.reward = DataUtil.TryGetString (dict, "rwd", "");

				allItems.Add (p);
			}
		}

		public GiftCodeExchangePeriod GetActivePeriod(DateTime dateTime){
			for (int i = 0; i < allItems.Count; i++) {
				GiftCodeExchangePeriod item = allItems [i];
				// Both bounds are exclusive, so a time exactly at a window's start or end matches
				// nothing.
				if (dateTime > item.startTime && dateTime < item.endTime) {
					return item;
				}
			}

			return null;
		}

		public GiftCodeExchangePeriod GetPeriod(int id){
			foreach(GiftCodeExchangePeriod item in allItems){
				if (item.id == id) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the live list, which the next Load clears and refills.
		/// </summary>
		public List<GiftCodeExchangePeriod> GetAllPeriod(){
			return allItems;
		}

		protected List<GiftCodeExchangePeriod> allItems = new List<GiftCodeExchangePeriod> ();
	}
}
