/*
 * Shows the four-layer tree reward page. OnCreate caches the activity config and copies the four
 * layer score thresholds. Refresh rebuilds each layer's reward cells, the reached flags and the
 * player's score from the profile. While the page is shown, profile updates trigger Refresh and a
 * once-per-second timer updates the countdown, hiding the page when the activity ends. OnDismiss
 * removes both.
 */
using Dravinix;
using Debug = UnityEngine.Debug;
using UnityEngine;
using UnityEngine.UI;
using UIBinding;
namespace VelviVo
{
	public class ChristmasAct_Tree : AbstractPage
	{
		public string IconTitle { get => _privateIconTitleProperty.GetValue (); set => _privateIconTitleProperty.SetValue (value); }
		private readonly UIBinding.Property<string> _privateIconTitleProperty = new UIBinding.Property<string>();
		    
		/// <summary>
		/// One bound collection per tree layer; Refresh fills LayerReward1 to 4 from TreeRewards
		/// keys 1 to 4.
		/// </summary>
		public UIBinding.Collection<ChristmasActTreeRewardItem> LayerReward1 { get; } = new UIBinding.Collection<ChristmasActTreeRewardItem>();
		public UIBinding.Collection<ChristmasActTreeRewardItem> LayerReward2 { get; } = new UIBinding.Collection<ChristmasActTreeRewardItem>();
		public UIBinding.Collection<ChristmasActTreeRewardItem> LayerReward3 { get; } = new UIBinding.Collection<ChristmasActTreeRewardItem>();
		public UIBinding.Collection<ChristmasActTreeRewardItem> LayerReward4 { get; } = new UIBinding.Collection<ChristmasActTreeRewardItem>();
		    
		public int LayerScore1 { get => _privateLayerScore1Property.GetValue (); set => _privateLayerScore1Property.SetValue (value); }
		private readonly UIBinding.Property<int> _privateLayerScore1Property = new UIBinding.Property<int>();
		    
		public int LayerScore2 { get => _privateLayerScore2Property.GetValue (); set => _privateLayerScore2Property.SetValue (value); }
		private readonly UIBinding.Property<int> _privateLayerScore2Property = new UIBinding.Property<int>();
		    
		public int LayerScore3 { get => _privateLayerScore3Property.GetValue (); set => _privateLayerScore3Property.SetValue (value); }
		private readonly UIBinding.Property<int> _privateLayerScore3Property = new UIBinding.Property<int>();
		    
		public int LayerScore4 { get => _privateLayerScore4Property.GetValue (); set => _privateLayerScore4Property.SetValue (value); }
		private readonly UIBinding.Property<int> _privateLayerScore4Property = new UIBinding.Property<int>();

		public bool ReachLayer1 { get => _privateReachLayer1Property.GetValue (); set => _privateReachLayer1Property.SetValue (value); }
		private readonly UIBinding.Property<bool> _privateReachLayer1Property = new UIBinding.Property<bool>();
		    
		public bool ReachLayer2 { get => _privateReachLayer2Property.GetValue (); set => _privateReachLayer2Property.SetValue (value); }
		private readonly UIBinding.Property<bool> _privateReachLayer2Property = new UIBinding.Property<bool>();
		    
		public bool ReachLayer3 { get => _privateReachLayer3Property.GetValue (); set => _privateReachLayer3Property.SetValue (value); }
		private readonly UIBinding.Property<bool> _privateReachLayer3Property = new UIBinding.Property<bool>();
		    
		public bool ReachLayer4 { get => _privateReachLayer4Property.GetValue (); set => _privateReachLayer4Property.SetValue (value); }
		private readonly UIBinding.Property<bool> _privateReachLayer4Property = new UIBinding.Property<bool>();

		public int MyScore { get => _privateMyScoreProperty.GetValue (); set => _privateMyScoreProperty.SetValue (value); }
		private readonly UIBinding.Property<int> _privateMyScoreProperty = new UIBinding.Property<int>();
		    
		public string Time { get => _privateTimeProperty.GetValue (); set => _privateTimeProperty.SetValue (value); }
		private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
		/// <summary>
		/// Set once in OnCreate and reused by Refresh and OnTapScore, so both rely on OnCreate
		/// having run.
		/// </summary>
		private ChristmasActCfgData _cfgData;

		public override void OnCreate()
		{
			_cfgData = CfgDataCollection.GetChristmasActCfgData();
			// TreeRewardScore is read at indexes 0 to 3, so the config needs at least four
			// thresholds.
			LayerScore1 = _cfgData.TreeRewardScore[0];
			LayerScore2 = _cfgData.TreeRewardScore[1];
			LayerScore3 = _cfgData.TreeRewardScore[2];
			LayerScore4 = _cfgData.TreeRewardScore[3];
		}

		public override void OnBringIn()
		{
			Messenger.AddListener("UserProfileUpdate", Refresh);
			// Calls RefreshPerSec at once and then every second, looked up by method name; nameof
			// keeps that string in step with the method.
			InvokeRepeating(nameof(RefreshPerSec), 0, 1);
			Refresh();
		}

		public override void OnDismiss(bool destroyed)
		{
			Messenger.RemoveListener("UserProfileUpdate", Refresh);
			// Cancels every pending Invoke on this component, which stops the countdown started in
			// OnBringIn.
			CancelInvoke();
		}

		private void OnTapTask()
		{
			PageMgr.ShowPopPage<PopPage_ChristmasActTreeTask>(null);
		}

		private void OnTapScore()
		{
			// Shows the reward of the first task in TreeTasks entry 1 as the score bubble.
			ActivityManager.Inst.ShowOARewardBubble(_cfgData.TreeTasks[1][0].Reward, BubbleDirection.Right);
		}

		private void Refresh()
		{
			// Checks the period on a fresh config lookup; with none, the cells and flags keep
			// their last values.
			if (CfgDataCollection.GetChristmasActCfgData().GetActivePeriod() == null)
			{
				return;
			}
			// TreeRewards is indexed by layer number 1 to 4, while ReachTreeLayer below takes 0 to
			// 3 for the same layers.
			var layer1rewards = _cfgData.TreeRewards[1];
			for (var i = 0; i < layer1rewards.Count; i++)
			{
				var data = layer1rewards[i];
				// GetItem returns the cell at index i in this layer's collection, and SetUp
				// rereads its claim state, so each refresh picks up newly claimable rewards.
				UIBindingHelper.GetItem<ChristmasActTreeRewardItem>(i, LayerReward1).SetUp(data);
			}
			var layer2rewards = _cfgData.TreeRewards[2];
			for (var i = 0; i < layer2rewards.Count; i++)
			{
				var data = layer2rewards[i];
				UIBindingHelper.GetItem<ChristmasActTreeRewardItem>(i, LayerReward2).SetUp(data);
			}
			var layer3rewards = _cfgData.TreeRewards[3];
			for (var i = 0; i < layer3rewards.Count; i++)
			{
				var data = layer3rewards[i];
				UIBindingHelper.GetItem<ChristmasActTreeRewardItem>(i, LayerReward3).SetUp(data);
			}
			var layer4rewards = _cfgData.TreeRewards[4];
			for (var i = 0; i < layer4rewards.Count; i++)
			{
				var data = layer4rewards[i];
				UIBindingHelper.GetItem<ChristmasActTreeRewardItem>(i, LayerReward4).SetUp(data);
			}
			// Each reached flag is computed from the same TreeWish score that MyScore displays.
			ReachLayer1 = _cfgData.ReachTreeLayer(0, ProfileMgr.ChristmasActProfile.TreeWish);
			ReachLayer2 = _cfgData.ReachTreeLayer(1, ProfileMgr.ChristmasActProfile.TreeWish);
			ReachLayer3 = _cfgData.ReachTreeLayer(2, ProfileMgr.ChristmasActProfile.TreeWish);
			ReachLayer4 = _cfgData.ReachTreeLayer(3, ProfileMgr.ChristmasActProfile.TreeWish);
			MyScore = ProfileMgr.ChristmasActProfile.TreeWish;
		}

		private void RefreshPerSec()
		{
			// Once the activity is no longer active, the page hides itself and shows the end tip
			// instead of updating the countdown.
			if (!CfgDataCollection.GetChristmasActCfgData().IsActive())
			{
				Hide();
				TipsMgr.Inst.Create("ActivityEnds");
				return;
			}
			var leftTime = CfgDataCollection.GetChristmasActCfgData().GetLeftTime();
			// Zero or negative time left shows the end text in place of a countdown.
			if (leftTime <= 0)
			{
				Time = LanguageManager.GetValue("ActivityEnds");
				return;
			}
			Time = LanguageManager.GetAddColonValue("EventEndsIn") +
			       TimeFormatter.FormatTime(leftTime);
		}
	}
}
