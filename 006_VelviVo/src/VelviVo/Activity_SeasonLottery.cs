/*
 * Runs a season lottery page with two views: a spinning wheel of up to eight reward cells, and an
 * exchange list. Each tap first checks the in-flight spin flag, the season state and the cost,
 * then calls DoLottery, which sends the draw request. On success it queues the cell index of each
 * drawn reward identifier. TurnTableOnce and PlayTurnTableAnimation use up that queue one spin at
 * a time, and ShowGotRewards ends the chain by clearing the spin flag and showing the collected
 * rewards. OnUserProfileUpdate runs on bring-in and on every profile update message, and refreshes
 * the season, balances and button states that the taps read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Dravinix;
using GA;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UIBinding;
using EasingUtils = EasingCurvesUtil;

namespace VelviVo
{
    public class Activity_SeasonLottery : AbstractPage
    {
        /// <summary>
        /// 0 shows the wheel view and 1 shows the exchange view. OnBringIn and OnTapBack set 0,
        /// OnTapExchange sets 1, and OnUserProfileUpdate rebuilds the exchange list only while the
        /// value is 1.
        /// </summary>
        private readonly IntProperty _privatePageIndexProperty = new IntProperty();
        public int PageIndex
        {
            get => _privatePageIndexProperty.GetValue();
            set => _privatePageIndexProperty.SetValue(value);
        }

        /// <summary>
        /// Z rotation of the wheel in degrees. PlayTurnTableAnimation writes it every frame, and
        /// UpdateItemEuler passes it to each cell.
        /// </summary>
        private readonly Property<Vector3> _privateTableEulerProperty = new Property<Vector3>();
        public Vector3 TableEuler
        {
            get => _privateTableEulerProperty.GetValue();
            set => _privateTableEulerProperty.SetValue(value);
        }

        /// <summary>
        /// Z rotation of the pointer. It keeps its end angle between spins, and the next spin's
        /// target math takes its gap from the wheel into account.
        /// </summary>
        private readonly Property<Vector3> _privateArrowEulerProperty = new Property<Vector3>();
        public Vector3 ArrowEuler
        {
            get => _privateArrowEulerProperty.GetValue();
            set => _privateArrowEulerProperty.SetValue(value);
        }

        private readonly Property<string> _privateTimeProperty = new Property<string>();
        public string Time
        {
            get => _privateTimeProperty.GetValue();
            set => _privateTimeProperty.SetValue(value);
        }

        private readonly IntProperty _privateScoreProperty = new IntProperty();
        public int Score
        {
            get => _privateScoreProperty.GetValue();
            set => _privateScoreProperty.SetValue(value);
        }

        private readonly IntProperty _privateFragmentProperty = new IntProperty();
        public int Fragment
        {
            get => _privateFragmentProperty.GetValue();
            set => _privateFragmentProperty.SetValue(value);
        }

        /// <summary>
        /// True when a free draw is flagged or Score covers OnceCost. When false, OnTapOnce opens
        /// the shortfall page instead of drawing.
        /// </summary>
        private readonly BoolProperty _privateOnceEnoughProperty = new BoolProperty();
        public bool OnceEnough
        {
            get => _privateOnceEnoughProperty.GetValue();
            set => _privateOnceEnoughProperty.SetValue(value);
        }

        private readonly Property<string> _privateOnceTipProperty = new Property<string>();
        public string OnceTip
        {
            get => _privateOnceTipProperty.GetValue();
            set => _privateOnceTipProperty.SetValue(value);
        }

        private readonly IntProperty _privateOnceCostProperty = new IntProperty();
        public int OnceCost
        {
            get => _privateOnceCostProperty.GetValue();
            set => _privateOnceCostProperty.SetValue(value);
        }

        /// <summary>
        /// The profile's free-draw flag combined with the season being open. DoLottery reads it to
        /// decide whether a single draw counts as paid.
        /// </summary>
        private readonly BoolProperty _privateHasFreeOnceProperty = new BoolProperty();
        public bool HasFreeOnce
        {
            get => _privateHasFreeOnceProperty.GetValue();
            set => _privateHasFreeOnceProperty.SetValue(value);
        }

        private readonly BoolProperty _privateFiveEnoughProperty = new BoolProperty();
        public bool FiveEnough
        {
            get => _privateFiveEnoughProperty.GetValue();
            set => _privateFiveEnoughProperty.SetValue(value);
        }

        private readonly Property<string> _privateFiveTipProperty = new Property<string>();
        public string FiveTip
        {
            get => _privateFiveTipProperty.GetValue();
            set => _privateFiveTipProperty.SetValue(value);
        }

        private readonly IntProperty _privateFiveCostProperty = new IntProperty();
        public int FiveCost
        {
            get => _privateFiveCostProperty.GetValue();
            set => _privateFiveCostProperty.SetValue(value);
        }

        /// <summary>
        /// Follows whether the stored skip id equals the current season id, so the choice no longer
        /// applies once a different season is active.
        /// </summary>
        private readonly BoolProperty _privateAnimSkipProperty = new BoolProperty();
        public bool AnimSkip
        {
            get => _privateAnimSkipProperty.GetValue();
            set => _privateAnimSkipProperty.SetValue(value);
        }

        /// <summary>
        /// Uses the same season-id match as AnimSkip, set in OnTapExchange and toggled in
        /// OnTapExchangeRemind.
        /// </summary>
        private readonly BoolProperty _privateDisableRemindExchangeProperty = new BoolProperty();
        public bool DisableRemindExchange
        {
            get => _privateDisableRemindExchangeProperty.GetValue();
            set => _privateDisableRemindExchangeProperty.SetValue(value);
        }

        private readonly Property<string> _privateLeftTimeProperty = new Property<string>();
        public string LeftTime
        {
            get => _privateLeftTimeProperty.GetValue();
            set => _privateLeftTimeProperty.SetValue(value);
        }
        
        /// <summary>
        /// Wheel cells, built in OnCreate. GetTurnTableItemIndex searches this list by reward
        /// identifier.
        /// </summary>
        public Collection<SeasonLotteryTurnTableItem> ItemList { get; } = new Collection<SeasonLotteryTurnTableItem>();
        
        public Collection<SeasonLotteryExchangeItem> ExchangeList { get; } = new Collection<SeasonLotteryExchangeItem>();
        
        /// <summary>
        /// Cell index for the spin about to start. TurnTableOnce sets it from the queue just before
        /// PlayTurnTableAnimation reads it on its first frame.
        /// </summary>
        private int _targetCellIndex;
        /// <summary>
        /// Cell indexes of one draw request, in the order the response listed them. Each spin takes
        /// one, and CleanTweenData empties the queue.
        /// </summary>
        private readonly Queue<int> _targetCellIndexList = new Queue<int>();
        
        public float rotateDuration = 3.0f;  // 总旋转时间
        public float turntableStopTime = 2f;  // 转盘停止的时间

        /// <summary>
        /// Rewards of the current draw, shown when the spins finish. The capacity of 5 matches the
        /// largest draw button.
        /// </summary>
        private readonly List<RewardContentItem> _gotRewards = new List<RewardContentItem>(5);

        /// <summary>
        /// Replaced on every OnUserProfileUpdate. The tap handlers and UpdateLeftTime read it, so
        /// it must be assigned before any of them run.
        /// </summary>
        private SeasonLotterySeasonCfgItem CurrentSeason;
        
        /// <summary>
        /// True from the first frame of a spin until ShowGotRewards or OnDismiss. The draw,
        /// exchange, log and score taps return early while it is set.
        /// </summary>
        private bool _isTweening;
        
        public void OnTapInfo()
        {
            // IsOpen is called with false here, while the draw taps pass true.
            if (!CurrentSeason.IsOpen(false))
            {
                return;
            }
            var st = CurrentSeason.StartTime;
            var et = CurrentSeason.EndTime;
            var ct = CurrentSeason.CloseTime;

            // The draw window runs from start to end, and the exchange window runs from start to
            // close.
            var activeTime = ActivityInfo.GetTime(st, et, true);
            var closeTime = ActivityInfo.GetTime(st, ct, true);
            
            var timeStr = LanguageManager.GetAddColonValue("DrawTime") + activeTime + "\n" +
                          LanguageManager.GetAddColonValue("ExchangTime") + closeTime;
            
            var probList = CfgDataCollection.GetSeasonLotteryCfgData().GetGoodsProbList();
            // The probability list is read now, but the callback builds its rows only when the
            // info page invokes it with its own context.
            PageHepler.ShowInfoPageWithTitle(LanguageManager.GetValue("EventDetails"),
                LanguageManager.GetValue("ActivityTime"), timeStr, LanguageManager.GetValue("EventDetails"), LanguageManager.GetValue("SeasonLotteryRuleDes"),
                LanguageManager.GetValue("ExtractProbability"), ("PopPage_Info_RewardProb", new Action<MonoBehaviourContext>((context) =>
                {
                    PopPage_Info_RewardProb popPage_Info_RewardProb = (PopPage_Info_RewardProb)context;
                    List<(string resName, string probStr)> probStrList = new();
                    for (int i = 0; i < probList.Count; i++)
                    {
                        var goodsProbItem = probList[i];
                        var goodsItem = goodsProbItem.Item1;
                        string resName = LocalizeUtils.GetRewardResName(goodsItem);
                        // Each row pairs the localized name and amount with the probability as a
                        // whole percent. For example, prob 0.25 gives "25%", and 0.1234 becomes
                        // 12.34, formatted as "12%".
                        probStrList.Add((
                            $"{resName}x{goodsItem.amount}",
                            $"{goodsProbItem.prob * 100:##}%"));
                    }

                    popPage_Info_RewardProb.Init(probStrList);
                }))
            );
        }
        
        public void ShowScoreBubble()
        {
            ActivityManager.Inst.ShowOARewardBubble(new RewardContentItem("_R-247:1"));
        }
        
        public void PlusScore()
        {
            if (_isTweening)
            {
                return;
            }
            if (!CurrentSeason.IsOpen(true))
            {
                TipsMgr.Inst.Create("EventEndTip");
                return;
            }
            // Opens the same page that the shortfall dialog opens through its exchange action.
            OpenTransformPage();
        }
        
        public void ShowFragmentBubble()
        {
            ActivityManager.Inst.ShowOARewardBubble(new RewardContentItem("_R-995:1"));
        }
        
        public void OnTapExchange()
        {
            if (_isTweening)
            {
                return;
            }
            PageIndex = 1;
            // Compared with the current season id, so a disable stored during a different season
            // does not apply.
            DisableRemindExchange = ProfileMgr.LocalUserProfile.GetSeasonLotteryDisableRemindExchangeId() == CurrentSeason.Id;
            // Updates the countdown at once and then every second, until OnTapBack, OnDismiss or
            // expiry cancels it.
            InvokeRepeating(nameof(UpdateLeftTime), 0, 1);
            
            RefreshExchangeItems();
        }
        
        public void OnTapLog()
        {
            if (_isTweening)
            {
                return;
            }
            PageMgr.ShowTipPage("PopPage_SeasonLotteryLog");
        }
        
        public void OnTapOnce()
        {
            if (_isTweening)
            {
                return;
            }
            if (!CurrentSeason.IsOpen(true))
            {
                TipsMgr.Inst.Create("EventEndTip");
                return;
            }
            // OnceEnough and FiveEnough come from the last OnUserProfileUpdate, not from a fresh
            // read of the profile.
            if (!OnceEnough)
            {
                ShowNotEnoughPage();
                return;
            }
            DoLottery(1);
        }
        
        public void OnTapFive()
        {
            if (_isTweening)
            {
                return;
            }
            if (!CurrentSeason.IsOpen(true))
            {
                TipsMgr.Inst.Create("EventEndTip");
                return;
            }
            if (!FiveEnough)
            {
                ShowNotEnoughPage();
                return;
            }
            DoLottery(5);
        }
        
        public void OnTapSkipTween()
        {
            AnimSkip = !AnimSkip;
            // Stores the season id while skip is on and 0 while it is off. OnBringIn compares the
            // stored id with the current season.
            ProfileMgr.LocalUserProfile.SetSeasonLotterySkipTweenId(AnimSkip ? CurrentSeason.Id : 0);
        }
        
        public void OnTapBack()
        {
            PageIndex = 0;
            CancelInvoke(nameof(UpdateLeftTime));
        }

        public void OnTapExchangeRemind()
        {
            DisableRemindExchange = !DisableRemindExchange;
            // Stores the season id while reminders are disabled and 0 otherwise, mirroring the
            // skip setting.
            ProfileMgr.LocalUserProfile.SetSeasonLotteryDisableRemindExchange(DisableRemindExchange ? CurrentSeason.Id : 0);
        }
        
        public override void OnCreate()
        {
            // InitTableItems runs only here, so the wheel cells are built once per page instance.
            InitTableItems();
            // The costs must be set before OnUserProfileUpdate compares Score with them. For
            // example, with Score 3, OnceEnough is true and FiveEnough is false.
            OnceCost = 1;
            FiveCost = 5;
        }

        public override void OnBringIn()
        {
            Time = ActivityManager.Inst.GetActivityTime(ActivityType.SeasonLottery);
            PageIndex = 0;
            // The wheel and pointer start aligned at zero each time the page is shown, and the
            // cells are updated to match.
            TableEuler = Vector3.zero;
            ArrowEuler = Vector3.zero;
            UpdateItemEuler();
            // Must run before the AnimSkip line, because it assigns CurrentSeason, whose id that
            // line reads.
            OnUserProfileUpdate();
            AnimSkip = ProfileMgr.LocalUserProfile.GetSeasonLotterySkipTweenId() == CurrentSeason.Id;
            Messenger.AddListener("UserProfileUpdate", OnUserProfileUpdate);
        }

        public override void OnDismiss(bool destroyed)
        {
            // Stopping the coroutines mid-spin means ShowGotRewards never runs, so the spin flag
            // is cleared here to let a later bring-in accept taps.
            _isTweening = false;
            StopAllCoroutines();
            CancelInvoke(nameof(UpdateLeftTime));
            base.OnDismiss(destroyed);
            Messenger.RemoveListener("UserProfileUpdate", OnUserProfileUpdate);
        }
        
        private void OnUserProfileUpdate()
        {
            CurrentSeason = CfgDataCollection.GetSeasonLotteryCfgData().GetActiveSeason();
            Score = ProfileMgr.SeasonLotteryProfile.Score;
            Fragment = ProfileMgr.SeasonLotteryProfile.Fragment;
            // The raw flag feeds OnceTip and OnceEnough, while HasFreeOnce also requires the
            // season to be open.
            var hasFreeOnce = ProfileMgr.SeasonLotteryProfile.HasFreeOnce;
            HasFreeOnce = hasFreeOnce && CurrentSeason.IsOpen(true);
            OnceTip = hasFreeOnce ? LanguageManager.GetValue("Free") : LanguageManager.GetValue("OpenTimes", 1);
            // For example, a false free flag with Score 0 gives false, while a true free flag with
            // Score 0 gives true.
            OnceEnough = hasFreeOnce || Score >= OnceCost;
            FiveTip = LanguageManager.GetValue("OpenTimes", 5);
            FiveEnough = Score >= FiveCost;

            // Exchange items are rebuilt here only while the exchange view is shown; OnTapExchange
            // rebuilds them when that view opens.
            if (PageIndex == 1)
            {
                RefreshExchangeItems();
            }
        }

        private void UpdateLeftTime()
        {
            DateTime closeTime = CurrentSeason.CloseTime;
            DateTime currentTime = TimeManager.Inst.ServerNowTime;
            // Uses server time. A close 90 seconds away passes 90 to FormatTime, and any value at
            // or below 0 ends the countdown.
            double leftTime = (closeTime - currentTime).TotalSeconds;
            if (leftTime <= 0)
            {
                LeftTime = LanguageManager.GetValue("Expired");
                CancelInvoke(nameof(UpdateLeftTime));
                return;
            }
            LeftTime = LanguageManager.GetAddColonValue("EventEndsIn") + TimeFormatter.FormatTime(leftTime);
        }
        
        /// <summary>
        /// Called at the start of each draw, and also passed to the reward display workflow in
        /// ShowGotRewards.
        /// </summary>
        private void CleanTweenData()
        {
            _targetCellIndexList.Clear();
            _gotRewards.Clear();
        }
        
        private void DoLottery(int count)
        {
            CleanTweenData();
            // A single draw counts as paid only when there is no free draw, five draws always
            // count as paid, and any other count stays unpaid.
            var isPaid = false;
            if (count == 1)
            {
                isPaid = !HasFreeOnce;
            }
            else if (count == 5)
            {
                isPaid = true;
            }
            GameAnalysis.GA_GoldCoreTreasure_Turn(isPaid, count);
            // The total is read before the request is sent, then reported together with this
            // draw's count after the response arrives.
            var total = ProfileMgr.SeasonLotteryProfile.TotalCount;
            ProfileMgr.SeasonLotteryProfile.Lottery(count).OnRequestSuccess(t =>
            {
                // Response parts: dr holds the rewards collected for display, realRewards goes
                // only to analytics, and or lists reward identifiers in spin order, separated by
                // commas.
                if (t.TryGetValue("LotteryRwd", out var lotteryResult) && lotteryResult is Dictionary<string, object> result)
                {
                    var rewardDict = result.TryGetDictionary("dr");
                    var originalRewards = result.TryGetString("or", "");
                    List<RewardContentItem> rewards = CfgDataUtils.ParseRewardList(result.TryGetString("realRewards", ""));
                    if (rewardDict != null)
                    {
                        _gotRewards.AddRange(CfgDataUtils.ParseRewardList(rewardDict));
                    }
                    GameAnalysis.GA_GoldCoreTreasureActivity_RewardDraw(rewards);
                    // With an empty or string, no spin and no reward display start from this
                    // response.
                    if (!string.IsNullOrEmpty(originalRewards))
                    {
                        string[] rewardsStrArray = originalRewards.Split(',');
                        EnqueueTurnTableTargetIndex(rewardsStrArray);
                        TurnTableOnce();
                    }
                }
                // Runs whether or not the response contained LotteryRwd.
                GameAnalysis.GA_GoldCoreTreasureActivity_AccumulatedTurns(total, count);
            });
        }
        
        private void EnqueueTurnTableTargetIndex(string[] rwdStrArray)
        {
            foreach (var rwdStr in rwdStrArray)
            {
                // Identifiers with no matching cell are dropped, so a five-draw may queue fewer
                // than five spins. If none match, TurnTableOnce shows the rewards without
                // spinning.
                var index = GetTurnTableItemIndex(rwdStr);
                if (index >= 0)
                {
                    _targetCellIndexList.Enqueue(index);
                }
            }
        }
        
        /// <summary>
        /// Linear search over the wheel cells. It returns the matching cell's PositionIndex rather
        /// than its list index, or -1 when no cell has that identifier. The first match wins when
        /// identifiers repeat.
        /// </summary>
        private int GetTurnTableItemIndex(string res)
        {
            for (int i = 0; i < ItemList.Count; i++)
            {
                var item = ItemList.GetItem(i);
                if (item.CfgItem.identifier == res)
                {
                    return item.PositionIndex;
                }
            }
            return -1;
        }

        private void ShowNotEnoughPage()
        {
            NeedMoreMoneyPage.Show("TreasurePointsInsufficient",
                "ConvertMoreTreasurePoints",
                "Icon_TreasurePoints",
                "Exchange", OpenTransformPage);
        }
        
        private void OpenTransformPage()
        {
            PageMgr.ShowPopPage("PopPage_SeasonLotteryScore");
        }

        /// <summary>
        /// Eight cells of 45 degrees each fill the full 360 degrees.
        /// </summary>
        private const int CellCount = 8;
        private void InitTableItems()
        {
            var index = 0;

            var rewardList = CfgDataCollection.GetSeasonLotteryCfgData().LotteryRewardList;
            var initialOffset = new Vector2(0, 200); // 假设初始位置在正上方
            var cellAngle = 45;
            foreach (var reward in rewardList)
            {
                // Rewards past the eighth are not placed on the wheel.
                if (index >= CellCount)
                {
                    return;
                }
                // Cell i sits at -45·i degrees from the top. Index 0 stays at (0, 200), and index
                // 2 rotates to (200, 0).
                var angle = -cellAngle * index;
                var relativePos = Quaternion.Euler(0, 0, angle) * initialOffset;
                UIBindingHelper.GetItem<SeasonLotteryTurnTableItem>(index++, ItemList)
                    .SetUp(reward, relativePos);
            }
        }

        private void RefreshExchangeItems()
        {
            var index = 0;
            var exchangeCfgList = CfgDataCollection.GetSeasonLotteryCfgData().LotteryExchangeList;
            foreach (var exchangeCfg in exchangeCfgList)
            {
                UIBindingHelper.GetItem<SeasonLotteryExchangeItem>(index++, ExchangeList)
                    .SetUp(exchangeCfg);
            }
            
            // Item slots are reused by position, and index is now the number of configs set up,
            // which is handed to the helper along with the list.
            PageHepler.RemoveMoreoutItem(index, ExchangeList);
        }

        /// <summary>
        /// With skip on, rewards show at once and the queued targets stay until the next draw
        /// clears them. Without skip, an empty queue also shows the rewards at once.
        /// </summary>
        private void TurnTableOnce()
        {
            // Called by DoLottery for the first spin and at the end of each spin for the next one.
            // Turning skip on during a chain ends the chain at the next call.
            if (AnimSkip || _targetCellIndexList.Count == 0)
            {
                ShowGotRewards();
            }
            else
            {
                _targetCellIndex = _targetCellIndexList.Dequeue();
                // Any earlier run is stopped by name before the next spin starts.
                StopCoroutine(nameof(PlayTurnTableAnimation));
                StartCoroutine(PlayTurnTableAnimation());
            }
        }
        
        private IEnumerator PlayTurnTableAnimation()
        {
            // Set here rather than in TurnTableOnce, so it stays true across chained spins until
            // ShowGotRewards.
            _isTweening = true;
            float cellAngle = 45;
            // The cell's target angle relative to the wheel; for example, index 3 gives -135
            // degrees.
            var targetCellEuler = -_targetCellIndex * cellAngle;
            int spinLoops = 3; // 3圈
            // A random extra turn between -360 and 0 degrees, so the wheel stops at a varying
            // angle.
            float offset = -UnityEngine.Random.Range(0f, 360f);
            // For example, an offset of -100 gives 1080 - 100 = 980 degrees of wheel turn.
            var turntableTotalRotation = 360 * spinLoops + offset;
            // DeltaAngle(arrow, wheel) removes the starting gap between the two, and the extra 360
            // adds one lap, so the pointer ends at the wheel's end angle plus targetCellEuler.
            // With both starting at 0, target index 2 and the 980 above: 980 - 90 + 360 = 1250,
            // and 1250 - 980 = 270, which is -90 modulo 360.
            var pointerTotalRotation = turntableTotalRotation + targetCellEuler + 360
                                       + Mathf.DeltaAngle(ArrowEuler.z, TableEuler.z);
            float elapsedTime = 0f;
            var startTurntableRotation = Quaternion.Euler(TableEuler);
            var startPointerRotation = Quaternion.Euler(ArrowEuler);
            while (elapsedTime < rotateDuration)
            {
                elapsedTime += UnityEngine.Time.deltaTime;

                // Wheel progress reaches 1 at turntableStopTime (2 s by default) and pointer
                // progress at rotateDuration (3 s), so the wheel settles a second before the
                // pointer.
                float turntableCurrentRotation = Mathf.Min(elapsedTime / turntableStopTime, 1);
                float pointerCurrentRotation = elapsedTime / rotateDuration;

                turntableCurrentRotation = EasingUtils.easeOutCubic(0, 1, turntableCurrentRotation);
                pointerCurrentRotation = EasingUtils.easeOutCubic(0, 1, pointerCurrentRotation);
                
                var turntablePhaseRotation = turntableTotalRotation * turntableCurrentRotation;
                // Both rotations are about z only, so composing them adds the phase angle to the
                // start angle; eulerAngles returns the result in the range 0 to 360.
                TableEuler = (startTurntableRotation * Quaternion.Euler(0, 0, turntablePhaseRotation)).eulerAngles;
                
                var pointerPhaseRotation = pointerTotalRotation * pointerCurrentRotation;
                ArrowEuler = (startPointerRotation * Quaternion.Euler(0, 0, pointerPhaseRotation)).eulerAngles;
                
                UpdateItemEuler();
                yield return null;
            }
            // The last frame can overshoot the duration, so both values are snapped to their exact
            // totals.
            TableEuler = (startTurntableRotation * Quaternion.Euler(0, 0, turntableTotalRotation)).eulerAngles;
            ArrowEuler = (startPointerRotation * Quaternion.Euler(0, 0, pointerTotalRotation)).eulerAngles;
            UpdateItemEuler();
            // Chains the next queued spin from the wheel's current position, and the last spin
            // hands over to ShowGotRewards.
            if(_targetCellIndexList.Count > 0)
            {
                TurnTableOnce();
            }
            else
            {
                ShowGotRewards();
            }
        }

        private void ShowGotRewards()
        {
            // Clears the spin flag even when there are no rewards to show.
            _isTweening = false;
            if (_gotRewards.Count > 0)
            {
                PageHepler.Workflow_ShowRewardBalance(_gotRewards, CleanTweenData);
            }
        }
        
        private void UpdateItemEuler()
        {
            for (int i = 0; i < ItemList.Count; i++)
            {
                // Every cell receives the wheel's current z angle on each spin frame, after the
                // snap, and on bring-in.
                ItemList.GetItem(i).KeepEuler(TableEuler.z);
            }
        }
    }
}
