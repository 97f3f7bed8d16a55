/*
 * Runs the map log popup. On opening, it merges stored map logs with activity entries that it
 * generates from config for a time window. It sorts them newest first and fills one MapLogItem per
 * entry. Tapping a row highlights it, asks the map controller to focus that row's building, and
 * remembers the row until the "AfterBuildingFocused" message arrives. DelayDispBubble then shows a
 * bubble over the building, except for airbase rows, which feed the airbase sub-panel instead.
 * _isWaitingBubble blocks further taps between the start of a focus and that message, and map
 * finger input stays ignored while the page is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UIBinding;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class PopPage_MapLog : AbstractPage
    {
        /// <summary>
        /// Bound list of rows; its OnItemSelect event drives OnTapItem.
        /// </summary>
        public Collection<MapLogItem> ItemList { get; } = new Collection<MapLogItem>();

        private ScrollRect _scrollRect;

        /// <summary>
        /// True while the tapped row is an airbase log; reset on dismiss.
        /// </summary>
        private readonly BoolProperty _privateIsAirbaseProperty = new BoolProperty();

        public bool IsAirbase
        {
            get => _privateIsAirbaseProperty.GetValue();
            set => _privateIsAirbaseProperty.SetValue(value);
        }

        private readonly Property<bool> _privateNoItemProperty = new Property<bool>();

        /// <summary>
        /// True when ItemList holds no rows after OnBringIn fills it.
        /// </summary>
        public bool NoItem
        {
            get => _privateNoItemProperty.GetValue();
            set => _privateNoItemProperty.SetValue(value);
        }

        /// <summary>
        /// Row currently highlighted, kept so the next tap or dismiss can clear its Selected flag.
        /// </summary>
        private MapLogItem lastSelectItem;
        /// <summary>
        /// Resting position of the background, captured once in OnCreate before any slide tween
        /// moves it.
        /// </summary>
        private Vector3 normalAnchoredPosition;

        public RectTransform BgTransform;
        public PopPage_MapLog_Airbase airbase;

        public override void OnCreate()
        {
            _scrollRect = GetComponentInChildren<ScrollRect>();
            ItemList.OnItemSelect += OnTapItem;
            normalAnchoredPosition = BgTransform.anchoredPosition;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            ItemList.OnItemSelect -= OnTapItem;
        }

        public override void OnBringIn()
        {
            // This listener is removed in OnDismiss, so DelayDispBubble stops receiving focus
            // messages once the page is dismissed.
            Messenger<string>.AddListener("AfterBuildingFocused", DelayDispBubble);

            // Scrolls back to the top each time the page opens.
            _scrollRect.verticalNormalizedPosition = 1f;
            int validIndex = 0;
            List<BaseMapLog> list = new List<BaseMapLog>();
            // Stored logs are kept only if NeedShow returns true; a null list contributes nothing.
            List<MapLog> mapLogList = ProfileMgr.MapLogProfile.GetMapLogList();
            if (mapLogList != null)
            {
                foreach (MapLog base2 in mapLogList)
                {
                    if (base2.NeedShow())
                    {
                        list.Add(base2);
                    }
                }
            }

            // left and right bound the window, derived from the user's creation time, for which
            // the config-driven entries below are generated.
            CfgDataHelper.GetMapLogTime(Singleton<UserProfile>.Inst.CreateAt, out var left, out var right);
            // Each config source below is added only when both its feature unlock check and the
            // map cloud unlock for its key pass.
            if (GameFuncMgr.IsUnlockLimitedTimeAct() && ProfileMgr.MapBuildingProfile.IsCloudUnlock("v7"))
            {
                foreach (ActModePeriodItem item2 in CfgDataCollection.GetLimitedTimeActivityCfgData().GetLatelyDayList(left, right))
                {
                    list.Add(new MapLog(item2));
                }
            }

            if (ProfileMgr.MapBuildingProfile.IsCloudUnlock("v6"))
            {
                // The unlock check is passed in as a filter and applied again to each built log's
                // ActMode before the log is added.
                foreach ((Dravinix.Base.EF5.ActMode actMode, DateTime createTime) in CfgDataCollection.GetCommonPayActivityCfgData().GetLatelyDayList(left, right, GameFuncMgr.IsUnlockCommonPayActivity))
                {
                    MapLog item = new MapLog((actMode, createTime));

                    if (GameFuncMgr.IsUnlockCommonPayActivity(item.ActMode))
                    {
                        list.Add(item);
                    }
                }
            }

            if (GameFuncMgr.IsUnlockColSato() && ProfileMgr.MapBuildingProfile.IsCloudUnlock("v4"))
            {
                foreach ((Dravinix.Base.EF5.GameMode gameMode, DateTime createTime) in CfgDataCollection.GetColSatoCfgData().GetLatelyDayList(left, right))
                {
                    list.Add(new MapLog((gameMode, createTime), MapLogType.CaolSato));
                }
            }

            if (GameFuncMgr.IsUnlockLtGenVictor() && ProfileMgr.MapBuildingProfile.IsCloudUnlock("v5"))
            {
                foreach ((Dravinix.Base.EF5.GameMode gameMode, DateTime createTime) in CfgDataCollection.GetLtGenVictorCfgData().GetLatelyDayList(left, right))
                {
                    list.Add(new MapLog((gameMode, createTime), MapLogType.LtGenVictor));
                }
            }

            if (GameFuncMgr.IsInfiniteBattleOpen() && ProfileMgr.MapBuildingProfile.IsCloudUnlock("v8"))
            {
                foreach ((InfiniteBattleTypeEnum battleTypeEnum, DateTime createTime) in CfgDataCollection.GetInfiniteBattleCfgData().GetLatelyDayList(left, right))
                {
                    list.Add(new InfiniteMapLog((battleTypeEnum, createTime), MapLogType.Infinite));
                }
            }

            // Rows are filled newest first, with validIndex as the row index given to GetItem;
            // only MapLog entries are initialized.
            foreach (BaseMapLog baseMapLog in list.OrderByDescending(o => o.CreateAt))
            {
                MapLogItem item = UIBindingHelper.GetItem<MapLogItem>(validIndex++, ItemList);
                if (baseMapLog is MapLog mapLog)
                {
                    item.InitMapGameMode(mapLog);
                }
            }

            NoItem = ItemList.Count == 0;
            // The background starts at the mirrored x position and tweens back to rest over 0.5
            // seconds; OnTapClose plays the reverse.
            BgTransform.anchoredPosition = new Vector3(-normalAnchoredPosition.x, normalAnchoredPosition.y);
            BgTransform.DOAnchorPos(normalAnchoredPosition, 0.5f);
            // Map finger input stays ignored until OnDismiss re-enables it.
            UGUIMapController.IgnoreFinger(true);
            UIMark.MarkMgr.SaveMapLogRecordValue();
        }

        protected override void OnTapClose()
        {
            // The page hides only after the slide-out tween completes.
            BgTransform.DOAnchorPos(new Vector3(-normalAnchoredPosition.x, normalAnchoredPosition.y), 0.5f).OnComplete(() => { Hide(true); });
        }

        public override void OnDismiss(bool destroyed)
        {
            // Clears the highlight, the pending bubble and the selection, and undoes the input and
            // listener changes made in OnBringIn.
            if (lastSelectItem != null)
            {
                lastSelectItem.Selected = false;
            }

            wait2DispBubbleMapLogItem = null;
            ItemList.SelectedItem = null;
            UGUIMapController.IgnoreFinger(false);
            Messenger<string>.RemoveListener("AfterBuildingFocused", DelayDispBubble);
            IsAirbase = false;
        }

        private void OnTapItem(ItemContext item)
        {
            // Cleared at once so the collection keeps no selection of its own; highlighting is
            // carried by MapLogItem.Selected.
            ItemList.SelectedItem = null;
            // Taps are ignored while a focus started by an earlier tap has not yet reported back.
            if (_isWaitingBubble)
            {
                return;
            }

            if (lastSelectItem != null)
            {
                lastSelectItem.Selected = false;
            }

            MapLogItem mapLogItem = (MapLogItem)item;
            mapLogItem.Selected = true;
            IsAirbase = mapLogItem.LogType == MapLogType.AirBaseDefense || mapLogItem.LogType == MapLogType.AirbaseChallenge;
            // Airbase rows use a focus end offset of one unit down, other rows two.
            Vector3 endOffset = IsAirbase ? Vector3.down : Vector3.down * 2;

            AirbaseLog airbaseLog = mapLogItem.AirbaseLog;
            // For an eviction the airbase lost, focus moves to the tutorial airbase building; if
            // there is none, PosId becomes null and no bubble is queued below.
            if (airbaseLog != null && airbaseLog.BattleType == AirbaseAttackType.Eviction && airbaseLog.AttackResult == AirbaseBattleResult.DefendFailed)
            {
                mapLogItem.PosId = ProfileMgr.MapBuildingProfile.GetTutorialAirBaseBuilding()?.PosId;
            }

            // The returned flag becomes the wait state, and DelayDispBubble clears it when an
            // "AfterBuildingFocused" message arrives.
            _isWaitingBubble = MonoSingleton<UGUIMapController>.Inst.FocusMissionBuilding(mapLogItem.PosId, 10f, endOffset);

            lastSelectItem = mapLogItem;
            if (IsAirbase)
            {
                airbase.Init(mapLogItem.AirbaseLog);
            }

            // Only rows with a building key can wait for a bubble.
            if (!string.IsNullOrEmpty(mapLogItem.PosId))
            {
                wait2DispBubbleMapLogItem = mapLogItem;
            }
        }

        private bool _isWaitingBubble;
        private MapLogItem wait2DispBubbleMapLogItem;

        /// <summary>
        /// Handles "AfterBuildingFocused" with the key of the building that finished focusing.
        /// </summary>
        private void DelayDispBubble(string posId)
        {
            // Cleared before the match check, so any focus completion unblocks taps, even one for
            // a different building.
            _isWaitingBubble = false;

            if (wait2DispBubbleMapLogItem == null || wait2DispBubbleMapLogItem.PosId != posId)
            {
                return;
            }

            // Airbase rows get no bubble, because the airbase panel set up in OnTapItem shows
            // their details.
            if (IsAirbase)
            {
                wait2DispBubbleMapLogItem = null;
                return;
            }

            // The building object is found as the child of the building manager whose name equals
            // posId.
            Transform targetTransform = MonoSingleton<UGUIMapBuildingMgr>.Inst.transform.Find(posId);
            if (targetTransform == null)
            {
                wait2DispBubbleMapLogItem = null;
                return;
            }

            // Uses a dedicated bubble anchor inside the building if one exists, and falls back to
            // the building's own transform.
            Transform bubbleTransform = targetTransform.Find("Container/TapTweenLayer/ForBubble");
            if (bubbleTransform == null)
            {
                bubbleTransform = targetTransform;
            }

            EventSystem.current.SetSelectedGameObject(bubbleTransform.gameObject);
            // FindAirBaseEnemy bubbles get an extra posOffset of (0, 250); other rows use default
            // placement.
            if (wait2DispBubbleMapLogItem.LogType == MapLogType.FindAirBaseEnemy)
            {
                MonoSingletonAC<BubbleManager>.Inst //
                    .Show("BubbleMapLog", BubbleDirection.Down, PageParam.Hash("title", wait2DispBubbleMapLogItem.GetBubbleTitle(), "msg", wait2DispBubbleMapLogItem.GetBubbleDesc(), "posOffset", new Vector2(0, 250)));
            }
            else
            {
                MonoSingletonAC<BubbleManager>.Inst //
                    .Show("BubbleMapLog", BubbleDirection.Down, PageParam.Hash("title", wait2DispBubbleMapLogItem.GetBubbleTitle(), "msg", wait2DispBubbleMapLogItem.GetBubbleDesc()));
            }

            // The pending row is consumed, so a later focus message cannot show it again.
            wait2DispBubbleMapLogItem = null;
        }
    }
}
