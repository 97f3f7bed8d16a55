/*
 * Drives a main-page carousel of promotional tips. Refresh rebuilds DotList from activity configs
 * and player profiles, giving each dot a ScrollTipMode and a model that GetModel instantiates once
 * per mode under modelParent. Dot selections are handled in OnDotItemSelect, which swaps the
 * visible model and sets FoldIcon and MarkKey for the chosen mode. RefreshPerSec is the periodic
 * tick: it rotates dots, positions the widget, manages the new-season bubble and re-runs Refresh
 * when the current model asks. Tapping opens the current mode's page, and folding shrinks
 * DisplaySize and pauses rotation until the widget is expanded.
 */
using System.Collections.Generic;
using UGUIBinding;
using UIBinding;
using UIBinding.UGUIExtend;
using UIMark;
using UnityEngine;
using UnityEngine.EventSystems;
using Dravinix;
using VelviVo;
using CfgDataCollection = Dravinix.CfgDataCollection;

namespace VelviVo
{
    public class MainPage_ScrollTip: UGUIMonoContext
    {
        public RectTransform bubbleTrans;
        public RectTransform modelParent;
        /// <summary>
        /// RefreshPerSec uses this position when the caller passes maintaining as true. Otherwise
        /// it uses noMaintainPos, which Awake also sets as the starting DisplayPos.
        /// </summary>
        public Vector2 maintainPos = new Vector2(33, -4);
        public Vector2 noMaintainPos = new Vector2(33 , 92);

        /// <summary>
        /// Auto-rotation counter advanced by RefreshPerSec. A value of -1 makes the next tick
        /// switch at once. Otherwise the dot advances when switchSec + 1 reaches interval, e.g. at
        /// a value of 9 with interval 10.
        /// </summary>
        [HideInInspector]
        public int switchSec = -1;

        /// <summary>
        /// Index last chosen by auto-rotation or a swipe, or -1. OnDotItemSelect clears it when a
        /// selection lands on that index, and OnTapFold clears it as well.
        /// </summary>
        private int autoIndex = -1;
        //切换卡片滑动佛如参数
        public float swipeUIThreshold = 80;
        /// <summary>
        /// Refresh recomputes this on each call from TutorialUtils.NeedHideFunc(), so it is false
        /// whenever that reports the function should be hidden.
        /// </summary>
        public bool Active
        {
            get => _privateActiveProperty.GetValue();
            set => _privateActiveProperty.SetValue(value);
        }

        public bool Folded
        {
            get => _privateFoldedProperty.GetValue();
            // The setter updates DisplaySize before storing the flag. Folded gives 141x110, and
            // unfolded gives 378x183 during a special season and 424x183 otherwise, so each
            // expansion re-reads the season state.
            set
            {
                if (value)
                {
                    DisplaySize = FoldSize;
                }
                else
                {
                    DisplaySize = ProfileMgr.SeasonManualProfile.IsSpecialSeason() ? SquareUnfoldSize : UnfoldSize;
                }
                
                _privateFoldedProperty.SetValue(value);
            }
        }

        public Vector2 DisplaySize
        {
            get => _privateDisplaySizeProperty.GetValue();
            set => _privateDisplaySizeProperty.SetValue(value);
        }

        /// <summary>
        /// Awake sets this to noMaintainPos, and afterwards only RefreshPerSec changes it, choosing
        /// between the two inspector positions while the list is non-empty.
        /// </summary>
        public Vector2 DisplayPos
        {
            get => _privateDisplayPosProperty.GetValue();
            set => _privateDisplayPosProperty.SetValue(value);
        }

        /// <summary>
        /// OnDotItemSelect picks this icon name from the selected mode, and only SeasonManual can
        /// give the locked variant.
        /// </summary>
        public string FoldIcon
        {
            get => _privateFoldIconProperty.GetValue();
            set => _privateFoldIconProperty.SetValue(value);
        }
        
        /// <summary>
        /// OnDotItemSelect sets this: SeasonManual gets a fixed key and every other handled mode
        /// gets an empty string.
        /// </summary>
        public string MarkKey
        {
            get => _privateMarkKeyProperty.GetValue();
            set => _privateMarkKeyProperty.SetValue(value);
        }

        /// <summary>
        /// True when there is at most one dot or the widget is folded. It is recomputed at the
        /// start of each RefreshPerSec and is also set directly by OnTapFold.
        /// </summary>
        public bool HideDots
        {
            get => _privateHideDotsProperty.GetValue();
            set => _privateHideDotsProperty.SetValue(value);
        }

        /// <summary>
        /// Dots in display order as built by Refresh. Throughout this class the current dot is read
        /// through LastSelectedItem.
        /// </summary>
        public Collection<MainTipDotItem> DotList => _privateDotList;
        
        readonly BoolProperty _privateActiveProperty = new BoolProperty();
        readonly BoolProperty _privateFoldedProperty = new BoolProperty();
        readonly Vector2Property _privateDisplaySizeProperty = new Vector2Property();
        readonly Vector2Property _privateDisplayPosProperty = new Vector2Property();
        readonly Property<string> _privateFoldIconProperty = new Property<string>();
        readonly Property<string> _privateMarkKeyProperty = new Property<string>();
        readonly Property<bool> _privateHideDotsProperty = new Property<bool>();
        readonly Collection<MainTipDotItem> _privateDotList = new Collection<MainTipDotItem>();
        readonly Vector2 FoldSize = new Vector2(141, 110);
        readonly Vector2 UnfoldSize = new Vector2(424, 183);
        readonly Vector2 SquareUnfoldSize = new Vector2(378, 183);
        /// <summary>
        /// Holds one model per mode, created lazily by GetModel and kept for the life of this
        /// component, so repeated refreshes reuse the same instance.
        /// </summary>
        readonly Dictionary<ScrollTipMode, MainPage_ScrollTip_Model> _modelDic = new Dictionary<ScrollTipMode, MainPage_ScrollTip_Model>();

        /// <summary>
        /// OnDotItemSelect, Refresh and HideBubble each overwrite this, and each first tries the
        /// season covering the current server time.
        /// </summary>
        SeasonManualCfgSeason _season;
        /// <summary>
        /// Holds the dotMaxNum of the last Refresh that re-selected a dot; a change in that count
        /// forces a new selection.
        /// </summary>
        private int dotNum;
        /// <summary>
        /// Number of RefreshPerSec ticks per auto-advance, and also the modulus that keeps
        /// switchSec in range.
        /// </summary>
        private const int interval = 10;

        Vector2 swipeStartPosition;
        Vector2 swipeEndPosition;
        /// <summary>
        /// Set from OnSwipeBegin until the end of OnSwipeEnd. OnTapEnter ignores taps while it is
        /// set, so a drag does not also open a page.
        /// </summary>
        private bool isSwipe;

        /// <summary>
        /// Setting Folded to false runs the unfolded branch of its setter, so DisplaySize starts at
        /// one of the unfolded sizes.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Folded = false;
            DotList.OnItemSelect += OnDotItemSelect;
            DisplayPos = noMaintainPos;
        }

        /// <summary>
        /// Removes the handler added in Awake, so the collection keeps no reference to this
        /// destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            DotList.OnItemSelect -= OnDotItemSelect;
        }

        /// <summary>
        /// Handles a dot selection: it deselects the previous dot, hides that dot's model when it
        /// differs, shows the new model and sets FoldIcon and MarkKey for the mode. Selections are
        /// ignored while folded, which is why OnTapFold clicks the first dot before it folds.
        /// </summary>
        private void OnDotItemSelect(ItemContext item)
        {
            MainTipDotItem dotItem = item as MainTipDotItem;
            if (dotItem == null)
            {
                return;
            }

            if (Folded)
            {
                return;
            }

            // A positive counter goes back to 0, restarting the auto-advance countdown. A value of
            // -1 is left as is, so a pending immediate switch still happens.
            if (switchSec > 0)
            {
                switchSec = 0;
            }

            MainTipDotItem lastItem = DotList.LastSelectedItem as MainTipDotItem;
            if (lastItem != null)
            {
                lastItem.IsSelected = false;
            }

            // When both dots point at the same model instance it stays active; it is hidden only
            // when the new dot uses a different one.
            if (lastItem != null && lastItem.Model != dotItem.Model)
            {
                lastItem.Model.gameObject.SetActive(false);
            }
            
            dotItem.IsSelected = true;
            dotItem.Model.gameObject.SetActive(true);
            switch (dotItem.Mode)
            {
                case ScrollTipMode.SeasonManual:
                    // Looks up the season covering the current server time. When none does, the
                    // season id saved in the profile is used to fetch the season by id instead.
                    SeasonManualCfgData seasonManualCfgData = CfgDataCollection.GetSeasonManualCfgData();
                    double serverTimestamp = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
                    _season = seasonManualCfgData.GetSeasonAtGivenTime(serverTimestamp);
                    int seasonId = _season != null ? _season.id : ProfileMgr.SeasonManualProfile.GetSeasonId();
                    if (_season == null)
                    {
                        _season = seasonManualCfgData.GetSeasonById(seasonId);
                    }
                    // This is the only mode that shows a locked icon, chosen by whether the season
                    // manual function is unlocked.
                    if (!GameFuncMgr.IsSeasonManualUnlock())
                    {
                        FoldIcon = "FloatingWindow_Locked_02";
                    }
                    else
                    {
                        FoldIcon = "FloatingWindow_02";
                    }

                    
                    MarkKey = "148:0";
                    break;
                // Every mode from here on gets the same icon and an empty mark key, and a mode
                // with no case keeps the previous values.
                case ScrollTipMode.Sign:
                    FoldIcon = "FloatingWindow_02";
                    MarkKey = string.Empty;
                    break;
                case ScrollTipMode.Anniversary:
                    FoldIcon = "FloatingWindow_02";
                    MarkKey = string.Empty;
                    break;
                case ScrollTipMode.RankCompetition:
                    FoldIcon = "FloatingWindow_02";
                    MarkKey = string.Empty;
                    break;
                case ScrollTipMode.Newbie:
                    FoldIcon = "FloatingWindow_02";
                    MarkKey = string.Empty;
                    break;
                case ScrollTipMode.OptionalGift:
                    FoldIcon = "FloatingWindow_02";
                    MarkKey = string.Empty;
                    break;
                case ScrollTipMode.TriggerResearchGift:
                    FoldIcon = "FloatingWindow_02";
                    MarkKey = string.Empty;
                    break;
                case ScrollTipMode.FestivalPlane:
                    FoldIcon = "FloatingWindow_02";
                    MarkKey = string.Empty;
                    break;
                case ScrollTipMode.Challenge:
                    FoldIcon = "FloatingWindow_02";
                    MarkKey = string.Empty;
                    break;
                case ScrollTipMode.NewbieEquip:
                    FoldIcon = "FloatingWindow_02";
                    MarkKey = string.Empty;
                    break;
                case ScrollTipMode.Equip:
                    FoldIcon = "FloatingWindow_02";
                    MarkKey = string.Empty;
                    break;
                case ScrollTipMode.DravinixGameRecommend:
                    FoldIcon = "FloatingWindow_02";
                    MarkKey = string.Empty;
                    break;
                case ScrollTipMode.DravinixGameRecommendRTS:
                    FoldIcon = "FloatingWindow_02";
                    MarkKey = string.Empty;
                    break;
                case ScrollTipMode.NewPlaneLottery:
                    FoldIcon = "FloatingWindow_02";
                    MarkKey = string.Empty;
                    break;
                case ScrollTipMode.EggPlane:
                    FoldIcon = "FloatingWindow_02";
                    MarkKey = string.Empty;
                    break;
                case ScrollTipMode.ThemedEvent:
                    FoldIcon = "FloatingWindow_02";
                    MarkKey = string.Empty;
                    break;
                case ScrollTipMode.ChristmasAct:
                    FoldIcon = "FloatingWindow_02";
                    MarkKey = string.Empty;
                    break;
                case ScrollTipMode.SpringFestAct:
                    FoldIcon = "FloatingWindow_02";
                    MarkKey = string.Empty;
                    break;
            }
            // Runs after the switch, so the model refreshes with this dot's mode. Model must be
            // non-null at this point.
            dotItem.RefreshModel();

            // SelectedItem is cleared after handling, while the rest of this class reads the
            // current dot from LastSelectedItem.
            DotList.SelectedItem = null;

            // A selection that lands on the index chosen by auto-rotation or a swipe clears that
            // record.
            if (autoIndex == item.PositionIndex)
            {
                autoIndex = -1;
            }
        }

        /// <summary>
        /// Returns the cached model for a mode and loads its prefab on the first request. Unknown
        /// modes return null and are not cached, so every request for them returns null again.
        /// </summary>
        private MainPage_ScrollTip_Model GetModel(ScrollTipMode mode)
        {
            if (!_modelDic.ContainsKey(mode))
            {
                string path;
                switch (mode)
                {
                    case ScrollTipMode.SeasonManual:
                        path = "MainPage_ScrollTip_SM";
                        break;
                    case ScrollTipMode.Sign:
                        path = "MainPage_ScrollTip_Sign";
                        break;
                    case ScrollTipMode.Anniversary:
                        path = "MainPage_ScrollTip_AN";
                        break;
                    case ScrollTipMode.RankCompetition:
                        path = "MainPage_ScrollTip_RC";
                        break;
                    case ScrollTipMode.Newbie:
                        path = "MainPage_ScrollTip_NB";
                        break;
                    case ScrollTipMode.OptionalGift:
                        path = "MainPage_ScrollTip_OG";
                        break;
                    case ScrollTipMode.TriggerResearchGift:
                        path = "MainPage_ScrollTip_TRG";
                        break;
                    case ScrollTipMode.FestivalPlane:
                        path = "MainPage_ScrollTip_FP";
                        break;
                    case ScrollTipMode.Challenge:
                        path = "MainPage_ScrollTip_CL";
                        break;
                    case ScrollTipMode.NewbieEquip:
                        path = "MainPage_ScrollTip_NEP";
                        break;
                    case ScrollTipMode.Equip:
                        path = "MainPage_ScrollTip_EP";
                        break;
                    case ScrollTipMode.DravinixGameRecommend:
                        path = "MainPage_ScrollTip_VGR";
                        break;
                    case ScrollTipMode.DravinixGameRecommendRTS:
                        path = "MainPage_ScrollTip_VGRRTS";
                        break;
                    case ScrollTipMode.NewPlaneLottery:
                        path = "MainPage_ScrollTip_NPL";
                        break;
                    case ScrollTipMode.EggPlane:
                        path = "MainPage_ScrollTip_EGP";
                        break;
                    case ScrollTipMode.ThemedEvent:
                        path = "MainPage_ScrollTip_TE";
                        break;
                    case ScrollTipMode.ChristmasAct:
                        path = "MainPage_ScrollTip_CA";
                        break;
                    case ScrollTipMode.SpringFestAct:
                        path = "MainPage_ScrollTip_SA";
                        break;
                    default:
                        return null;
                }

                // The instance is parented under modelParent and starts inactive; OnDotItemSelect
                // activates it when its dot is selected.
                GameObject model = Object.Instantiate(Loader.UIPrefabLoader(path), modelParent);
                model.SetActive(false);
                _modelDic[mode] = model.GetComponent<MainPage_ScrollTip_Model>();
            }

            return _modelDic[mode];
        }

        /// <summary>
        /// Rebuilds the dot list in a fixed order, reusing existing items by position through
        /// UIBindingHelper.GetItem and trimming the rest afterwards. dotMaxNum counts every
        /// eligible counted entry, while dotHopeNum caps the gift entries at 5 dots. The themed,
        /// holiday and recommend entries are added without touching either count.
        /// </summary>
        public void Refresh()
        {
            Active = !TutorialUtils.NeedHideFunc();
            // targetIndex is the next slot to fill and, at the end, the number of dots kept.
            int targetIndex = 0;
            int dotHopeNum = 0;
            int dotMaxNum = 0;
            //赛季手册
            SeasonManualCfgData seasonManualCfgData = CfgDataCollection.GetSeasonManualCfgData();
            double serverTimestamp = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            _season = seasonManualCfgData.GetSeasonAtGivenTime(serverTimestamp);
            // The dot is shown when the function is unlocked and either a season is running at the
            // server time or the profile still has a reward.
            if (GameFuncMgr.IsSeasonManualUnlock() && (_season != null || ProfileMgr.SeasonManualProfile.HasAnyReward()))
            {
                dotHopeNum++;
                dotMaxNum++;
                var item = UIBindingHelper.GetItem<MainTipDotItem>(targetIndex++, DotList);
                item.Init(ScrollTipMode.SeasonManual);
                item.Model = GetModel(ScrollTipMode.SeasonManual);
            }
            //签到
            int totalDays = CfgDataCollection.GetRegisterRewardCfgData().RewardDays;
            // Shown while fewer days have been received than the configured total and the
            // registration reward has not expired.
            if (ProfileMgr.RegisterRewardProfile.ReceivedDay < totalDays && !ProfileMgr.RegisterRewardProfile.IsOutOfDate())
            {
                dotHopeNum++;
                dotMaxNum++;
                var item = UIBindingHelper.GetItem<MainTipDotItem>(targetIndex++, DotList);
                item.Init(ScrollTipMode.Sign);
                item.Model = GetModel(ScrollTipMode.Sign);
            }
            //周年手册
            if (CfgDataCollection.GetAnniversaryManualCfgData().IsOpen())
            {
                dotHopeNum++;
                dotMaxNum++;
                var item = UIBindingHelper.GetItem<MainTipDotItem>(targetIndex++, DotList);
                item.Init(ScrollTipMode.Anniversary);
                item.Model = GetModel(ScrollTipMode.Anniversary);
            }
            //排位赛
            var raceActivity = CfgDataCollection.GetRankCompetitionActCfgData().GetActiveActivity();
            if (raceActivity != null)
            {
                dotHopeNum++;
                dotMaxNum++;
                var item = UIBindingHelper.GetItem<MainTipDotItem>(targetIndex++, DotList);
                item.Init(ScrollTipMode.RankCompetition);
                item.Model = GetModel(ScrollTipMode.RankCompetition);
            }
            //新飞机抽奖池
            NewPlaneLotteryActConfig npLotteryConfig = CfgDataCollection.GetNewPlaneLotteryCfgData().GetActiveConfig();
            // This check uses the client's trusted time, whereas the season lookups use
            // ServerTimestamp.
            if (npLotteryConfig != null && npLotteryConfig.IsActive(MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime))
            {
                dotHopeNum++;
                dotMaxNum++;
                var item = UIBindingHelper.GetItem<MainTipDotItem>(targetIndex++, DotList);
                item.Init(ScrollTipMode.NewPlaneLottery);
                item.Model = GetModel(ScrollTipMode.NewPlaneLottery);
            }
            //蛋飞机
            EggPlaneConfig eggConfig = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            // The dot disappears once the player owns the active egg plane.
            if (eggConfig != null && !ProfileMgr.EggPlaneProfile.OwnEggPlane(eggConfig.EggPlaneCode))
            {
                dotHopeNum++;
                dotMaxNum++;
                var item = UIBindingHelper.GetItem<MainTipDotItem>(targetIndex++, DotList);
                item.Init(ScrollTipMode.EggPlane);
                item.Model = GetModel(ScrollTipMode.EggPlane);
            }
            //主题活动
            if (CfgDataCollection.GetThemedEventCfgData().GetActivePeriod() != null)
            {
                var item = UIBindingHelper.GetItem<MainTipDotItem>(targetIndex++, DotList);
                item.Init(ScrollTipMode.ThemedEvent);
                item.Model = GetModel(ScrollTipMode.ThemedEvent);
            }
            //圣诞节活动
            if (CfgDataCollection.GetChristmasActCfgData().GetActivePeriod() != null)
            {
                var item = UIBindingHelper.GetItem<MainTipDotItem>(targetIndex++, DotList);
                item.Init(ScrollTipMode.ChristmasAct);
                item.Model = GetModel(ScrollTipMode.ChristmasAct);
            }
            //新春活动
            if (CfgDataCollection.GetSpringFestActCfgData().GetActivePeriod() != null)
            {
                var item = UIBindingHelper.GetItem<MainTipDotItem>(targetIndex++, DotList);
                item.Init(ScrollTipMode.SpringFestAct);
                item.Model = GetModel(ScrollTipMode.SpringFestAct);
            }
            //四挑一礼包
            bool showNewbiePlaneGift = ProfileMgr.IAPRecordProfile.ShowNewbiePlaneScrollTip();
            // The gift is counted toward the cap of 5 here, before the gift dots are added, even
            // though its own dot is appended after the equip gifts. The challenge below is counted
            // the same way.
            dotHopeNum += showNewbiePlaneGift ? 1 : 0;
            //挑战赛
            bool showChallenge = CfgDataCollection.GetChampionsLeagueCfgData()
                                     .CheckCurCompetitionBattleLeftTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex,
                                         out ChampionsLeagueCompetitionType actiType, out int actiTime) > 0;
            dotHopeNum += showChallenge ? 1 : 0;
            //新人礼物
            if (ProfileMgr.IAPRecordProfile.GetNewPlayerGiftLeftTime() > 0 && Singleton<UserProfile>.Inst.Level >= 3
                                                                             && ProfileMgr.IAPRecordProfile.HasNewPlayerGiftCanBuy() 
                                                                             && !ProfileMgr.IAPRecordProfile.OncePurchasedNewPlayerBefore280)
            {
                // This block is reached only with remaining time, player level 3 or higher, a
                // buyable gift and no purchase flagged by OncePurchasedNewPlayerBefore280.
                dotHopeNum++;
                dotMaxNum++;
                var item = UIBindingHelper.GetItem<MainTipDotItem>(targetIndex++, DotList);
                item.Init(ScrollTipMode.Newbie);
                item.Model = GetModel(ScrollTipMode.Newbie);
            }
            
            //装备宝箱
            bool newbieShowEquipGift = ProfileMgr.IAPRecordProfile.GetEquipGiftLeftTime(true) > 0 && ProfileMgr.IAPRecordProfile.HasEquipGiftCanBuy(true);
            // Every eligible gift raises dotMaxNum even when the cap stops its dot from being
            // added. For example, with five counted entries already, an eligible newbie equip gift
            // makes dotMaxNum 6 while no NewbieEquip dot appears.
            dotMaxNum += newbieShowEquipGift ? 1 : 0;
            if (newbieShowEquipGift && dotHopeNum < 5)
            {
                dotHopeNum++;
                var item = UIBindingHelper.GetItem<MainTipDotItem>(targetIndex++, DotList);
                item.Init(ScrollTipMode.NewbieEquip);
                item.Model = GetModel(ScrollTipMode.NewbieEquip);
            }
            bool showEquipGift = ProfileMgr.IAPRecordProfile.GetEquipGiftLeftTime(false) > 0 && ProfileMgr.IAPRecordProfile.HasEquipGiftCanBuy(false);
            dotMaxNum += showEquipGift ? 1 : 0;
            if (showEquipGift && dotHopeNum < 5)
            {
                dotHopeNum++;
                var item = UIBindingHelper.GetItem<MainTipDotItem>(targetIndex++, DotList);
                item.Init(ScrollTipMode.Equip);
                item.Model = GetModel(ScrollTipMode.Equip);
            }
            
            // Not subject to the cap, because its slot was already reserved in dotHopeNum above.
            if (showNewbiePlaneGift)
            {
                dotMaxNum += 1;
                var item = UIBindingHelper.GetItem<MainTipDotItem>(targetIndex++, DotList);
                item.Init(ScrollTipMode.OptionalGift);
                item.Model = GetModel(ScrollTipMode.OptionalGift);
            }
            bool showTriggerResearchGift = ProfileMgr.IAPRecordProfile.GetActiveTriggerResearchGiftKey() != 0;
            dotMaxNum += showTriggerResearchGift ? 1 : 0;
            if (showTriggerResearchGift && dotHopeNum < 5)
            {
                dotHopeNum += 1;
                var item = UIBindingHelper.GetItem<MainTipDotItem>(targetIndex++, DotList);
                item.Init(ScrollTipMode.TriggerResearchGift);
                item.Model = GetModel(ScrollTipMode.TriggerResearchGift);
            }
            FestivalPlaneIapPackItem plane = CfgDataCollection.GetFestivalPlaneIapPackData().GetCurrentPushPack();
            //活动飞机礼包
            bool pushPlane = plane != null && !ProfileMgr.PlaneProfile.IsPlaneOwned(plane.plane);
            dotMaxNum += pushPlane ? 1 : 0;
            if (pushPlane && dotHopeNum < 5)
            {
                dotHopeNum += 1;
                // Keeping the last two digits of productId gives the offer id, e.g. 1203 gives 3.
                int offerId = plane.productId % 100;
                IAPProduct product = CfgDataCollection.GetIAPProductCfgData().GetIAPProduct(IAPType.FestivalPlane, offerId);
                // The slot has already counted toward the cap even when the pack was bought before
                // and no dot is added.
                if (ProfileMgr.IAPRecordProfile.GetBuyCount(product.PrimaryKey) <= 0)
                {
                    var item = UIBindingHelper.GetItem<MainTipDotItem>(targetIndex++, DotList);
                    item.Init(ScrollTipMode.FestivalPlane);
                    item.Model = GetModel(ScrollTipMode.FestivalPlane);
                }
                
            }
            //挑战赛
            if (showChallenge)
            {
                // Counted toward dotMaxNum here; it was already counted in dotHopeNum above.
                dotMaxNum += 1;
                var item = UIBindingHelper.GetItem<MainTipDotItem>(targetIndex++, DotList);
                item.Init(ScrollTipMode.Challenge);
                item.Model = GetModel(ScrollTipMode.Challenge);
            }
            
            // The recommend entries are added without raising either count, so their appearing or
            // disappearing alone does not force the re-selection below.
            if (ProfileMgr.GameFunctionProfile.VGRecommendTK2ChannelBeOpen() && !ProfileMgr.VGRecommendTK2Profile.HasReceiveFirstRwd())
            {
                var item = UIBindingHelper.GetItem<MainTipDotItem>(targetIndex++, DotList);
                item.Init(ScrollTipMode.DravinixGameRecommend);
                item.Model = GetModel(ScrollTipMode.DravinixGameRecommend);
            }
            
            if (ProfileMgr.GameFunctionProfile.VGRecommendRTSChannelBeOpen() && !ProfileMgr.VGRecommendRTSProfile.HasReceiveFirstRwd())
            {
                var item = UIBindingHelper.GetItem<MainTipDotItem>(targetIndex++, DotList);
                item.Init(ScrollTipMode.DravinixGameRecommendRTS);
                item.Model = GetModel(ScrollTipMode.DravinixGameRecommendRTS);
            }

            // Removes items from targetIndex onward, so dots left over from a longer previous list
            // do not remain.
            PageHepler.RemoveMoreoutItem(targetIndex, DotList);

            // Re-selection happens when nothing has been selected yet or the counted total has
            // changed. The previous position is kept if it is still inside the list; otherwise the
            // first dot is chosen. For example, a dot at position 3 in a list that shrank to 3
            // dots falls back to position 0.
            if (DotList.LastSelectedItem == null || dotMaxNum != dotNum)
            {
                dotNum = dotMaxNum;
                int selectIndex = 0;

                if (DotList.LastSelectedItem != null)
                {
                    if (DotList.LastSelectedItem.PositionIndex < DotList.Count)
                    {
                        selectIndex = DotList.LastSelectedItem.PositionIndex;
                    }
                }

                // The null-conditional covers an empty list, where no dot gets selected.
                DotList.GetItem(selectIndex)?.ClickItem();
            }
        }

        /// <summary>
        /// Periodic tick. While folded it only updates HideDots. Otherwise it advances the
        /// carousel, positions the widget, updates the season bubble and lets the current model ask
        /// for a full Refresh.
        /// </summary>
        public void RefreshPerSec(bool maintaining)
        {
            HideDots = DotList.Count <= 1 || Folded;
            if (Folded)
            {
                return;
            }

            if (DotList.Count > 1)
            {
                // Advancing wraps around: with 3 dots and the current one at position 2, position
                // (2 + 1) % 3 = 0 is clicked next.
                if (switchSec == -1 || switchSec + 1 >= interval)
                {
                    int index = DotList.LastSelectedItem?.PositionIndex ?? 0;
                    index = (index + 1) % DotList.Count;
                    DotList.GetItem(index).ClickItem();
                    autoIndex = index;
                }
                // Keeps switchSec within 0 to interval - 1.
                switchSec = (switchSec + 1) % interval;
            }
            else
            {
                // With one dot or none the counter stays at 0, so rotation resumes from a fresh
                // count once more dots appear.
                switchSec = 0;
            }

            if (DotList.Count > 0)
            {
                // The position only changes while there is at least one dot.
                DisplayPos = maintaining ? maintainPos : noMaintainPos;
            }
            

            MainTipDotItem curItem = DotList.LastSelectedItem as MainTipDotItem;
            //需不需要提示气泡
            if (curItem != null)
            {
                // The new-season bubble is checked only for an unlocked season manual. Other modes
                // remove it with HideBubble(false), which does not record the season as seen, and
                // a locked season manual leaves any bubble as is.
                if (curItem.Mode == ScrollTipMode.SeasonManual)
                {
                    if (GameFuncMgr.IsSeasonManualUnlock())
                    {
                        CheckBubble();
                    }
                }
                else
                {
                    HideBubble(false);
                }

                // The model decides when its content is stale. A true result rebuilds the whole
                // list, which may also re-select a dot.
                if (curItem.Model.RefreshPerSec())
                {
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Hides the bubble, recording the season as seen, then opens the destination of the
        /// current mode. The two recommend modes have no case, so tapping them only hides the
        /// bubble.
        /// </summary>
        void OnTapEnter()
        {
            if (isSwipe)
            {
                return;
            }
            HideBubble();

            MainTipDotItem curItem = DotList.LastSelectedItem as MainTipDotItem;
            if (curItem != null)
            {
                switch (curItem.Mode)
                {
                    case ScrollTipMode.SeasonManual:
                        if (!GameFuncMgr.IsSeasonManualUnlock())
                        {
                            MonoSingletonAC<TipsMgr>.Inst.Create("SeasonGuideUnlockTip");
                            break;
                        }
                        PageMgr.ShowBasePage("SeasonManualPage");
                        break;
                    case ScrollTipMode.Sign:
                        PageMgr.ShowPopPage("PopPage_NewerSign");
                        break;
                    case ScrollTipMode.Anniversary:
                        PageMgr.ShowBasePage("AnniversaryPage");
                        break;
                    case ScrollTipMode.RankCompetition:
                        // Falls back to category "C" when there is no active activity or config
                        // item.
                        RankCompetitionSubRankCfgItem activity = CfgDataCollection.GetRankCompetitionActCfgData().GetActiveActivity()?.GetActiveCfgItem();
                        string cat = "C";
                        if (activity != null)
                        {
                            cat = activity.Cat;
                        }
                        PageMgr.ShowPopPage("PopPage_RankCompetition", PageParam.Hash("cat", cat));
                        break;
                    case ScrollTipMode.Newbie:
                        PageHepler.ToStore(PageHepler.StoreType.V28NewbieGift);
                        break;
                    case ScrollTipMode.OptionalGift:
                        PageHepler.ToActivity(ActivityType.NewbiePlane);
                        break;
                    case ScrollTipMode.TriggerResearchGift:
                        PageHepler.ToStore(PageHepler.StoreType.TriggerReseachGift);
                        break;
                    case ScrollTipMode.FestivalPlane:
                        PageHepler.ToStore(PageHepler.StoreType.PushPlane);
                        break;
                    case ScrollTipMode.Challenge:
                        PageMgr.ShowBasePage("ChampionsLeaguePage");
                        break;
                    case ScrollTipMode.NewbieEquip:
                        PageHepler.ToStore(PageHepler.StoreType.NewbieEquipGift);
                        break;
                    case ScrollTipMode.Equip:
                        PageHepler.ToStore(PageHepler.StoreType.EquipGift);
                        break;
                    case ScrollTipMode.NewPlaneLottery:
                        PageHepler.ToActivity(ActivityType.NewPlaneLottery);
                        break;
                    case ScrollTipMode.EggPlane:
                        PageMgr.ShowBasePage("EggPlanePage",PageParam.Hash("index", 2));
                        break;
                    case ScrollTipMode.ThemedEvent:
                        PageMgr.ShowBasePage("ThemedEventPage");
                        break;
                    case ScrollTipMode.ChristmasAct:
                        PageMgr.ShowBasePage("ChristmasActPage");
                        break;
                    case ScrollTipMode.SpringFestAct:
                        PageMgr.ShowBasePage("SpringFestActPage");
                        break;
                }
            }
        }

        /// <summary>
        /// Unfolding re-runs the Folded setter, which recomputes DisplaySize from the current
        /// season state.
        /// </summary>
        void OnTapExpand()
        {
            Folded = false;
            HideBubble();
        }

        /// <summary>
        /// The first dot is clicked while the widget is still unfolded, because OnDotItemSelect
        /// ignores selections once Folded is true. HideDots is set at once instead of waiting for
        /// the next tick.
        /// </summary>
        void OnTapFold()
        {
            autoIndex = -1;
            DotList.GetItem(0).ClickItem();
            Folded = true;
            HideDots = true;
            HideBubble();
        }

        /// <summary>
        /// Shows the new-event bubble while the season id stored under the NewSeasonManual mark is
        /// lower than the active season id. For example, stored 4 and active 5 shows the bubble,
        /// and it stops once HideBubble stores a value of at least 5.
        /// </summary>
        void CheckBubble()
        {
            int markSeasonId = MonoSingletonAC<MarkStorage>.Inst.PeriodGet<int>(CusMarkId.NewSeasonManual);
            int seasonId = CfgDataCollection.GetSeasonManualCfgData().GetActiveSeasonId();
            if (markSeasonId < seasonId)
            {
                string msg = LanguageManager.GetValue("NewEvent");
                BubbleUnit.ShowBubble(bubbleTrans, PageParam.Hash("msg", msg, "bodySize", new Vector2(300, 100),
                    "anchorOffset"
                    , new Vector2(5, -10)));
            }
        }

        /// <summary>
        /// Acts only when a bubble is active under bubbleTrans. With isReasonably true it stores
        /// the current season id first, which stops CheckBubble from showing the bubble again for
        /// that season. With false it removes the bubble without recording anything.
        /// </summary>
        void HideBubble(bool isReasonably = true)
        {
            if (bubbleTrans)
            {
                var childTrans = bubbleTrans.GetComponentInChildren<BubbleUnit>();
                if (childTrans && childTrans.gameObject.activeInHierarchy)
                {
                    SeasonManualCfgData seasonManualCfgData = CfgDataCollection.GetSeasonManualCfgData();
                    double serverTimestamp = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
                    _season = seasonManualCfgData.GetSeasonAtGivenTime(serverTimestamp);
                    int seasonId = _season != null ? _season.id : ProfileMgr.SeasonManualProfile.GetSeasonId();
                    if (isReasonably)
                    {
                        MonoSingletonAC<MarkStorage>.Inst.PeriodSet(CusMarkId.NewSeasonManual, seasonId);
                    }

                    // DestroyImmediate removes the object at once rather than at the end of the
                    // frame, so a later GetComponentInChildren in the same frame does not find it.
                    DestroyImmediate(childTrans.gameObject);
                }
            }
        }

        /// <summary>
        /// Takes the start point from Input.mousePosition rather than from eventData, and blocks
        /// taps until the swipe ends.
        /// </summary>
        public void OnSwipeBegin(BaseEventData eventData)
        {
            isSwipe = true;
            swipeStartPosition = Input.mousePosition;
        }

        /// <summary>
        /// Only horizontal swipes past the threshold change the dot: left moves forward and right
        /// moves back, wrapping at both ends. For example, with 4 dots a right swipe at position 0
        /// gives target -1, which becomes -1 + 4 = 3.
        /// </summary>
        public void OnSwipeEnd(BaseEventData eventData)
        {
            swipeEndPosition = Input.mousePosition;
            Vector2 swipeDeltaUI = swipeEndPosition - swipeStartPosition;
            if (IsValideSwipe(swipeDeltaUI))
            {
                if (FingerGestures.GetSwipeDirection(swipeDeltaUI) == FingerGestures.SwipeDirection.Left ||
                    FingerGestures.GetSwipeDirection(swipeDeltaUI) == FingerGestures.SwipeDirection.Right)
                {
                    bool increase = FingerGestures.GetSwipeDirection(swipeDeltaUI) == FingerGestures.SwipeDirection.Left;
                    int index = DotList.LastSelectedItem?.PositionIndex ?? 0;
                    int targetIndex = index + (increase ? 1 : -1);
                    index = (targetIndex < 0 ? targetIndex + DotList.Count : targetIndex) % DotList.Count;
                    DotList.GetItem(index).ClickItem();
                    autoIndex = index;
                }
            }

            // Cleared whether or not the swipe was valid, so later taps work again.
            isSwipe = false;
        }

        /// <summary>
        /// Only the horizontal distance is checked, converted to UI units with ScreenToUIScale. For
        /// example, a 200-pixel drag at scale 0.5 gives 100, which exceeds the default threshold of
        /// 80.
        /// </summary>
        bool IsValideSwipe(Vector2 deltaPixel)
        {
            var ss = Dravinix.MonoSingleton<ScreenHelper>.Inst;
            return ss.ScreenToUIScale * Mathf.Abs(deltaPixel.x) > swipeUIThreshold;
        }
    }
}
