using System;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class LeastItem : UIBinding.ItemContext
    {
	    /// <p> VU (cacheable) </p>
	    public string Icon
	    {
		    get => _privateIconProperty.GetValue();
		    set => _privateIconProperty.SetValue(value);
	    }

	    private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();

	    /// <p> VU (cacheable) </p>
	    public string Num
	    {
		    get => _privateNumProperty.GetValue();
		    set => _privateNumProperty.SetValue(value);
	    }

	    private readonly UIBinding.Property<string> _privateNumProperty = new UIBinding.Property<string>();

	    /// <p> VU (cacheable) </p>
	    public string Name
	    {
		    get => _privateNameProperty.GetValue();
		    set => _privateNameProperty.SetValue(value);
	    }

	    private readonly UIBinding.Property<string> _privateNameProperty = new UIBinding.Property<string>();
    }
    /// <summary>
    /// <p> @Fields code description</p>
    /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_ChallengeMissionChest</p>
    /// <p> @See <see cref="AbstractPage"/></p>
    /// </summary>
    [AutoAssign]
    public class PopPage_ChallengeMissionChest : AbstractPage
    {
	    /// <p> VU (cacheable) </p>
	    public string ChestName
	    {
		    get => _privateChestNameProperty.GetValue();
		    set => _privateChestNameProperty.SetValue(value);
	    }
	    
	    private readonly UIBinding.Property<string> _privateChestNameProperty = new UIBinding.Property<string>();

	    /// <p> VU (cacheable) </p>
	    public string ChestIcon
	    {
		    get => _privateChestIconProperty.GetValue();
		    set => _privateChestIconProperty.SetValue(value);
	    }
	    
	    private readonly UIBinding.Property<string> _privateChestIconProperty = new UIBinding.Property<string>();
	    /// <p> VU (cacheable) </p>
	    public string OpenCountStr
	    {
		    get => _privateOpenCountStrProperty.GetValue();
		    set => _privateOpenCountStrProperty.SetValue(value);
	    }
	    
	    private readonly UIBinding.Property<string> _privateOpenCountStrProperty = new UIBinding.Property<string>();

	    /// <p> VU (cacheable) </p>
	    public string ScoreCount
	    {
		    get => _privateScoreCountProperty.GetValue();
		    set => _privateScoreCountProperty.SetValue(value);
	    }
	    
	    private readonly UIBinding.Property<string> _privateScoreCountProperty = new UIBinding.Property<string>();

	    public UIBinding.Collection<LeastItem> LeastList { get; } = new UIBinding.Collection<LeastItem>();

	    /// <p> VU (cacheable) </p>
	    public bool IsSellOut
	    {
		    get => _privateIsSellOutProperty.GetValue();
		    set => _privateIsSellOutProperty.SetValue(value);
	    }
	    
	    private readonly UIBinding.Property<bool> _privateIsSellOutProperty = new UIBinding.Property<bool>();
	    
	    /// <p> VU (cacheable) </p>
	    public string CostIcon
	    {
		    get => _privateCostIconProperty.GetValue();
		    set => _privateCostIconProperty.SetValue(value);
	    }
	    public readonly UIBinding.Property<string> _privateCostIconProperty = new UIBinding.Property<string>();
	    /// <p> VU (cacheable) </p>
	    public int CostValue
	    {
		    get => _privateCostValueProperty.GetValue();
		    set => _privateCostValueProperty.SetValue(value);
	    }
	    public readonly UIBinding.Property<int> _privateCostValueProperty = new UIBinding.Property<int>();

	    /// <p> VU (cacheable) </p>
	    public Color CostColor
	    {
		    get => _privateCostColorProperty.GetValue();
		    set => _privateCostColorProperty.SetValue(value);
	    }
	    public readonly UIBinding.ColorProperty _privateCostColorProperty = new UIBinding.ColorProperty();

		private ChallengeMissionCfgItem ChallengeMissionCfgItem;
		/// <p> @method code description</p>
        /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_ChallengeMissionChest </p>
        /// <p> @Timing Called after install to Scene -> Awake |-> stay active </p>
        /// <p> @See <see cref="PageMgr"/></p>
        public override void OnCreate()
        {
	        ChestName = LanguageManager.GetValue("PurchaseScoreChest").ToTitleUpper();
        }
        
        /// <p> @method code description</p>
        /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_ChallengeMissionChest </p>
        /// <p> @Timing Called by PageMgr.ShowBasePage -> : active |-> FadeIn -> OnFinishBringIn </p>
        /// <p> @See <see cref="PageMgr"/></p>
        public override void OnBringIn()
        {
	        // A missing config item hides the page at once and returns before the listener is
	        // added. RefreshInfo reads this item, so it must not be subscribed without one.
	        ChallengeMissionCfgItem = Param.Get<ChallengeMissionCfgItem>("cfgItem");
	        if (ChallengeMissionCfgItem == null)
	        {
		        Hide(true);
		        return;
	        }
	        RefreshChallengChest();
			Messenger.AddListener("UserProfileUpdate", RefreshInfo);
        }

		/// <p> @method code description</p>
        /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_ChallengeMissionChest </p>
        /// <p> @Timing Called by PageMgr.HidePage -> : active -> (overrided AbstractPage.OnTapClose -> disable) |-> FadeOut -> inactive</p>
        /// <p> @See <see cref="PageMgr"/></p>
        public override void OnDismiss(bool destroyed)
        {
			base.OnDismiss(destroyed);
            Messenger.RemoveListener("UserProfileUpdate", RefreshInfo);
        }

        private void RefreshInfo()
        {
	        // This repeats the sell-out part of RefreshChallengChest so a profile update refreshes
	        // the purchase limit only.
	        var openCount = ProfileMgr.ChallengeMissionProfile.GetBuyBoxCount();
	        OpenCountStr = $"{openCount}/{ChallengeMissionCfgItem._buyBoxLimit}";
	        IsSellOut = openCount >= ChallengeMissionCfgItem._buyBoxLimit;
        }

		private void RefreshChallengChest()
		{
			
			var cost = ChallengeMissionCfgItem._boxPrice;
			ChestIcon = "BorntoFly_Chest_6";
			CostIcon = UIDataUtils.GetCostSprite("diamond", false);
			CostValue = cost;
			CostColor = ResHelper.IsResEnough("diamond", cost, false) ? UIDataUtils.WHITE_TXT_COLOR : UIDataUtils.RED_TXT_COLOR;
			// _chestStr is a comma-separated list of reward entries, and each entry fills one row
			// in the list, in order.
			var chunks = ChallengeMissionCfgItem._chestStr.Split(",");
			var index = 0;
			LeastList.Clear();
			foreach(var chunk in chunks)
			{
				var rewardInfo = new RewardContentItem(chunk);
				
				// Rows are fetched by index. Rows from an earlier chest are cleared before the loop.
				var leastItem = UIBindingHelper.GetItem<LeastItem>(index++, LeastList);
				leastItem.Icon = UIDataUtils.GetRewardIcon(rewardInfo, false);
                leastItem.Name = LocalizeUtils.GetRewardResName(rewardInfo);
				leastItem.Num = rewardInfo.amount.ToString();
			}
			
			var openCount = ProfileMgr.ChallengeMissionProfile.GetBuyBoxCount();
			OpenCountStr = $"{openCount}/{ChallengeMissionCfgItem._buyBoxLimit}";
			IsSellOut = openCount >= ChallengeMissionCfgItem._buyBoxLimit;
			ScoreCount = ChallengeMissionCfgItem._boxScore.ToString();
		}

		public void OnTapBuy()
		{
			if(IsSellOut)
			{
				MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("SoldOut"));
				return;
			}

			// The cost is the diamond price bound to CostValue, so it must already be set by
			// RefreshChallengChest.
			Singleton<PurchaseWorkflow>.Inst.StartPurchase(new ResCost("diamond", CostValue), (() =>
			{
				PageHepler.Workflow_OpenChestReward(0,() =>
				{
					// The box purchase is recorded only from the chest-reward workflow callback,
					// after payment succeeds.
					ProfileMgr.ChallengeMissionProfile.BuyScoreBox();
				});
			}));
            
			// The page closes right after starting the purchase, not when it completes.
			OnTapClose();
		}
    }
}
