/*
 * Presents one exchange offer in the Christmas activity. SetData reads the offer config, the
 * player's exchange count and held resources, then pushes icons, "have/need" texts, progress and
 * button text into bound properties. It also stores the config, the cost list and a private state
 * code that the tap handlers read later, so SetData must run before any tap. OnTapExchange sends a
 * single exchange or opens a quantity popup; when exchanging is blocked it shows a tip saying why.
 * OnTapReward and OnTapItem show bubbles for the reward and for a cost entry.
 */
using System.Collections.Generic;
using Dravinix;
using Debug = UnityEngine.Debug;
using UnityEngine;
using UnityEngine.UI;
using System;
using UIBinding;
namespace VelviVo
{
	public class ChristmasActExchangeItem : UIBinding.ItemContext
	{
		public int ItemCnt { get => _privateItemCntProperty.GetValue (); set => _privateItemCntProperty.SetValue (value); }
		private readonly UIBinding.Property<int> _privateItemCntProperty = new UIBinding.Property<int>();
		    
		public string Item1 { get => _privateItem1Property.GetValue (); set => _privateItem1Property.SetValue (value); }
		private readonly UIBinding.Property<string> _privateItem1Property = new UIBinding.Property<string>();
		    
		public string Item2 { get => _privateItem2Property.GetValue (); set => _privateItem2Property.SetValue (value); }
		private readonly UIBinding.Property<string> _privateItem2Property = new UIBinding.Property<string>();
		    
		public string Item3 { get => _privateItem3Property.GetValue (); set => _privateItem3Property.SetValue (value); }
		private readonly UIBinding.Property<string> _privateItem3Property = new UIBinding.Property<string>();

		public string Amount1 { get => _privateAmount1Property.GetValue (); set => _privateAmount1Property.SetValue (value); }
		private readonly UIBinding.Property<string> _privateAmount1Property = new UIBinding.Property<string>();

		public string Amount2 { get => _privateAmount2Property.GetValue (); set => _privateAmount2Property.SetValue (value); }
		private readonly UIBinding.Property<string> _privateAmount2Property = new UIBinding.Property<string>();

		public string Amount3 { get => _privateAmount3Property.GetValue (); set => _privateAmount3Property.SetValue (value); }
		private readonly UIBinding.Property<string> _privateAmount3Property = new UIBinding.Property<string>();
		    
		public string RewardIcon { get => _privateRewardIconProperty.GetValue (); set => _privateRewardIconProperty.SetValue (value); }
		private readonly UIBinding.Property<string> _privateRewardIconProperty = new UIBinding.Property<string>();
		    
		public string RewardAmount { get => _privateRewardAmountProperty.GetValue (); set => _privateRewardAmountProperty.SetValue (value); }
		private readonly UIBinding.Property<string> _privateRewardAmountProperty = new UIBinding.Property<string>();
		    
		public string ExchangeInfo { get => _privateExchangeInfoProperty.GetValue (); set => _privateExchangeInfoProperty.SetValue (value); }
		private readonly UIBinding.Property<string> _privateExchangeInfoProperty = new UIBinding.Property<string>();
		    
		public bool Exchangable { get => _privateExchangableProperty.GetValue (); set => _privateExchangableProperty.SetValue (value); }
		private readonly UIBinding.Property<bool> _privateExchangableProperty = new UIBinding.Property<bool>();

		public string ProgressText { get => _privateProgressTextProperty.GetValue (); set => _privateProgressTextProperty.SetValue (value); }
		private readonly UIBinding.Property<string> _privateProgressTextProperty = new UIBinding.Property<string>();

		public Vector3 ProgressScale { get => _privateProgressScaleProperty.GetValue (); set => _privateProgressScaleProperty.SetValue (value); }
		private readonly UIBinding.Property<Vector3> _privateProgressScaleProperty = new UIBinding.Property<Vector3>();

		public string BtnText { get => _privateBtnTextProperty.GetValue (); set => _privateBtnTextProperty.SetValue (value); }
		private readonly UIBinding.Property<string> _privateBtnTextProperty = new UIBinding.Property<string>();

		private int _state = 0; // 0=可兑换/1=资源不足/2=进度满
		private ChristmasActExchangeItemData  _cfgItem;
		/// <summary>
		/// Holds the cost list after SetData; OnTapItem indexes into it with the int passed as its
		/// first argument.
		/// </summary>
		private List<RewardContentItem> _exchangeItems = new List<RewardContentItem>();
		public void SetData(ChristmasActExchangeItemData exdata)
		{
			_cfgItem = exdata;
			ItemCnt = exdata.Cost.Count;
			int exchangedTimes = ProfileMgr.ChristmasActProfile.GetExchangeTimes(exdata.Index);
			// Starts true only while the exchange count is below Limit, and the cost loop can
			// still clear it. Example: Limit 3 with 3 exchanges gives state 2 and the
			// "AllExchanged" button text, whatever resources are held.
			bool exchangable = exchangedTimes < exdata.Limit;
			_state = exchangedTimes >= exdata.Limit ? 2 : 0;
			BtnText = LanguageManager.GetValue(exchangable ? "Exchange" : "AllExchanged");
			// Each cost fills a slot by position: index 0 goes to Item1/Amount1, index 1 to
			// Item2/Amount2, and the final branch takes index 2 and any later one. Amount texts
			// read held/needed, e.g. "5/10".
			for (var i = 0; i < exdata.Cost.Count; i++)
			{
				var amount = ProfileMgr.MiscResProfile.GetResAmount(exdata.Cost[i].resId);
				if (amount < exdata.Cost[i].amount)
				{
					exchangable = false;
				}
				if (i == 0)
				{
					Item1 = UIDataUtils.GetRewardIcon(exdata.Cost[i]);
					Amount1 = $"{amount}/{exdata.Cost[i].amount}";
				}
				else if (i == 1)
				{
					Item2 = UIDataUtils.GetRewardIcon(exdata.Cost[i]);
					Amount2 = $"{amount}/{exdata.Cost[i].amount}";
				}
				else
				{
					Item3 = UIDataUtils.GetRewardIcon(exdata.Cost[i]);
					Amount3 = $"{amount}/{exdata.Cost[i].amount}";
				}
			}
			_exchangeItems = exdata.Cost;
			// State 1 is set only when the limit was not the cause, so state 2 keeps priority for
			// the tip in OnTapExchange. Example: Limit 3, 1 exchange, holding 5 of a needed 10
			// gives state 1.
			if (!exchangable && _state == 0)
			{
				_state = 1;
			}
			RewardIcon = UIDataUtils.GetRewardIcon(exdata.Reward);
			RewardAmount = $"x{exdata.Reward.amount}";
			ExchangeInfo = LanguageManager.GetValue("DailyExchangeAmount", exchangedTimes, exdata.Limit);
			Exchangable = exchangable;
			ProgressText = $"{exchangedTimes}/{exdata.Limit}";
			// The bar's x scale is the used fraction of the limit, so 1 of 3 exchanges gives about
			// 0.333.
			ProgressScale = new Vector3((float)exchangedTimes/exdata.Limit, 1 ,1);
		}

		private void OnTapExchange()
		{
			// Reads the bound flag written by SetData, so the decision reflects counts as of the
			// last SetData call.
			if (Exchangable)
			{
				// Requests num units of this offer by its index; analytics are logged only after
				// the request succeeds.
				void DoExchange(int num)
				{
					Client.BlockedRequest("ChristmasActLogic:Exchange", _cfgItem.Index, num).OnRequestSuccess(result =>
					{
						GA.GameAnalysis.GA_ChristmasAct_Exchange(_cfgItem);
					});
				}

				// A one-time offer, or one with several costs, is always exchanged singly. Only
				// single-cost offers with a limit above one get the quantity popup.
				if (_cfgItem.Limit == 1 || _cfgItem.Cost.Count > 1)
				{
					DoExchange(1);
				}
				else
				{
					var exchangedTimes = ProfileMgr.ChristmasActProfile.GetExchangeTimes(_cfgItem.Index);
					// The popup gets the reward, the first cost as unit price, and the remaining
					// uses (Limit 5 with 2 exchanges passes 3). On success it calls DoExchange
					// with the chosen count; on failure it shows the not-enough tip.
					PageMgr.ShowPopPage("PopPage_MultiExchangeWithoutOwnAmt", PageParam.Hash("reward", _cfgItem.Reward, "price", new ResCost(_cfgItem.Cost[0].resId, _cfgItem.Cost[0].amount), "limit", _cfgItem.Limit - exchangedTimes,
						"onSuccess", new Action<int>(DoExchange), "onFail", (Action) (() =>
							{
								TipsMgr.Inst.Create("NotEnoughItems");
							})));
				}
			}
			else
			{
				// Separates the two blocked cases recorded by SetData: state 2 means the limit is
				// used up, any other state means resources are short.
				if (_state == 2)
				{
					TipsMgr.Inst.Create("DailyMaxExchangeLimitTip");
				}
				else
				{
					TipsMgr.Inst.Create("NotEnoughItems");
				}
			}
		}
        
		private void OnTapReward()
		{
			ActivityManager.Inst.ShowOARewardBubble(_cfgItem.Reward, BubbleDirection.Right);
		}

		private void OnTapItem(params object[] args)
		{
			var index = (int) args[0];
			ActivityManager.Inst.ShowOARewardBubble(_exchangeItems[index], BubbleDirection.Right);
		}
	}
}
