/*
 * Lists airbase facilities that can be built, in two tabs: basic (BtnIndex 0) and defense
 * (BtnIndex 1). For each tab it merges the facilities the profile owns with placeholder entries
 * for config ids still below their build limit, sorts them by build state and fills ItemList with
 * the result. OnBringIn reads the tab and an optional focus id from Param and subscribes to taps,
 * item selection and profile updates; OnDismiss removes these again and records any pending
 * new-unlock marks. Selecting an item leads by build state to a lock tip, a rebuild or a build,
 * and each checks power and defense slot capacity before calling MnpltHelper and hiding the page.
 * Switching tabs stores the scroll position of the tab being left and, after a 0.1 s Invoke,
 * tweens back to the stored position of the tab being shown.
 */
using System.Collections.Generic;
using DG.Tweening;
using Dravinix;
using Dravinix.Aot;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using System;
using GA;
using Dravinix.LanviRo;
using System.IO;
using UObject = UnityEngine.Object;
using Dravinix.Logic;
using Dravinix.Singleton;
using ToolGood.Words;

namespace Dravinix
{
    public class PopPage_AirbaseBuild : VelviVo.AbstractPage
    {
        /// <summary>
        /// Only the value 1 selects the defense tab; every other value shows basic, and the tab
        /// methods themselves write 0 or 1.
        /// </summary>
        public int BtnIndex
        {
            get { return _privateBtnIndexProperty.GetValue(); }
            set { _privateBtnIndexProperty.SetValue(value); }
        }

        /// <summary>
        /// Left power divided by total power, written by RefreshPower.
        /// </summary>
        public float PowerProgress
        {
            get { return _privatePowerProgressProperty.GetValue(); }
            set { _privatePowerProgressProperty.SetValue(value); }
        }

        public string PowerStr
        {
            get { return _privatePowerStrProperty.GetValue(); }
            set { _privatePowerStrProperty.SetValue(value); }
        }

        /// <summary>
        /// Blinked between 1 and 0.5 by TweenPower, and set back to 1 on bring-in and when the
        /// blink ends.
        /// </summary>
        public float PowerAlpha
        {
            get { return _privatePowerAlphaProperty.GetValue(); }
            set { _privatePowerAlphaProperty.SetValue(value); }
        }

        /// <summary>
        /// RefreshMark only sets this when the tab has no buildable count to show.
        /// </summary>
        public bool BasicUnlockNewly
        {
            get { return _privateBasicUnlockNewlyProperty.GetValue(); }
            set { _privateBasicUnlockNewlyProperty.SetValue(value); }
        }

        public bool DefenseUnlockNewly
        {
            get { return _privateDefenseUnlockNewlyProperty.GetValue(); }
            set { _privateDefenseUnlockNewlyProperty.SetValue(value); }
        }

        /// <summary>
        /// Badge text: empty, a number from 1 to 9, or "9+".
        /// </summary>
        public string BasicCanBuildCnt
        {
            get { return _privateBasicCanBuildCntProperty.GetValue(); }
            set { _privateBasicCanBuildCntProperty.SetValue(value); }
        }

        public string DefenseCanBuildCnt
        {
            get { return _privateDefenseCanBuildCntProperty.GetValue(); }
            set { _privateDefenseCanBuildCntProperty.SetValue(value); }
        }

        /// <summary>
        /// Every public property above reads and writes one of these binding objects rather than a
        /// plain field.
        /// </summary>
        private readonly UIBinding.Property<int> _privateBtnIndexProperty = new UIBinding.Property<int>();
        private readonly UIBinding.FloatProperty _privatePowerProgressProperty = new UIBinding.FloatProperty();
        private readonly UIBinding.Property<string> _privatePowerStrProperty = new UIBinding.Property<string>();
        private readonly UIBinding.FloatProperty _privatePowerAlphaProperty = new UIBinding.FloatProperty();
        private readonly UIBinding.BoolProperty _privateBasicUnlockNewlyProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateDefenseUnlockNewlyProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privateBasicCanBuildCntProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateDefenseCanBuildCntProperty = new UIBinding.Property<string>();

        /// <summary>
        /// Can be unassigned; every use first tests it with Unity's object truth check.
        /// </summary>
        public UnityEngine.UI.ScrollRect scroll;

        /// <summary>
        /// Shared by both tabs: each tab fill writes items by index and then passes the count it
        /// filled to RemoveMoreoutItem.
        /// </summary>
        public UIBinding.Collection<AirbaseBuildItem> ItemList { get; } = new UIBinding.Collection<AirbaseBuildItem>();

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            PowerAlpha = 1;

            // When returning to this page, the tab and list are left as they were, and only a
            // fresh open reads params.
            if (!IsReturning)
            {
                // The current BtnIndex is the default, so the tab stays the same when no "index"
                // was passed.
                BtnIndex = Param.TryPopGet("index", BtnIndex);
                // true makes the list rebuild even during a tutorial.
                RefreshPage(true);

                // 0 means no focus; the id is matched against the list of whichever tab was just
                // shown.
                var focusFacilityId = Param.TryPopGet("focusFacilityId", 0);
                if (focusFacilityId > 0)
                {
                    FocusDefenseFacility(focusFacilityId);
                }
            }

            // These three subscriptions are added on every bring-in and must stay paired with the
            // removals in OnDismiss.
            AirbaseInput.onTapGesture += OnTap;
            ItemList.OnItemSelect += OnItemSelect;
            Messenger.AddListener("AirbaseProfileUpdate", RefreshPage);

            // The airbase page's buttons stay hidden while this page is open, and OnDismiss shows
            // them again.
            var page = VelviVo.PageMgr.GetExistedPage("AirbasePage") as VelviVo.AirbasePage;
            if (page != null)
            {
                page.SetBtnsVisible(false);
            }

            RefreshMark();

        }

        public override void OnDismiss(bool destroyed)
        {
            // Resetting both positions makes the next open start each tab at 0, and preBtnIndex -1
            // means the first tab shown does not record marks.
            lastDefenseScrollPosition = 0;
            lastBasicScrollPosition = 0f;
            preBtnIndex = -1;
            // Records the new-unlock marks of the items shown at the moment before the page goes
            // away.
            ProcessAllUnlockMark();

            var page = VelviVo.PageMgr.GetExistedPage("AirbasePage") as VelviVo.AirbasePage;
            if (page != null)
            {
                page.SetBtnsVisible(true);
            }

            // The tween was made with SetAutoKill(false); dropping the reference means the next
            // TweenPower builds a new one.
            _powerAlphaTween = null;
            AirbaseInput.onTapGesture -= OnTap;
            ItemList.OnItemSelect -= OnItemSelect;
            Messenger.RemoveListener("AirbaseProfileUpdate", RefreshPage);

            // Removes the scene flag that RequireBuild puts when there is no power station.
            SGData.Pop("AirbasePowerStation", SGData.DataScope.Scene);

            base.OnDismiss(destroyed);
        }

        /// <summary>
        /// Takes the first item whose instance Id or CfgId equals focusId, scrolls to it over 0.5
        /// s, then blinks its alpha from 1 to 0.5 in four 0.2 s yoyo loops (0.8 s) and finishes at
        /// 1.
        /// </summary>
        private void FocusDefenseFacility(int focusId)
        {
            if (!scroll) return;

            AirbaseBuildItem targetItem = null;
            for (int i = 0; i < ItemList.Count; i++)
            {
                var item = ItemList.GetItem(i);
                if (item.FacilityData.Id == focusId
                    || item.FacilityData.CfgId == focusId)
                {
                    targetItem = item;
                    break;
                }
            }

            if (targetItem != null)
            {
                scroll.Move2TargetPosition(targetItem.PositionIndex, 0.5f, default, Ease.Linear, () =>
                {

                    DOTween.To(() => 1.0f, (alpha) =>
                    {
                        targetItem.Alpha = alpha;
                    }, 0.5f, 0.2f).SetLoops(4, LoopType.Yoyo).OnComplete(() =>
                    {
                        targetItem.Alpha = 1;
                    }).SetAutoKill();
                });
            }
        }

        /// <summary>
        /// Overload with no parameters, used as the "AirbaseProfileUpdate" listener; it also hides
        /// the current bubble.
        /// </summary>
        void RefreshPage()
        {
            Singleton.Mono.MonoSingletonAC<VelviVo.BubbleManager>.Inst.HideCurrentBubble();
            RefreshPage(false);
        }

        void RefreshPage(bool isBringIn)
        {
            // During a tutorial, only bring-in rebuilds the list. Later profile updates refresh
            // just the power display, so item positions stay fixed, and GetTutorialItemPath builds
            // its paths from those positions.
            if (isBringIn || !Singleton.Mono.MonoSingletonAC<TutorialMgr>.Inst.IsInTutorial)
            {
                if (BtnIndex == 1)
                {
                    ShowDefence();
                }
                else
                {
                    ShowBasic();
                }
            }

            RefreshPower();
        }

        void RefreshPower()
        {
            int totalPower = ProfileMgr.AirbaseProfile.TotalPower;
            int leftPower = ProfileMgr.AirbaseProfile.LeftPower;

            // Example: left 30 and total 120 give 0.25 and "30/120".
            PowerProgress = (float)leftPower / totalPower;
            PowerStr = string.Format("{0}/{1}", leftPower, totalPower);
        }

        private void OnTap(TapGesture gesture)
        {
            // A tap on the airbase closes this page except during a tutorial.
            if (!Singleton.Mono.MonoSingletonAC<TutorialMgr>.Inst.IsInTutorial)
            {
                Hide(true);
            }
        }

        void OnItemSelect(UIBinding.ItemContext itemcontext)
        {
            // The selection is cleared at once, so the list works as taps and no item stays
            // selected.
            ItemList.SelectedItem = null;

            var item = itemcontext as AirbaseBuildItem;
            if (item != null)
            {
                // The first tap on a newly unlocked item records it and refreshes the tab badges.
                if (item.UnlockNewly)
                {
                    ProfileMgr.LocalUserProfile.RecordAirbaseUnlocked(item.CfgId);
                    item.UnlockNewly = false;

                    RefreshMark();
                }

                // The Building, Rebuilding and AlreadyBuild states fall through and do nothing.
                var state = item.FacilityData.GetBuildState(out _, out _);
                if (state == AirbaseFacilityBuildState.Lock)
                {
                    Singleton.Mono.MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create(item.LockTip);
                }
                else if (state == AirbaseFacilityBuildState.NeedRebuild)
                {
                    ReBuild(item);
                }
                else if (state == AirbaseFacilityBuildState.CanBuild)
                {
                    RequireBuild(item);
                }
            }
        }

        Tweener _powerAlphaTween;
        /// <summary>
        /// The tween is kept alive with SetAutoKill(false), so later calls restart the same 1 to
        /// 0.5 yoyo blink (four 0.2 s loops, ending at 1) instead of making another one.
        /// </summary>
        private void TweenPower()
        {
            if (_powerAlphaTween == null)
            {
                _powerAlphaTween = DOTween.To(() => 1.0f, (alpha) =>
                {
                    PowerAlpha = alpha;
                }, 0.5f, 0.2f).SetLoops(4, LoopType.Yoyo).OnComplete(() =>
                {
                    PowerAlpha = 1;
                }).SetAutoKill(false);
            }
            else
            {
                _powerAlphaTween.Restart();
            }
        }

        void ReBuild(AirbaseBuildItem item)
        {
            // Power is only checked when the item costs power. With no power at all the player
            // gets the build-power-station tip; with too little left power the tip depends on
            // whether the basic power station is at max level, and the power bar blinks.
            if (item.CostPower > 0)
            {
                if (ProfileMgr.AirbaseProfile.TotalPower <= 0)
                {
                    Singleton.Mono.MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("BulidPowerStation_Tip");
                    return;
                }
                else if (ProfileMgr.AirbaseProfile.LeftPower < item.CostPower)
                {
                    if (IsPowerStationLevelFull())
                    {
                        Singleton.Mono.MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("LowPowerTip");
                    }
                    else
                    {
                        Singleton.Mono.MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("PowerSaturationTip");
                    }
                    TweenPower();
                    return;
                }
            }

            if (item.FacilityData != null)
            {
                // The slot cap applies only to defense facilities; see IsSlotFull.
                if (IsSlotFull(item.CfgId))
                {
                    Singleton.Mono.MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("DefenseBuildingFullTip");
                } 
                else
                {
                    // A rebuild is addressed by instance Id, while RequireBuild addresses a new
                    // build by CfgId.
                    MnpltHelper.ReBuildFacility(item.FacilityData.Id);
                    base.HideNow(true);
                }
            }
        }

        /// <summary>
        /// Only defense facilities have a cap. The count covers real defense facilities that don't
        /// need a rebuild and have a level above 0; for example, a max of 3 with 3 such facilities
        /// means the slots are full.
        /// </summary>
        bool IsSlotFull(int facilityCfgId)
        {
            if (CfgDataCollection.GetAirbaseFacilityCfgData().IsDefenseFacility(facilityCfgId))
            {
                int maxCnt = CfgDataCollection.GetAirbaseFacilitySlotCfgData().GetMaxSlotCnt(facilityCfgId);
                var slotDatas = ProfileMgr.AirbaseProfile.GetDefenseFacilityData();

                int currCnt = 0;
                foreach (var data in slotDatas)
                {
                    if (data.IsRealFacility && !data.NeedRebuild && data.Level > 0)
                    {
                        currCnt++;
                    }
                }

                return currCnt >= maxCnt;
            }

            return false;
        }

        bool IsPowerStationLevelFull()
        {
            // Whether the basic power station is at max level decides between the LowPowerTip and
            // PowerSaturationTip messages.
            var data = ProfileMgr.AirbaseProfile.GetFacility(AirbaseFacilityType.PowerStationBasic);
            return data.IsMaxLevel;
        }

        void RequireBuild(AirbaseBuildItem item)
        {
            // A limit of 0 or less means no limit; an item that has reached its limit is ignored
            // without any tip.
            if (item.BuildLimitCnt > 0
                && item.BuildCount >= item.BuildLimitCnt)
            {
                return;
            }

            if (item.CostPower > 0)
            {
                if (ProfileMgr.AirbaseProfile.TotalPower <= 0)
                {
                    Singleton.Mono.MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("BulidPowerStation_Tip");

                    // The scene flag and tutorial check only happen here, on a build with no power
                    // station; OnDismiss removes the flag.
                    SGData.Put("AirbasePowerStation", true, SGData.DataScope.Scene);
                    Singleton.Mono.MonoSingletonAC<TutorialMgr>.Inst.TryStartWork(TutorialStage.PowerStation); //检查下基地的教程

                    return;
                }
                else if (ProfileMgr.AirbaseProfile.LeftPower < item.CostPower)
                {
                    if (IsPowerStationLevelFull())
                    {
                        Singleton.Mono.MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("LowPowerTip");
                    }
                    else
                    {
                        Singleton.Mono.MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("PowerSaturationTip");
                    }
                    TweenPower();
                    return;
                }
            }

            if (IsSlotFull(item.CfgId))
            {
                Singleton.Mono.MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("DefenseBuildingFullTip");
                return;
            }

            // The page hides only after the build request is issued; every failed check above
            // returns with a tip and keeps it open.
            MnpltHelper.BuildFacility(item.CfgId);
            base.HideNow(true);
        }

        //这是 basic 页签的数据
        List<AirbaseFacilityData> _basicFacilityDatas = new List<AirbaseFacilityData>();
        /// <summary>
        /// Counts the owned facilities per config id so that FillFakeData knows which config ids
        /// are still below their limit.
        /// </summary>
        private void CollectBasicFacilityData()
        {
            _basicFacilityDatas.Clear();
            List<AirbaseFacilityData> datas = ProfileMgr.AirbaseProfile.GetBasicFacilityData();
            Dictionary<int, int> ownCntDict = new Dictionary<int, int>();

            foreach (var data in datas)
            {
                if (data.IsRealFacility)
                {
                    int facilityCfgId = data.CfgId;
                    int currCnt = ownCntDict.GetValueOrDefault(facilityCfgId);
                    ownCntDict[facilityCfgId] = currCnt + 1;
                    _basicFacilityDatas.Add(data);
                }
            }

            FillFakeData(_basicFacilityDatas, CfgDataCollection.GetAirbaseFacilityCfgData().BasicFacilityIdList, ownCntDict);  //把没有的建筑也伪造出来
            _basicFacilityDatas.Sort(Comparison);  //排序
        }

        /// <summary>
        /// Adds at most one placeholder per config id. Example: with a limit of 2, owning 1 adds a
        /// placeholder and owning 2 adds none; with a limit of 0 or less a placeholder is always
        /// added.
        /// </summary>
        void FillFakeData(List<AirbaseFacilityData> fillData, HashSet<int> allCfgIds, Dictionary<int, int> ownCntDict)
        {
            AirbaseFacilityCfgData airbaseFacilityCfgData = CfgDataCollection.GetAirbaseFacilityCfgData();
            var techConfig = CfgDataCollection.GetAirbaseSeasonTechCfgData().GetConfig(ProfileMgr.AirbaseSeasonProfile.ServerSeasonId);

            foreach ( var cfgId in allCfgIds )
            {
                // A season facility is skipped unless the tech config of the current server season
                // includes it.
                if (airbaseFacilityCfgData.IsSeasonFacility(cfgId) && !techConfig.HasFacility(cfgId))
                {
                    continue;
                }

                int limitCnt = airbaseFacilityCfgData.GetLimitCount(cfgId);
                int ownCnt = ownCntDict.GetValueOrDefault(cfgId);
                if (limitCnt <= 0 || ownCnt < limitCnt)
                {
                    AirbaseFacilityData fakeData = new AirbaseFacilityData(cfgId);
                    fillData.Add(fakeData);
                }
            }
        }

        /// <summary>
        /// Whatever position the scroll has at call time is stored as the defense tab's position.
        /// </summary>
        public void ShowBasic()
        {
            if (scroll)
            {
                lastDefenseScrollPosition = scroll.horizontalNormalizedPosition;
            }

            // Leaving the defense tab records its new-unlock marks before its items are reused for
            // basic.
            if (preBtnIndex == 1)
            {
                ProcessAllUnlockMark();
            }

            BtnIndex = 0;
            preBtnIndex = 0;

            CollectBasicFacilityData();

            int visIdx = 0;
            foreach (var data in _basicFacilityDatas)
            {
                var item = UIBinding.UIBindingHelper.GetItem<AirbaseBuildItem>(visIdx++, ItemList);
                item.SetUp(data);
            }

            VelviVo.PageHepler.RemoveMoreoutItem(visIdx, ItemList);
            // Unity's Invoke calls FocusScroll by name after 0.1 s; MoveTo cancels it with
            // CancelInvoke.
            Invoke("FocusScroll", 0.1f);
        }

        //这是 defend 页签的数据
        List<AirbaseFacilityData> _defenseFacilityDatas = new List<AirbaseFacilityData>();
        /// <summary>
        /// Same as the basic collection, but over the defense facilities and the defense config id
        /// list.
        /// </summary>
        private void CollectDefenseFacilityData()
        {
            _defenseFacilityDatas.Clear();
            List<AirbaseFacilityData> datas = ProfileMgr.AirbaseProfile.GetDefenseFacilityData();
            Dictionary<int, int> ownCntDict = new Dictionary<int, int>();

            foreach (var data in datas)
            {
                if (data.IsRealFacility)
                {
                    int facilityCfgId = data.CfgId;
                    int currCnt = ownCntDict.GetValueOrDefault(facilityCfgId);
                    ownCntDict[facilityCfgId] = currCnt + 1;
                    _defenseFacilityDatas.Add(data);
                }
            }

            FillFakeData(_defenseFacilityDatas, CfgDataCollection.GetAirbaseFacilityCfgData().DefenseFacilityIdList, ownCntDict);  //把没有的建筑也伪造出来
            _defenseFacilityDatas.Sort(Comparison);
        }

        public void ShowDefence()
        {
            // Whatever position the scroll has at call time is stored as the basic tab's position.
            if (scroll)
            {
                lastBasicScrollPosition = scroll.horizontalNormalizedPosition;
            }

            // Leaving the basic tab records its new-unlock marks before its items are reused for
            // defense.
            if (preBtnIndex == 0)
            {
                ProcessAllUnlockMark();
            }

            BtnIndex = 1;
            preBtnIndex = 1;

            CollectDefenseFacilityData();

            int visIdx = 0;
            foreach (var data in _defenseFacilityDatas)
            {
                var item = UIBinding.UIBindingHelper.GetItem<AirbaseBuildItem>(visIdx++, ItemList);
                item.SetUp(data);
            }

            VelviVo.PageHepler.RemoveMoreoutItem(visIdx, ItemList);
            Invoke("FocusScroll", 0.1f);
        }

        /// <summary>
        /// -1 means no tab has been shown since the page was last dismissed.
        /// </summary>
        private int preBtnIndex = -1;
        private float lastBasicScrollPosition;
        private float lastDefenseScrollPosition;
        void FocusScroll()
        {
            if (scroll)
            {
                // Tweens over 0.2 s to the stored position of the current tab.
                float pos = BtnIndex == 1 ? lastDefenseScrollPosition : lastBasicScrollPosition;
                scroll.DOHorizontalNormalizedPos(pos, 0.2f);
            }
        }


        /// <summary>
        /// Lower values sort first, so items needing a rebuild come at the top and finished ones at
        /// the bottom; a state missing from this table gets 0.
        /// </summary>
        Dictionary<AirbaseFacilityBuildState, int> buildStateSortIds = new Dictionary<AirbaseFacilityBuildState, int>
        {
            { AirbaseFacilityBuildState.NeedRebuild, 0 },
            { AirbaseFacilityBuildState.CanBuild, 1 },
            { AirbaseFacilityBuildState.Rebuilding, 2 },
            { AirbaseFacilityBuildState.Building, 3 },
            { AirbaseFacilityBuildState.Lock, 4 },
            { AirbaseFacilityBuildState.AlreadyBuild, 5 },
        };

        /// <summary>
        /// Locked items get 40000 + needLevel*100 + tech node id. For example, a required center
        /// level of 7 and node 12 give 40712. A requirement that is already met becomes 100 (50000
        /// + node), so it sorts after the locks still waiting on center level. Built items get
        /// 100000, which places them after every locked item.
        /// </summary>
        int GetStateSortId(AirbaseFacilityData data)
        {
            var state = data.GetBuildState(out var blockReason, out _);
            int stateSortID = buildStateSortIds.GetValueOrDefault(state);

            if (state == AirbaseFacilityBuildState.Lock)
            {
                var selfLevel = ProfileMgr.AirbaseProfile.CenterLevel;
                var needLevel = data.NextLevelConfig?.CenterLevelNeed ?? 0;
                needLevel = needLevel <= selfLevel ? 100 : needLevel;

                var techConfig = CfgDataCollection.GetAirbaseSeasonTechCfgData().GetConfig(ProfileMgr.AirbaseProfile.SeasonId);
                // The tech sort part is the build node's id when the season tech config includes
                // the facility, and 0 otherwise.
                int techSortId = techConfig?.HasFacility(data.CfgId) == true ? techConfig.GetBuildRelevantNode(data.CfgId).Id : 0;
                stateSortID = stateSortID * 10000 + needLevel * 100 + techSortId;
            }
            else if (state == AirbaseFacilityBuildState.AlreadyBuild)
            {
                stateSortID = stateSortID * 20000;
            }

            return stateSortID;
        }

        /// <summary>
        /// Sorts ascending by state sort id, and breaks ties by CfgId.
        /// </summary>
        int Comparison(AirbaseFacilityData dataA, AirbaseFacilityData dataB)
        {
            int priorLevelA = GetStateSortId(dataA);
            int priorLevelB = GetStateSortId(dataB);

            if (priorLevelA != priorLevelB)
            {
                return priorLevelA - priorLevelB;
            }
            else
            {
                return dataA.CfgId - dataB.CfgId;
            }
        }

        void RefreshMark()
        {
            int basicCanBuildCnt = AirbaseUtils.GetCanBuildFacilityCount(false);
            // Example: 0 gives "", 4 gives "4" and 12 gives "9+". The new-unlock flag is only set
            // when no count is shown, so the two markers never appear together.
            BasicCanBuildCnt = basicCanBuildCnt <= 0 ? string.Empty : (basicCanBuildCnt > 9 ? "9+" : basicCanBuildCnt.ToString());
            BasicUnlockNewly = basicCanBuildCnt <= 0 && AirbaseUtils.HasUnlockedFacilityNewly(0);

            int defenseCanBuildCnt = AirbaseUtils.GetCanBuildFacilityCount(true);
            DefenseCanBuildCnt = defenseCanBuildCnt <= 0 ? string.Empty : (defenseCanBuildCnt > 9 ? "9+" : defenseCanBuildCnt.ToString());
            DefenseUnlockNewly = defenseCanBuildCnt <= 0 && AirbaseUtils.HasUnlockedFacilityNewly(1);
        }

        /// <summary>
        /// Records every item still marked as newly unlocked in the current list, then refreshes
        /// the badges.
        /// </summary>
        void ProcessAllUnlockMark()
        {
            for (var i = 0; i < ItemList.Count; i++)
            {
                var item = ItemList.GetItem(i);
                if (item.UnlockNewly)
                {
                    ProfileMgr.LocalUserProfile.RecordAirbaseUnlocked(item.CfgId);
                    item.UnlockNewly = false;
                }
            }
            RefreshMark();
        }

        /// <summary>
        /// Builds the hierarchy path of the first item of that type from its list index, and
        /// returns null when the current tab has no such item.
        /// </summary>
        public string GetTutorialItemPath(AirbaseFacilityType type)
        {
            for (var i = 0; i < ItemList.Count; i++)
            {
                var item = ItemList.GetItem(i);
                if (item.FacilityData.FacilityType == type)
                {
                    return $"PopParent/PopPage_AirbaseBuild/Scroll View/Viewport/Content/AirbaseBuildItem_{i}/Bg";
                }
            }

            return null;
        }

        public void MoveTo(AirbaseFacilityType facilityType)
        {
            if (!scroll)
            {
                return;
            }

            AirbaseBuildItem target = null;
            for (var i = 0; i < ItemList.Count; i++)
            {
                var item = ItemList.GetItem(i);
                if (item.FacilityData.FacilityType == facilityType)
                {
                    target = item;
                    break;
                }
            }

            if (target != null)
            {
                // Cancels pending Invoke calls such as FocusScroll, so the delayed scroll restore
                // can't override this move.
                CancelInvoke();
                scroll.Move2TargetPosition(target.PositionIndex, 0.2f);
            }
        }
    }
}
