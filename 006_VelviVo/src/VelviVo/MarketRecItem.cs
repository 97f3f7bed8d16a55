/*
 * Holds one shop entry (reward ids, amount, stock, price and a purchase count kept in rec) built
 * from one of four sources: a market entry, an activity exchange, a return-store entry, or a
 * config with a callback. Each constructor fixes the item type, and Refresh uses that type to
 * decide where rec is re-read from. OverSale compares rec against stock, so Refresh must run
 * before it for the answer to be current.
 */
using Dravinix;
using System;

namespace VelviVo
{
	public class MarketRecItem
	{
		enum ItemType
		{
			Default,
			Market,		// 集市特惠
			Return,		// 回归商品
			Exchange,	// 活动兑换
		}

		public string objectID;
		public int stock;
		public int amout;

		public string costType;
		public int cost;

		public int rec;

		public string k1;
		public string k2;

		public int Index1 { get; set;}
		public int Index2 { get; set; }

		public ResCost ResCost
		{
			get { return new ResCost(costType, cost); }
		}

		ItemType Type { get; set; }

		readonly Func<int> _getVal;

		RewardContentItem _resItem;

		/// <summary>
		/// Refresh indexes the market profile list with Index1, so Index1 has to be set before
		/// Refresh is called on an item made here.
		/// </summary>
		public MarketRecItem()
		{
			Type = ItemType.Market;
		}

		//兑换
		public MarketRecItem(ResCost price, RewardContentItem reward)
		{
			Type = ItemType.Exchange;
			stock = -1;

			objectID = reward.k2;
			amout = reward.amount;

			costType = ResHelper.UnifyResId(price.CostType);
			cost = price.CostValue;

			rec = -1;

			_resItem = reward;
			k1 = reward.k1;
			k2 = reward.k2;
		}

		//回归
		public MarketRecItem(ReturnStoreInfo info, RewardContentItem reward, int buyTimes)
		{
			Type = ItemType.Return;

			stock = info.times;
			objectID = reward.k2;
			amout = info.resAmt;

			costType = ResHelper.UnifyResId(info.priType);
			cost = info.price;

			rec = buyTimes;

			_resItem = reward;
			k1 = reward.k1;
			k2 = reward.k2;
		}

		/// <summary>
		/// Refresh runs at the end of construction, so rec already holds getVal's result. If getVal
		/// is null, rec is 0.
		/// </summary>
		public MarketRecItem(IMarketRecConfig config, Func<int> getVal)
		{
			_getVal = getVal;

			Type = ItemType.Default;
			stock = config.Limit;
			objectID = config.Reward.k2;
			amout = config.Reward.amount;
			costType = config.Price.CostType;
			cost = config.Price.CostValue;

			_resItem = config.Reward;
			k1 = config.Reward.k1;
			k2 = config.Reward.k2;

			Refresh();
		}
		

		public void Refresh()
		{
			switch (Type)
			{
				case ItemType.Market:
					rec = ProfileMgr.MarketProfile.RecItemList[Index1].rec;
					break;

				case ItemType.Return:
					rec = ProfileMgr.ReturnProfile.GetStoreGoodBuyTime(Index1 + 1, Index2);
					break;

				default:
					// This branch covers both Default and Exchange. An exchange item has no
					// _getVal, so a Refresh resets its rec from -1 to 0.
					rec = _getVal?.Invoke() ?? 0;
					break;
			}
		}

		/// <summary>
		/// Only the parameterless constructor leaves _resItem null. The reward is then built on
		/// first access from k1, k2 and amout and cached.
		/// </summary>
		public RewardContentItem resItem
		{
			get
			{

				if (_resItem == null)
				{
					_resItem = new RewardContentItem(k1, k2, amout, "");
				}
				return _resItem;
			}
		}

		public override string ToString()
		{
			return String.Format("[MarketRecItem: mainClass={0}, objectID={1},stock={2}, amout={3},costType={4}, cost={5},rec={6}",
				k1, objectID, stock.ToString(), amout.ToString(), costType, cost.ToString(), rec.ToString());
		}

		/// <summary>
		/// 是否超额
		/// </summary>
		public bool OverSale()
		{
			// For example, stock 5 and rec 5 gives true, and rec 4 gives false.
			return rec >= stock;
		}
	}
}
