/*
 * Shows one reward on a tree layer. SetUp fills the icon, amount and claim state from config and
 * profile; tapping then either claims the reward or shows its reward bubble.
 */
using Dravinix;
using Debug = UnityEngine.Debug;
using UnityEngine;
using UnityEngine.UI;
using System;
using UIBinding;
namespace VelviVo
{
	public class ChristmasActTreeRewardItem : UIBinding.ItemContext
	{
		public string ResIcon { get => _privateResIconProperty.GetValue (); set => _privateResIconProperty.SetValue (value); }
		private readonly UIBinding.Property<string> _privateResIconProperty = new UIBinding.Property<string>();
		    
		public string Amount { get => _privateAmountProperty.GetValue (); set => _privateAmountProperty.SetValue (value); }
		private readonly UIBinding.Property<string> _privateAmountProperty = new UIBinding.Property<string>();
		    
		public int State { get => _privateStateProperty.GetValue (); set => _privateStateProperty.SetValue (value); }
		private readonly UIBinding.Property<int> _privateStateProperty = new UIBinding.Property<int>();

		private ChristmasActTreeRewardItemData _cfgItem;
		
        public void SetUp(ChristmasActTreeRewardItemData cfgItem)
		{
			_cfgItem = cfgItem;
			ResIcon = UIDataUtils.GetRewardIcon(cfgItem.Reward.resId);
			Amount = $"x{cfgItem.Reward.amount}";
			// Stored as the int value of the profile's reward state, so OnTapBtn can compare it
			// with ActivityRewardState.
			State = (int)ProfileMgr.ChristmasActProfile.GetTreeRewardState(cfgItem);
		}

		private void OnTapBtn()
		{
			if (State == (int) ActivityRewardState.CanReceive)
			{
				// Layer 4 rewards are claimed at once. Rewards on other layers first go through a
				// confirm dialog whose text names the layer and the reward, and DoReceive runs
				// only on Confirm.
				if (_cfgItem.Layer == 4)
				{
					DoReceive();
				}
				else
				{
					var tip = LanguageManager.GetValue("RewardSelectTip",
						CfgDataCollection.GetChristmasActCfgData().GetTreeRewardString(_cfgItem.Layer),
						LocalizeUtils.GetRewardResName(_cfgItem.Reward.resId));
					DialogPage.Show("Tip", tip, string.Empty, "Cancel", null,
						"Confirm", DoReceive, true, true, null, "H_BTN_Red_S");
				}
			}
			else
			{
				ActivityManager.Inst.ShowOARewardBubble(_cfgItem.Reward, BubbleDirection.Right);
			}
		}

		private void DoReceive()
		{
			// Claims by the config index; analytics are logged only after success.
			Client.BlockedRequest("ChristmasActLogic:ReceiveTreeReward", _cfgItem.Index)
				.OnRequestSuccess(result =>
				{
					GA.GameAnalysis.GA_ChristmasAct_ReceiveTreeReward(_cfgItem);
				});
		}
	}
}
