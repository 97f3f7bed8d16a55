/*
 * Lets the player turn a chosen resource into season lottery score. The selectable cost resources
 * come from config and are built once in OnCreate. Each OnBringIn resets the target to 1, selects
 * the first resource and refreshes the owned and needed amounts, then subscribes to selection,
 * profile and activity events. OnDismiss removes them all. Plus and minus change the target
 * amount, and exchange runs a purchase whose success callback sends the transform request and logs
 * analytics.
 */
using Cysharp.Threading.Tasks;
using GA;
using UGUIFrameWork;
using UGUIFrameWork.UIData;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.BaseUtility;

namespace VelviVo
{
	public class PopPage_SeasonLotteryScore : AbstractPage
	{
		#region UIBinding
		private readonly BoolProperty _privateSilenceProperty= new BoolProperty();
		public bool Silence { get => _privateSilenceProperty.GetValue(); set => _privateSilenceProperty.SetValue(value); }

		private readonly BoolProperty _privateCloseVisibleProperty= new BoolProperty();
		public bool CloseVisible { get => _privateCloseVisibleProperty.GetValue(); set => _privateCloseVisibleProperty.SetValue(value); }

		private readonly Property<string> _privateTitleProperty= new Property<string>();
		public string Title { get => _privateTitleProperty.GetValue(); set => _privateTitleProperty.SetValue(value); }

		private readonly Property<string> _privateOwnTxtProperty= new Property<string>();
		public string OwnTxt { get => _privateOwnTxtProperty.GetValue(); set => _privateOwnTxtProperty.SetValue(value); }

		private readonly IntProperty _privateTargetAmtProperty= new IntProperty();
		public int TargetAmt { get => _privateTargetAmtProperty.GetValue(); set => _privateTargetAmtProperty.SetValue(value); }

		public Collection<SeasonLotteryTransformItem> CostItems { get; } = new ();

		private readonly Property<string> _privateCostIconProperty= new Property<string>();
		public string CostIcon { get => _privateCostIconProperty.GetValue(); set => _privateCostIconProperty.SetValue(value); }

		private readonly IntProperty _privateOwnCostAmtProperty= new IntProperty();
		public int OwnCostAmt { get => _privateOwnCostAmtProperty.GetValue(); set => _privateOwnCostAmtProperty.SetValue(value); }

		private readonly IntProperty _privateCostAmtProperty= new IntProperty();
		public int CostAmt { get => _privateCostAmtProperty.GetValue(); set => _privateCostAmtProperty.SetValue(value); }

		private readonly BoolProperty _privateCostEnoughProperty= new BoolProperty();
		public bool CostEnough { get => _privateCostEnoughProperty.GetValue(); set => _privateCostEnoughProperty.SetValue(value); }

        #endregion

        /// <summary>
        /// Position of the chosen cost resource in CostItems; every amount update reads the item at
        /// this index.
        /// </summary>
        private int _selectCostItemIndex;

        public void OnTapPlus()
        {
            // Stops at int.MaxValue so the increment cannot wrap to a negative target.
            if(TargetAmt == int.MaxValue) return;
            TargetAmt++;
            UpdateCostAmt();
        }

        public void OnTapReduce()
        {
            // The target never drops below 1.
            if(TargetAmt == 1) return;
            TargetAmt--;
            UpdateCostAmt();
        }

        public void OnTapExchange()
        {
            // The purchase asks for the already-computed CostAmt of the selected resource, so
            // UpdateCostAmt must have run since the last change of target or selection.
            var cost = new ResCost(CostItems.GetItem(_selectCostItemIndex).ResId, CostAmt);
            // DoTransform runs only as the purchase workflow's callback.
            Singleton<PurchaseWorkflow>.Inst.StartPurchase(cost, DoTransform);
        }

        public override void OnCreate()
        {
            CloseVisible = true;
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("ExchangeTreasurePoints"));
            InitTransformResItems();
        }

        public override void OnBringIn()
		{
            // Selecting item 0 first sets the index that OnUserProfileUpdate reads; the config
            // list must therefore hold at least one item.
            TargetAmt = 1;
            OnCostItemSelect(CostItems.GetItem(0));
            OnUserProfileUpdate();
            // Subscriptions come after the initial refresh, so that refresh triggers no handler.
            CostItems.OnItemSelect += OnCostItemSelect;
			Messenger.AddListener("UserProfileUpdate", OnUserProfileUpdate);
            Messenger<ActivityType,int,int>.AddListener("MSG_ActivityIdChanged", OnActivityIdChanged);
		}

		public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            CostItems.OnItemSelect -= OnCostItemSelect;
			Messenger.RemoveListener("UserProfileUpdate", OnUserProfileUpdate);
            Messenger<ActivityType,int,int>.RemoveListener("MSG_ActivityIdChanged", OnActivityIdChanged);
		}
        
        private void OnActivityIdChanged(ActivityType type, int preId,int curId)
        {
            if(type != ActivityType.SeasonLottery) return;

            if(curId == 0)
            {
                Hide(true);
            }
        }
        /// <summary>
        /// Owned amount is refreshed before the needed amount, because CostEnough compares against
        /// OwnCostAmt.
        /// </summary>
        private void OnUserProfileUpdate()
        {
            OwnTxt = LanguageManager.GetAddColonValue("YouHave") + ProfileMgr.SeasonLotteryProfile.Score;
            UpdateOwnCostAmt();
            UpdateCostAmt();
        }

        private void InitTransformResItems()
        {
            // Each config entry maps to one SeasonLotteryTransformItem at the same position, in
            // the dictionary's enumeration order.
            var dict = CfgDataCollection.GetSeasonLotteryCfgData().TransformDict;
            var index = 0;
            foreach (var pair in dict)
            {
                var item = UIBindingHelper.GetItem<SeasonLotteryTransformItem>(index++, CostItems);
                item.SetUp(pair.Key, pair.Value);
            }
        }
        
        private void OnCostItemSelect(ItemContext item)
        {
            // Selection is tracked by each item's Selected flag rather than by the collection's
            // SelectedItem, which is cleared here.
            CostItems.SelectedItem = null;
            _selectCostItemIndex = item.PositionIndex;
            for (var i = 0; i < CostItems.Count; i++)
            {
                var context = CostItems.GetItem(i);
                context.Selected = i == _selectCostItemIndex;
            }
            UpdateOwnCostAmt();
            UpdateCostAmt();
        }

        private void UpdateOwnCostAmt()
        {
            var item = CostItems.GetItem(_selectCostItemIndex);
            CostIcon = item.ResIcon;
            OwnCostAmt = ProfileMgr.GetResAmount(item.ResId);
        }

        /// <summary>
        /// Only the needed amount depends on TargetAmt, so the plus and minus taps refresh just
        /// this; for example, target 3 asks the item for the amount it needs for 3 points.
        /// </summary>
        private void UpdateCostAmt()
        {
            var item = CostItems.GetItem(_selectCostItemIndex);
            CostIcon = item.ResIcon;
            CostAmt = item.CalcNeedAmt(TargetAmt);
            CostEnough = CostAmt <= OwnCostAmt;
        }

        private void DoTransform()
        {
            var resId = CostItems.GetItem(_selectCostItemIndex).ResId;
            var resAmt = CostItems.GetItem(_selectCostItemIndex).ResAmt;
            // The request is started without awaiting it; the analytics event is sent straight
            // after, whatever the request's result.
            ProfileMgr.SeasonLotteryProfile.TransformScore(resId, TargetAmt).Forget();
            GameAnalysis.GA_GoldCoreTreasureActivity_PointsExchange(TargetAmt, resId, resAmt);
        }
	}
}
