/*
 * Drives the territory map screen. On bring-in it makes sure the world map is entered, fills the
 * zone and periphery label collections, subscribes to map and profile messages, and starts a
 * once-per-second countdown refresh; on dismiss it undoes the subscriptions and the timer. Each
 * LateUpdate projects every war-area mount point to the screen and moves its label there while the
 * map is in overview, or parks the labels far away otherwise. A zoom slider mirrors the map focus
 * level in reverse order. Once the page has finished opening, a coroutine waits for any season
 * review popup before claiming a pending territory reward box.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using Dravinix.WPMFPP;
using Binding = UIBinding;

namespace VelviVo
{
    public class TerritoryMapPage : AbstractPage
    {
        public Slider slider;
        public TerritoryInfoPage infoPage;
        public MarqueeTools marqueeTools;
        public TerritoryCityPage cityPage;

        /// <summary>
        /// Cached in OnCreate and used by LateUpdate as the rectangle that screen points are
        /// converted into, so label positions are local to this page.
        /// </summary>
        private RectTransform _rectTransform;

        private readonly Binding.BoolProperty _privateOverViewProperty = new Binding.BoolProperty();
        private readonly Binding.Property<string> _privateLeftTimeProperty = new Binding.Property<string>();
        private readonly Binding.Property<string> _privateTitleProperty = new Binding.Property<string>();
        private readonly Binding.Collection<EconomyModel> _privateEconomyList = new Binding.Collection<EconomyModel>();
        private readonly Binding.Collection<TerritoryItem> _privateZoneList = new Binding.Collection<TerritoryItem>();
        private readonly Binding.Collection<PeripheryItem> _privatePeripheryList = new Binding.Collection<PeripheryItem>();
        private readonly Binding.BoolProperty _privateSelectedRegionProperty = new Binding.BoolProperty();
        private readonly Binding.BoolProperty _privateShowHelpProperty = new Binding.BoolProperty();
        private readonly Binding.Property<string> _privateOwnCashStrProperty = new Binding.Property<string>();
        private readonly Binding.BoolProperty _privateIsInTeamProperty = new Binding.BoolProperty();
        private readonly Binding.Vector2Property _privateIntroSizeProperty = new Binding.Vector2Property();
        private readonly Binding.Property<bool> _privateIsPanelOutProperty = new Binding.Property<bool>();
        private readonly Binding.Property<bool> _privateCityBtnVisibleProperty = new Binding.Property<bool>();

        [MonoBindingAttribute]
        public bool OverView
        {
            get { return _privateOverViewProperty.GetValue(); }
            set { _privateOverViewProperty.SetValue(value); }
        }

        [MonoBindingAttribute]
        public string LeftTime
        {
            get { return _privateLeftTimeProperty.GetValue(); }
            set { _privateLeftTimeProperty.SetValue(value); }
        }

        [MonoBindingAttribute]
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        [MonoBindingAttribute]
        public Binding.Collection<EconomyModel> EconomyList
        {
            get { return _privateEconomyList; }
        }

        [MonoBindingAttribute]
        public Binding.Collection<TerritoryItem> ZoneList
        {
            get { return _privateZoneList; }
        }

        [MonoBindingAttribute]
        public Binding.Collection<PeripheryItem> PeripheryList
        {
            get { return _privatePeripheryList; }
        }

        [MonoBindingAttribute]
        public bool SelectedRegion
        {
            get { return _privateSelectedRegionProperty.GetValue(); }
            set { _privateSelectedRegionProperty.SetValue(value); }
        }

        [MonoBindingAttribute]
        public bool ShowHelp
        {
            get { return _privateShowHelpProperty.GetValue(); }
            set { _privateShowHelpProperty.SetValue(value); }
        }

        [MonoBindingAttribute]
        public string OwnCashStr
        {
            get { return _privateOwnCashStrProperty.GetValue(); }
            set { _privateOwnCashStrProperty.SetValue(value); }
        }

        [MonoBindingAttribute]
        public bool IsInTeam
        {
            get { return _privateIsInTeamProperty.GetValue(); }
            set { _privateIsInTeamProperty.SetValue(value); }
        }
        /// <summary>
        /// Minimum size of the countdown box; RefreshBattleTimeHint grows IntroSize past it only
        /// when the measured text needs more room.
        /// </summary>
        private Vector2 defaultIntroSize = new Vector2(626, 77);

        [MonoBindingAttribute]
        public Vector2 IntroSize
        {
            get { return _privateIntroSizeProperty.GetValue(); }
            set { _privateIntroSizeProperty.SetValue(value); }
        }

        [MonoBindingAttribute]
        public bool IsPanelOut
        {
            get { return _privateIsPanelOutProperty.GetValue(); }
            set { _privateIsPanelOutProperty.SetValue(value); }
        }

        [MonoBindingAttribute]
        public bool CityBtnVisible
        {
            get { return _privateCityBtnVisibleProperty.GetValue(); }
            set { _privateCityBtnVisibleProperty.SetValue(value); }
        }

        /// <summary>
        /// Slid horizontally by DoPanelMove: its anchored x is 290 when out and -300, or -395 on
        /// notched screens, when in.
        /// </summary>
        public RectTransform LeftPanel;
        public int CurrentFocusLevel => MapMgr.Inst.Interaction.CurrentFocusLevel;
        /// <summary>
        /// Focus levels run from 0 to scaleLevel - 1 and the slider shows them reversed, so with
        /// scaleLevel 4 focus level 3 puts the slider at 0 and level 0 puts it at 3.
        /// </summary>
        public int MaxFocusLevel => MapMgr.Inst.Interaction.scaleLevel - 1;

        /// <summary>
        /// Label scale at full zoom-out; LateUpdate lerps between 1 and this value, and
        /// InitZoneList uses it as the starting scale.
        /// </summary>
        public float orgScale = 0.6f;

        #region AbstractPage

        /// <summary>
        /// The slider listener added here is removed again in OnDestroy.
        /// </summary>
        public override void OnCreate()
        {
            ShowHelp = true;
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("EmpireWarMap"));
            // The economy list is set up once with the gold and diamond entries; RefreshResList
            // later calls RefreshVal on the same list.
            PageHepler.Init(EconomyList, new[] {"gold", "diamond"});
            if (slider != null)
            {
                slider.onValueChanged.AddListener(OnSliderValueChange);
            }
            _rectTransform = transform.GetComponent<RectTransform>();
        }

        public override void OnDestroy()
        {
            if (slider != null)
            {
                slider.onValueChanged.RemoveListener(OnSliderValueChange);
            }
            base.OnDestroy();
        }

        void RefreshResList()
        {
            PageHepler.RefreshVal(EconomyList);
            var cash = ProfileMgr.TeamProfile.Money;
            // Puts the team's money inside a rich-text color tag after the colon-suffixed label,
            // so the bound text field must render rich text.
            OwnCashStr = LanguageManager.GetAddColonValue("LegionCashDonation") + "<color=#FFD56EFF>" + cash + "</color>";
        }

        public override void OnBringIn()
        {
            UnitsAudioHelper.SetGarageEnvVolumeScale(0f);
            if (SGData.PopBool("needSyncEO"))
                ProfileMgr.PageRecordProfile.SyncEmpireOpenRecord();

            // Entering the map has to come first, since every later step in this method goes
            // through MapMgr.Inst.
            if (!MapMgr.Exist()) MapMgr.EnterMap();
            cityPage.ParseData();
            // CityBtnVisible and IsInTeam both follow team membership and are re-read on each
            // bring-in.
            CityBtnVisible = Singleton<UserProfile>.Inst.InTeam;
            OverView = MapMgr.Inst.IsOverView;
            IsInTeam = Singleton<UserProfile>.Inst.InTeam;
            InitZoneList();
            MapMgr.Inst.OnBringIn();
            // Subscriptions added here are removed by RemoveListener in OnDismiss, which keeps
            // each handler registered once per open.
            AddListener();
            InitMapRegionInfo();
            // Refreshes the countdown at once and then every second until OnDismiss cancels it;
            // the territory data request below runs a single time, half a second later.
            InvokeRepeating("RefreshBattleTimeHint", 0, 1);
            Invoke("RequestRefreshTerritoryData", 0.5f);
            RefreshResList();
        }

        /// <summary>
        /// True while the season review request is pending; CheckRewardBox waits on it so a reward
        /// box does not open while the review is still loading.
        /// </summary>
        private bool isGettingReviewData = false;
        public override void OnFinishBringIn()
        {
            base.OnFinishBringIn();
            OutsideCameraManager.Inst.SwitchCamera(OutsideCameraType.MapCamera);
            isGettingReviewData = false;
            // When a review is due, the flag is raised before the blocked request and cleared in
            // its callback whether or not the response held review data.
            if (ProfileMgr.PageRecordProfile.NeedShowEmpireReview())
            {
                isGettingReviewData = true;
                Client.BlockedRequest("GetTerritoryLastSeasonRankInfo").OnRequestCompleted(t =>
                {
                    if (t.ContainsKey("#TBSeasonReview"))
                    {
                        var dic = t["#TBSeasonReview"] as Dictionary<string, object>;
                        if (dic != null)
                        {
                            PageMgr.ShowTipPage("TipPage_EmpireReview", PageParam.Hash("reviewData", dic));
                        }
                    }
                    isGettingReviewData = false;
                    ProfileMgr.PageRecordProfile.SyncEmpireReviewRecord();
                });
            }
            // Started after the request is issued, so the coroutine's first check already sees the
            // flag.
            StartCoroutine(CheckRewardBox());
        }

        private void Update()
        {
        }

        /// <summary>
        /// Waits for the review request and the review tip page to finish, then picks one pending
        /// box. With no remembered region it takes the first region whose box list is non-null and
        /// claims its last non-zero id, or 0 if the list has none, with aniRegion 0 so no map
        /// animation plays. With a remembered region it prefers that region's box, falls back to
        /// the first region found with a non-zero box, centers the map on the remembered region,
        /// and then either claims the box or plays the transfer animation there.
        /// </summary>
        private IEnumerator CheckRewardBox()
        {
            while (isGettingReviewData)
            {
                yield return null;
            }

            yield return new WaitUntil(() => !PageMgr.IsPageActive("TipPage_EmpireReview"));
            // 检测到出宝箱了，还要检测有没有额外的宝箱，(还有额外宝箱，则在地图上方摄像机定位到奖励宝箱对应的支援型领地)
            var box = 0;
            var boxList = ProfileMgr.GameEtcProfile.GetTerritoryBattleBox();
            var mMark = SGData.GetInt("Mark_TerritoryMark", 0); // 最近去过的那个支援型国家，如果那个国家有宝箱则首先领取那个宝箱
            if (mMark <= 0)
            {
                // mMark<=0 此时认为是还未去过这国家，按照领取顺序找，最开始就先领这个宝箱;
                // 然后找一遍，找到对应的宝箱;还让他走服务器的账，就是说，遍历到了有宝箱的地方，然后去服务器请求领取，吃到就吃到，没有会报错，本地不做处理，(即presentBoxId这个没清的情况，再次进来也是领不到的)
                foreach (var kv in boxList)
                {
                    if (kv.Value != null)
                    {
                        box = kv.Value.FindLast(o => o != 0); // 直接下标 2 取值可能会获取出问题，不同的3人一组的数量不同
                        ReceiveExtraBox(0, kv.Key, box);
                        yield break;
                    }
                }
            }
            else
            {
                var region = mMark;
                box = boxList.ContainsKey(mMark) ? boxList[mMark].FindLast(o => o != 0) : 0;
                if (box == 0)
                {
                   
                    // If no region holds a box, region ends as the last key scanned and box stays
                    // 0, which leads to the transfer animation below.
                    foreach (var kv in boxList)
                    {
                        box = kv.Value.FindLast(o => o != 0);
                        region = kv.Key;
                        if (box != 0) break;
                    }
                }

                // 无论有无宝箱都先转地图
                MapMgr.Inst.CenterCountry(mMark);
                // 然后有宝箱的话正常领取
                if (box > 0)
                {
                    // The animation target stays the remembered region even when the box came from
                    // another region found by the fallback scan.
                    ReceiveExtraBox(mMark, region, box);
                }
                else
                {
                    // 无宝箱则不会进入领取流程，则没议题转地图巡检填充议题了，这里需要播完转图流程就可以了
                    MapMgr.Inst.PlayTransferTerritoryAni(mMark);
                }
            }
        }

        /// <summary>
        /// Opens the chest reward flow and sends the server claim for receiveRegion from its first
        /// callback. In the second, when aniRegion is non-zero and the map exists, it centers on
        /// aniRegion and then plays that region's transfer animation, checking again that the map
        /// exists after centering.
        /// </summary>
        void ReceiveExtraBox(int aniRegion, int receiveRegion, int box)
        {
            var packId = box;
            if (packId > 30100)
            {
                // 如果是联盟宝箱类型，会更高级别，则不发服务器发给的packID，根据本地地皮类型，显示对应packID，只用作表现
                var region = CfgDataCollection.GetRealTerritoryCfgData().GetTerritoryCfgItem(receiveRegion);
                var level = region == null ? 1 : region.level;
                // Integer division drops the last two digits before the shift by ten, so the shown
                // id keeps the box's prefix and ends in the region level: box 30205 in a level-2
                // region shows as 302 * 10 + 2 = 3022. A region missing from the config counts as
                // level 1.
                packId = (int) Mathf.Ceil(packId / 100) * 10 + level;
            }
            PageHepler.Workflow_OpenChestReward(packId, () =>
            {
                Client.Request("TerritoryLogic:ReceiveTerritoryBox", receiveRegion);
            }, () =>
            {
                if (!aniRegion.Equals(0) && MapMgr.Exist())
                {
                    MapMgr.Inst.CenterCountryAni(aniRegion, () =>
                    {
                        if (MapMgr.Exist())
                        {
                            MapMgr.Inst.PlayTransferTerritoryAni(aniRegion);
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Mirrors OnBringIn by stopping the subscriptions and the repeating countdown started
        /// there. OnTapBlock slides the city panel back in.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            SelectedRegion = false;
            RemoveListener();
            if (MapMgr.Exist())
            {
                MapMgr.Inst.OnDismiss();
            }
            OnTapBlock();
            CancelInvoke("RefreshBattleTimeHint");
        }

        /// <summary>
        /// The camera switch is guarded by OutsideCameraManager.Exist() and the map unload by
        /// Level2.Exist(). The map is unloaded only when the season profile asks for a refresh.
        /// </summary>
        public override void OnFinishDismiss(bool destroyed)
        {
            base.OnFinishDismiss(destroyed);
            if (OutsideCameraManager.Exist())
            {
                OutsideCameraManager.Inst.SwitchCamera(OutsideCameraType.MainCamera);
            }
            if (ProfileMgr.SeasonProfile.NeedRefreshMap && Level2.Exist())
                Level2.UnloadWorldMap();
        }

        #endregion

        #region Data

        private void RequestRefreshTerritoryData()
        {
            ProfileMgr.TerritoryProfile.RefreshAllTerritory();
        }

        /// <summary>
        /// Each handler added here has a matching removal in RemoveListener, so the two lists must
        /// change together.
        /// </summary>
        private void AddListener()
        {
            Messenger<int>.AddListener("MSG_ClickTerritory", OnTapTerritory);
            Messenger.AddListener("MSG_TerritoryUpdate", OnTerritoryUpdate);
            Messenger.AddListener("UserProfileUpdate", OnUserProfileUpdate);
            Messenger<int>.AddListener("MSG_TerritoryLODChange", OnTerritoryLODChange);
            Messenger.AddListener("MSG_HasNewTerritoryReplaceDeclare", OnHasNewTerritoryReplaceDeclare);
        }

        private void RemoveListener()
        {
            Messenger<int>.RemoveListener("MSG_ClickTerritory", OnTapTerritory);
            Messenger.RemoveListener("MSG_TerritoryUpdate", OnTerritoryUpdate);
            Messenger.RemoveListener("UserProfileUpdate", OnUserProfileUpdate);
            Messenger<int>.RemoveListener("MSG_TerritoryLODChange", OnTerritoryLODChange);
            Messenger.RemoveListener("MSG_HasNewTerritoryReplaceDeclare", OnHasNewTerritoryReplaceDeclare);
        }

        void OnHasNewTerritoryReplaceDeclare()
        {
            PageMgr.ShowPopPage("PopPage_ReplaceDeclare");
        }

        void OnUserProfileUpdate()
        {
            RefreshResList();
        }

        void OnTerritoryUpdate()
        {
            cityPage.ParseData();
            InitMapRegionInfo();
        }

        /// <summary>
        /// A positive id selects that territory and fills the info page; zero or a negative id
        /// clears the selection.
        /// </summary>
        void OnTapTerritory(int territoryId)
        {
            if (territoryId > 0)
            {
                SelectedRegion = true;
                infoPage.InitPage(territoryId);
            }
            else
            {
                SelectedRegion = false;
            }
        }

        /// <summary>
        /// Off-screen position for hidden labels: periphery labels start here, and every label is
        /// sent here while the map is not in overview.
        /// </summary>
        public static Vector3 FarAway = new Vector3(-5000, -5000, -5000);

        /// <summary>
        /// Fills ZoneList slots 0 to 2 from three fixed region ids and PeripheryList from the mount
        /// points after the periphery offset, so LateUpdate can reach each label by mount-point
        /// index.
        /// </summary>
        void InitZoneList()
        {
            int[] regions = {1101, 2101, 3101}; //1,2,3个领地的region
            for (int i = 0, iMax = regions.Length; i < iMax; i++)
            {
                var region = regions[i];
                var record = ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(region);
                var item = Binding.UIBindingHelper.GetItem<TerritoryItem>(i, ZoneList);
                // A region counts as occupied only with a record and a non-zero owner. Avatar and
                // name are written only then, so an unoccupied slot keeps whatever those fields
                // held before.
                item.Occupy = record != null && record.owner != 0;
                if (item.Occupy)
                {
                    item.LegionAvatar = record.TeamAvatar.ToString();
                    item.LegionName = record.TeamName;
                }

                item.Postion = Vector3.zero;
                item.Scale = Vector3.one * orgScale;
                item.Zone = LocalizeUtils.GetTerritoryZoneName(i, MapMgr.IsReachDivideBoardSeasonAndMapReady);
            }

            var periOffset = MountPointDataAssets.GetAreaPointOffset(AreaMapType.Periphery);
            for (int i=periOffset, iMax = MapMgr.Inst.atkMountPoint.warAreaMp.Length; i < iMax; i++)
            {
                // Mount point i maps to periphery slot i - periOffset: with an offset of 3, mount
                // points 3, 4 and 5 fill slots 0, 1 and 2.
                var item = Binding.UIBindingHelper.GetItem<PeripheryItem>(i - periOffset, PeripheryList);
                item.Postion = FarAway;
                item.Scale = Vector3.one * orgScale;
                item.Zone = LocalizeUtils.GetTerritoryZoneName(i, MapMgr.IsReachDivideBoardSeasonAndMapReady);
            }
        }


        void InitMapRegionInfo()
        {
            MapMgr.Inst.RefreshTerritoryTeam();
            MapMgr.Inst.RefreshTerritoryWar();
        }

        /// <summary>
        /// Runs every frame: it asks Level2 to load the world map when no MapMgr exists, then keeps
        /// the labels on their mount points as the camera moves.
        /// </summary>
        void LateUpdate()
        {
            if (!MapMgr.Exist())
            {
                Level2.LoadWordMap();
            }

            var periOffset = MountPointDataAssets.GetAreaPointOffset(AreaMapType.Periphery);
            if (MapMgr.Inst.IsOverView)
            {
                SelectedRegion = false;
                var rate = MapMgr.Inst.Interaction.GetUIScaleRate();
                // Small changes in the UI scale rate are ignored. With curRate 0.5, a rate of 0.55
                // keeps 0.5 while 0.62 is taken, which stops label scale from jittering on tiny
                // zoom moves.
                rate = Mathf.Abs(rate - curRate) >= 0.1f ? rate : curRate;
                for (int i = 0, iMax = MapMgr.Inst.warAreaMp.Length; i < iMax; i++)
                {
                    var screenPoint = MapMgr.Inst.GetWarAreaMPScreenPos(i);
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, screenPoint, OutsideCameraManager.Inst.UICamera, out Vector2 anchoredPosition);
                    // Mount points below periOffset are zone labels in ZoneList; the rest map to
                    // PeripheryList slot i - periOffset, matching the layout built by
                    // InitZoneList.
                    IAreaMpItem item = i >= periOffset ? (IAreaMpItem) PeripheryList.GetItem(i - periOffset) : ZoneList.GetItem(i);
                    item.Postion = anchoredPosition;
                    if (!MapMgr.Inst.Interaction.CameraTweenning)
                    {
                        // Scale runs from 1 at rate 0 to orgScale at rate 1; at rate 0.5 with
                        // orgScale 0.6 it is 0.8. Both this scale and curRate are held while the
                        // camera tweens.
                        item.Scale = Vector3.one * Mathf.Lerp(1, orgScale, rate);
                    }
                }
                if (!MapMgr.Inst.Interaction.CameraTweenning) curRate = rate;
            }
            else
            {
                for (int i = 0, iMax = MapMgr.Inst.warAreaMp.Length; i < iMax; i++)
                {
                    IAreaMpItem item = i >= periOffset ? (IAreaMpItem) PeripheryList.GetItem(i - periOffset) : ZoneList.GetItem(i);
                    item.Postion = FarAway;
                }
            }

            // OverView is synced only once the camera has stopped tweening, so the bound UI does
            // not switch mid-transition.
            if (!MapMgr.Inst.Interaction.CameraTweenning)
                OverView = MapMgr.Inst.IsOverView;
        }

        /// <summary>
        /// Last UI scale rate applied to the labels; LateUpdate compares each new rate against it.
        /// </summary>
        float curRate;

        /// <summary>
        /// Builds the countdown from the seconds elapsed since the week-start timestamp that
        /// TimeUtil.GetMondayTimestamp returns for TimeManager.PRCZoneOffsetSeconds, then sizes the
        /// box to fit the text.
        /// </summary>
        void RefreshBattleTimeHint()
        {
            var serverTime = TimeManager.Inst.ServerTimestamp;
            var weekBeginTime = TimeUtil.GetMondayTimestamp(serverTime, TimeManager.PRCZoneOffsetSeconds);
            var timeSinceMondayZero = (float) (serverTime - weekBeginTime); //时间戳 无需考虑直接间的误差 除非损失大于一天
            TerritoryUtils.GetTerritoryDisplayState_UI(ProfileUtils.GetServerRegion(), timeSinceMondayZero, true, out var stateText, out var timeText, out _);
            LeftTime = stateText + timeText;
            TextInterceptionMgr.Init(true);
            var size = TextInterceptionMgr.Inst.GetTextPreferredRectSize2(LeftTime, float.MaxValue);
            // The box is the text's preferred size plus 26 horizontally and 7 vertically, never
            // smaller than 626 by 77: text 500 wide gives 626, text 700 wide gives 726.
            IntroSize = new Vector2(Mathf.Max(size.x + 20 + 6, defaultIntroSize.x),
                Mathf.Max(size.y + 7, defaultIntroSize.y));
            marqueeTools.Show();
        }
        #endregion


        #region UI事件

        public void OnTapExplain()
        {
            PageMgr.ShowPopPage("PopPage_WarLog");
        }

        public void OnTapRankList()
        {
            PageMgr.ShowPopPage("PopPage_TerritoryRank");
        }

        public void OnTapCity()
        {
            IsPanelOut = true;
            DoPanelMove(IsPanelOut);
        }

        public void OnTapBlock()
        {
            IsPanelOut = false;
            DoPanelMove(IsPanelOut);
        }

        /// <summary>
        /// Tweens LeftPanel's anchored x over 0.2 seconds: out to 290, and in to -300, or to -395
        /// when the screen has a notch, so the panel also clears the notch padding.
        /// </summary>
        public void DoPanelMove(bool isMoveOut)
        {
            int notchOffect = CanvasPaddingHelper.IsFringeScreen ? 95 : 0; //刘海留白
            if (isMoveOut)
            {
                LeftPanel.DOAnchorPosX(300 - 10, 0.2f);
            }
            else
            {
                LeftPanel.DOAnchorPosX(-(300 + notchOffect), 0.2f);
            }
        }

        /// <summary>
        /// A locked team feature shows the unlock hint and a player outside a team gets the join
        /// hint; the territory page opens only after both checks pass.
        /// </summary>
        public void OnTapJoinWar()
        {
            if (!GameFuncMgr.IsTeamOpened())
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("EmpireWarUnlockCond", Color.white);
                return;
            }

            if (!Singleton<UserProfile>.Inst.InTeam)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("JoinEmpireWarFailedTip2", Color.white);
                return;
            }

            PageMgr.ShowBasePage("TerritoryPage");
        }

        protected override void OnTapClose()
        {
            MapMgr.ExitMap();
        }

        public void OnTapHelp()
        {
            PageMgr.ShowPopPage("PopPage_TerritoryMapIntro");
        }

        #endregion

        #region 外部事件

        /// <summary>
        /// Receives the map's new focus level and writes the reversed value to the slider. That
        /// write raises the slider's change event, and OnSliderValueChange returns early when the
        /// level is already current.
        /// </summary>
        public void OnTerritoryLODChange(int focusLev)
        {
            MapMgr.Inst.OnTerritoryLODChange(focusLev);
            slider.value = MaxFocusLevel - focusLev;
        }

        /// <summary>
        /// Turns the slider value back into a focus level, so with MaxFocusLevel 3 a value of 1
        /// gives level 2. The map is told only when that level differs from the current one, which
        /// keeps map-driven slider writes from looping back.
        /// </summary>
        private void OnSliderValueChange(float progress)
        {
            var intProgress = (int) progress;
            var focusLev = MaxFocusLevel - intProgress;
            if (this.CurrentFocusLevel == focusLev)
            {
                return;
            }

            SetSliderValue(focusLev);
            MapMgr.Inst.Interaction.SetFocusLevel(focusLev);
        }

        public void SetSliderValue(int focusLev)
        {
            slider.value = MaxFocusLevel - focusLev;
        }

        /// <summary>
        /// The step buttons move the slider by one, and each change reaches the map through
        /// OnSliderValueChange. OnSubCnt never goes below 0 and OnAddCnt stops at the slider's
        /// maximum.
        /// </summary>
        public void OnSubCnt()
        {
            if (slider.value >= 1)
                slider.value -= 1;
        }

        public void OnAddCnt()
        {
            if (slider.value < slider.maxValue)
                slider.value += 1;
        }

        /// <summary>
        /// Shows a bubble at the top right with the legion cash title and explanation, and passes a
        /// body size of 200 by 0.
        /// </summary>
        public void OnTapCash()
        {
            const string key = "GeneralBubble";
            var param = PageParam.Hash("title", LanguageManager.GetValue("LegionCash"), "msg",
                LanguageManager.GetValue("TapTipLegionCash"), "bodySize", new Vector2(200, 0));
            MonoSingletonAC<BubbleManager>.Inst.Show(key, BubbleDirection.TopRight, param);
        }

        #endregion
    }
}
