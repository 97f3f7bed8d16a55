/*
 * Loads IAP products from a JSON object. Its "primaryKey" entry is a '/'-separated header of
 * column names, and every other entry is a '/'-separated row keyed by product key. Each row
 * becomes a product, gets type-specific extras and is indexed three ways: money-paid products by
 * store product id, the rest by primary key, and all of them in per-type lists in load order.
 * Price updates change the shared product objects, so every index sees the new values.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;
using Dravinix.IAP;

namespace Dravinix
{
	public sealed class IAPProductCfgData : TextCfgData
	{
		private string headStr = "primaryKey";
		private readonly Dictionary<IAPType, List<IAPProduct>> m_DictByIapType = new Dictionary<IAPType, List<IAPProduct>>();
		private readonly Dictionary<string, IAPProduct> m_ProductsByMoney = new Dictionary<string, IAPProduct>();
		private readonly Dictionary<int, IAPProduct> m_ProductsNotByMoney = new Dictionary<int, IAPProduct>();


		private Dictionary<IAPType, List<IAPProduct>> DictByIapType { get { return m_DictByIapType; } }
		private Dictionary<string, IAPProduct> ProductsByMoney { get { return m_ProductsByMoney; } }
		private Dictionary<int, IAPProduct> ProductsNotByMoney { get { return m_ProductsNotByMoney; } }

		/// <summary>
		/// A later product with the same product id or primary key replaces the earlier map entry,
		/// while the per-type list keeps both.
		/// </summary>
		private void AddIAPProduct(IAPProduct iapProduct)
		{
			if (iapProduct.IsPayByMoney)
			{
				ProductsByMoney[iapProduct.ProductId] = iapProduct;
			}
			else
			{
				ProductsNotByMoney[iapProduct.PrimaryKey] = iapProduct;
			}

			if (DictByIapType.ContainsKey(iapProduct.IAPType))
			{
				DictByIapType[iapProduct.IAPType].Add(iapProduct);
			}
			else
			{
				DictByIapType.Add(iapProduct.IAPType, new List<IAPProduct> { iapProduct });
			}
		}

		public int Count(IAPType iapType)
		{
			if (!DictByIapType.ContainsKey(iapType))
			{
				return 0;
			}
			return DictByIapType[iapType].Count;
		}

		public bool ContainProduct(string productId)
		{
			return ProductsByMoney.ContainsKey(productId);
		}

		public IList<IAPProduct> GetIAPProductList(IAPType iapType)
		{
			if (DictByIapType.ContainsKey(iapType))
			{
				return DictByIapType[iapType];
			}
			Debugger.LogError("iapData, 未配置类型:" + iapType);
			return null;
		}

		/// <summary>
		/// An index at or past the type's count logs an error and throws.
		/// </summary>
		public IAPProduct GetIAPProduct(IAPType iapType, int index)
		{
			if (Count(iapType) > index)
			{
				return DictByIapType[iapType][index];
			}

			Debugger.LogError("获取 iap 条目错误. 请检查数据! iapType = " + iapType + ", index = " + index);
			throw new ArgumentNullException(string.Format("index does not exist"));
		}

		/// <summary>
		/// Only money-paid products are reachable here; unknown ids throw.
		/// </summary>
		public IAPProduct GetProductWithProductId(string productId)
		{
			if (ContainProduct(productId))
			{
				return ProductsByMoney[productId];
			}
			throw new System.ArgumentNullException(string.Format("{0} does not exist", productId));
		}

		/// <summary>
		/// Scans every type list, so money-paid products are found too, not only those in the
		/// primary-key map; null when nothing matches.
		/// </summary>
		public IAPProduct GetProductByPrimaryKey(int primaryKey)
		{
			foreach (var pairItem in DictByIapType)
			{
				foreach (var product in pairItem.Value)
				{
					if (product.PrimaryKey == primaryKey)
					{
						return product;
					}
				}
			}
			
			return null;
		}

		public void UpdateProductPrice(string productId, string price, long microPrice, string currency)
		{
			if (ProductsByMoney.ContainsKey(productId))
			{
				ProductsByMoney[productId].Price = price;
				ProductsByMoney[productId].MicroPrice = microPrice;
				ProductsByMoney[productId].Currency = currency;
			}
			else
			{
				UnityEngine.Debug.LogErrorFormat("{0} does not exist", productId);
			}
		}

		public void UpdateProductPriceCN()
		{
			foreach (var keyItem in ProductsByMoney.Keys)
			{
				IAPProduct iapProduct = ProductsByMoney[keyItem];                
                iapProduct.Price = "￥" + iapProduct.Price_CNY;
                // Price_CNY 6 gives Price "￥6" and MicroPrice 6000000.
                iapProduct.MicroPrice = (long)(iapProduct.Price_CNY * 1e6f);
				iapProduct.Currency = "CNY";
			}	
		}
		
		public override string ConfigFileName
		{
			get { return "iapData"; }
		}
		
		protected override void Load(string txt)
		{
			Dictionary<string, object> dict = Json.Deserialize(txt) as Dictionary<string, object>;
			// Unparseable text returns before the maps are cleared, so the previously loaded
			// products stay.
			if (dict == null)
			{
				return;
			}
			ProductsByMoney.Clear();
			ProductsNotByMoney.Clear();
			DictByIapType.Clear();
			string[] head = dict[headStr].ToString().Split('/');
			Dictionary<string, int> headDict = new Dictionary<string, int>();
			for (int i = 0, count = head.Length; i < count; i++)
			{
				// Maps each column name to its position, with a repeated name keeping its last
				// position; every column named below must be in the header or its lookup throws
				// KeyNotFoundException.
				headDict[head[i]] = i;
			}
			foreach (var pair in dict)
			{
				if (pair.Key == headStr)
					continue;
				string[] val = pair.Value.ToString().Split('/');
				IAPProduct iapProduct = IAPProduct.GenerateIAPProduct(val, headDict, pair.Key);

				IAPType type = iapProduct.IAPType;
				switch (type)
				{
					case IAPType.HolidayGift:
						IAPProductHelper.SetDailyRwd(iapProduct, val[headDict["dailyRwd"]]);
						break;
					case IAPType.WeeklyGift:
						IAPProductHelper.SetDailyRwd(iapProduct, val[headDict["dailyRwd"]]);

						var effect = val[headDict["effect"]];
						IAPProductHelper.SetWeeklyGiftEffect(iapProduct, effect);
						break;
					case IAPType.UpgradeOffer:
						var mutex = CfgDataUtils.TryGet<int>( val, headDict["mutex"], 0);
						IAPProductHelper.SetUpgradeOfferMutex(iapProduct, mutex);
						break;
                    case IAPType.AdsIap:
                        var _redPackets = CfgDataUtils.TryGet<string>(val, headDict["redPackets"], null).Split(':');
                        // A "redPackets" cell "3:50" passes 50 and then 3, the second part first.
                        IAPProductHelper.AddRedPacketInfo(iapProduct, CfgDataUtils.TryParseInt(_redPackets[1], 0), CfgDataUtils.TryParseInt(_redPackets[0], 0));
                        break;
					case IAPType.FirstPurchase:
						var firstRwd = val[headDict["firstRwd_Diamond"]].Split(':');
						// Rows whose firstRwd_Diamond has no colon get no first-purchase reward;
						// the number after the colon is the coin count.
						if (firstRwd.Length > 1)
						{
							var rwdCoinNum = CfgDataUtils.TryParseInt(firstRwd[1], 0);
							var firstTime = CfgDataUtils.TryParseDateTime(CfgDataUtils.TryGet<string>(val, headDict["firstTime"], null));
							var lastReset = CfgDataUtils.TryParseDateTime(CfgDataUtils.TryGet<string>(val, headDict["lastReset"], null));
							IAPProductHelper.SetFirstPurchaseRwd(iapProduct, rwdCoinNum, firstTime, lastReset);
						}
						break;
				}
				// Indexed only after the type-specific data has been set.
				AddIAPProduct(iapProduct);
			}
		}
	}
}
