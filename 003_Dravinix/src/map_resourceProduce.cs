/*
 * Loads map_resourceProduce JSON keyed by numeric id and picks a resource type at random by
 * weight. Each producer keeps an interval, an amount and two capacities. It also keeps parallel
 * lists of resource names and integer weights, which GetRandomResources walks together.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;
using UnityEngine;

namespace Dravinix {
	public class Map_ResourcesProduceData{
		
		public int id;
		public int interval;
		public int amount;
		public int capacity;
		public int vcapacity;
		public List<string> resource;
		public IList<int> resourceProb;

		public string GetRandomResources()
		{
			// This value is returned when no weight matches, as when every weight is zero or the
			// list is empty.
			string res = "gold";
			
			var total = 0;
			for (int i = 0; i < resourceProb.Count; ++i )
			{
				total += resourceProb[i];
			}

			// Random.Range with ints excludes the max, so prob lies in [0, total). With weights 30
			// and 70 and prob 45: 45 is not below 30, so prob becomes 15, and 15 < 70 picks the
			// second resource.
			var prob = UnityEngine.Random.Range(0, total);

			for (int i = 0; i < resourceProb.Count; ++i){
				if (prob < resourceProb[i]){
					res = resource[i];
					break;
				}
					
				prob -= resourceProb[i];
			}
			return res;
		}
		
		/// <summary>
		/// Calls GetRandomResources, so each call draws a new random number and may print a
		/// different resource.
		/// </summary>
		public override string ToString()
		{
			return string.Format(""
				+ "[Map_ResourcesProduceData: " 
				+ ",id = " + id 
				+ ",interval = "+ interval 
				+ ",amount = "+ amount 
			    + ",capacity = " + capacity 
			    + ",vcapacity = "+ vcapacity 
				+ ",resource = " + Json.Serialize(resource) 
				+ ",resourceProb = " + Json.Serialize(resourceProb) 
				+ ",RandomResources = " + GetRandomResources()
				);
		}
	}

	public class MapResourceProduceMgr : TextCfgData {
		private List<Map_ResourcesProduceData> dataList = new List<Map_ResourcesProduceData>();
		
		public override string ConfigFileName { get { return "map_resourceProduce";}}
		
		public List<Map_ResourcesProduceData> DataList { get { return dataList; } }
		

		
		protected override void Load(string txt) {
			dataList.Clear();
			var producers = Dravinix.MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
			foreach (var item in producers) {
				Map_ResourcesProduceData itemData = new Map_ResourcesProduceData();
				var itemDic = item.Value as Dictionary<string, object>;
				itemData.id = int.Parse(item.Key);
				// int.MaxValue is passed as the fallback for a missing "itv", unlike the three
				// fields below.
				itemData.interval = DataUtil.TryGetInt(itemDic,"itv", int.MaxValue);
				itemData.amount = DataUtil.TryGetInt(itemDic,"amt");
				itemData.capacity = DataUtil.TryGetInt(itemDic,"cap");
				itemData.vcapacity = DataUtil.TryGetInt(itemDic,"vcap");
				itemData.resource = CfgDataUtils.ParseCostTypeList(itemDic["resCat"].ToString(), ',');
				itemData.resourceProb = DataUtil.ParseIntList(itemDic["resProb"].ToString(), ',');

				dataList.Add(itemData);
			}
		}
		
		public Map_ResourcesProduceData GetResourcesProduceData(int id)
		{
			foreach (var item in dataList) {
				if (item.id == id) 
					return item;
			}
			return null;
		}
	}
}
