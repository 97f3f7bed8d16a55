/*
 * Runs an event page where diamonds buy one or ten draws from a ring of configured rewards, a
 * blueprint count reaching 100 lets the player create the event plane, and draw history and bonus
 * attributes open on request. OnBringIn loads the active config, fills RewardList, starts the
 * endless ring rotation and subscribes Refresh to profile updates, and OnDismiss undoes these. A
 * draw goes purchase, server request, then either an immediate _onAnimFinish or the DoAnim
 * coroutine, which spins a highlight around the ring for each drawn index before calling it.
 * _canRefresh stays false from the purchase callback until that completion step, and IsInAnim with
 * ResetAnim tracks the hot-area mask shown during spins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GA;
using UGUIExtend;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using static VelviVo.PageHepler;

namespace VelviVo
{
    public class EggPlane_Draw : AbstractPage
    {
        public string ImgTitle
        {
            get => _privateImgTitleProperty.GetValue();
            set => _privateImgTitleProperty.SetValue(value, false);
        }
        private readonly UIBinding.Property<string> _privateImgTitleProperty = new UIBinding.Property<string>();

        public string Time
        {
            get => _privateTimeProperty.GetValue();
            set => _privateTimeProperty.SetValue(value, false);
        }
        private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();

        public string IconPlane
        {
            get => _privateIconPlaneProperty.GetValue();
            set => _privateIconPlaneProperty.SetValue(value, false);
        }
        private readonly UIBinding.Property<string> _privateIconPlaneProperty = new UIBinding.Property<string>();

        public string PlaneName
        {
            get => _privatePlaneNameProperty.GetValue();
            set => _privatePlaneNameProperty.SetValue(value, false);
        }
        private readonly UIBinding.Property<string> _privatePlaneNameProperty = new UIBinding.Property<string>();

        public int BlueprintNum
        {
            get => _privateBlueprintNumProperty.GetValue();
            set => _privateBlueprintNumProperty.SetValue(value, false);
        }
        private readonly UIBinding.IntProperty _privateBlueprintNumProperty = new UIBinding.IntProperty();

        /// <summary>
        /// Holds one item per entry of Config.DrawRewards, fetched by index through
        /// UIBindingHelper.GetItem. An item's Alpha is the spin highlight: 0 is unlit and 1 is lit.
        /// </summary>
        public UIBinding.Collection<EggPlaneDrawItem> RewardList { get; } = new();

        public string CreateNum
        {
            get => _privateCreateNumProperty.GetValue();
            set => _privateCreateNumProperty.SetValue(value, false);
        }
        private readonly UIBinding.Property<string> _privateCreateNumProperty = new UIBinding.Property<string>();

        public int OnePrice
        {
            get => _privateOnePriceProperty.GetValue();
            set => _privateOnePriceProperty.SetValue(value, false);
        }
        private readonly UIBinding.IntProperty _privateOnePriceProperty = new UIBinding.IntProperty();

        public bool OneEnough
        {
            get => _privateOneEnoughProperty.GetValue();
            set => _privateOneEnoughProperty.SetValue(value, false);
        }
        private readonly UIBinding.BoolProperty _privateOneEnoughProperty = new UIBinding.BoolProperty();

        public int TenPrice
        {
            get => _privateTenPriceProperty.GetValue();
            set => _privateTenPriceProperty.SetValue(value, false);
        }
        private readonly UIBinding.IntProperty _privateTenPriceProperty = new UIBinding.IntProperty();

        public bool TenEnough
        {
            get => _privateTenEnoughProperty.GetValue();
            set => _privateTenEnoughProperty.SetValue(value, false);
        }
        private readonly UIBinding.BoolProperty _privateTenEnoughProperty = new UIBinding.BoolProperty();

        public bool CanCreate
        {
            get => _privateCanCreateProperty.GetValue();
            set => _privateCanCreateProperty.SetValue(value, false);
        }
        private readonly UIBinding.BoolProperty _privateCanCreateProperty = new UIBinding.BoolProperty();

        public bool SkipAnim
        {
            get => _privateSkipAnimProperty.GetValue();
            set => _privateSkipAnimProperty.SetValue(value, false);
        }
        private readonly UIBinding.BoolProperty _privateSkipAnimProperty = new UIBinding.BoolProperty();

        public bool HasPlane
        {
            get => _privateHasPlaneProperty.GetValue();
            set => _privateHasPlaneProperty.SetValue(value, false);
        }
        private readonly UIBinding.BoolProperty _privateHasPlaneProperty = new UIBinding.BoolProperty();

        public string IconAttr
        {
            get => _privateIconAttrProperty.GetValue();
            set => _privateIconAttrProperty.SetValue(value, false);
        }
        private readonly UIBinding.Property<string> _privateIconAttrProperty = new UIBinding.Property<string>();

        public string ImgBtn
        {
            get => _privateImgBtnProperty.GetValue();
            set => _privateImgBtnProperty.SetValue(value, false);
        }
        private readonly UIBinding.Property<string> _privateImgBtnProperty = new UIBinding.Property<string>();

        /// <summary>
        /// Set from the blueprint count alone (at least 100), while CanCreate comes from the
        /// profile's CanCreateEggPlane.
        /// </summary>
        public bool IsCreateEnough
        {
            get => _privateIsCreateEnoughProperty.GetValue();
            set => _privateIsCreateEnoughProperty.SetValue(value, false);
        }
        private readonly UIBinding.BoolProperty _privateIsCreateEnoughProperty = new UIBinding.BoolProperty();

        public DOTweenAnimation planeAnimation;

        public ParticleSystem createSuccessParticle;

        [Header("转圈")]
        public int backgroundScrollSpeed = 30; // 背景转的速度（度/秒）
        public CircleLayoutGroup listLayout; // listBg上的CircleLayoutGroup
        public RectTransform listBg; // 转的物体
        /// <summary>
        /// Full laps the highlight makes before it stops on each drawn index; see DoAnim.
        /// </summary>
        public int circleCnt;
        /// <summary>
        /// Per-step delay in seconds of the spin highlight, interpolated from x to y through curve
        /// over one spin.
        /// </summary>
        public Vector2 intervalRange = new Vector2(0.1f, 0.5f);
        public RectTransform skipAnimTrans;
        /// <summary>
        /// Pause in seconds after each landing before the next spin starts.
        /// </summary>
        public float rewardDelay = 0.5f;
        public AnimationCurve curve;

        [Header("闪烁")]
        public int twinkleCount = 2;
        public float twinkleInterval = 0.3f;
        public AnimationCurve twinkleCurve;

        private Dravinix.EggPlaneConfig Config { get; set; }

        // 滚动动画的Tween引用
        private Tweener _tween;
        /// <summary>
        /// False while a draw's result is pending or animating; Refresh returns early then.
        /// </summary>
        private bool _canRefresh;
        /// <summary>
        /// Completion step of the latest draw, built in Draw and invoked from DoAnim, the skip
        /// toggle or OnDismiss.
        /// </summary>
        private Action _onAnimFinish;
        /// <summary>
        /// Running DoAnim coroutine, stopped before a new draw and in ResetAnim.
        /// </summary>
        private Coroutine _anim;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            if (!IsReturning)
            {
                planeAnimation.DORestart();
            }

            // Rotates listBg forever. Each 1-second loop moves z by -backgroundScrollSpeed, and
            // LoopType.Incremental adds that delta again on every loop. For z = 10 and speed 30
            // the targets are -20, then -50, then -80. The % 360 keeps the first target within one
            // turn of the start without changing the -30 step.
            _tween = DOTween.To(() => listBg.eulerAngles.z, angle =>
                    {
                        var euler = listBg.eulerAngles;
                        euler.z = angle;
                        listBg.eulerAngles = euler;
                        // Each frame the layout's startAngle is set to the negated rotation, and
                        // the layout is marked for rebuild so item placement follows it.
                        listLayout.startAngle = -angle;
                        LayoutRebuilder.MarkLayoutForRebuild((RectTransform)listLayout.transform); // 仅刷新布局（不影响背景旋转）
                    }, (listBg.eulerAngles.z - backgroundScrollSpeed) % 360, 1f)
                .SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Incremental);

            // Paired with RemoveListener in OnDismiss. Profile changes rerun Refresh, which does
            // nothing while _canRefresh is false.
            Messenger.AddListener("UserProfileUpdate", Refresh);

            Config = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            IconAttr = "Icon_Themed_" + Config.ImgPrefix;
            var rewards = Config.DrawRewards;
            // Items start unlit; DoAnim lights them by position.
            for (int i = 0; i < rewards.Count; i++)
            {
                var item = UIBinding.UIBindingHelper.GetItem<EggPlaneDrawItem>(i, RewardList);
                item.Init(rewards[i]);
                item.Alpha = 0;
            }

            SkipAnim = ProfileMgr.LocalUserProfile.EggPlaneDrawSkip;

            // Reset here so that a draw left pending when the page was dismissed cannot keep the
            // counters frozen on the next visit.
            _canRefresh = true;
            var lan = LanguageManager.IsChinese() ? "CH" : "EN";
            ImgTitle = Config.ImgPrefix + "_Title_" + lan + "_02";
            PlaneName = LocalizeUtils.GetPlaneName(Config.EggPlaneCode);
            OnePrice = Config.OnePrice;
            TenPrice = Config.TenPrice;
            IconPlane = Config.ImgPrefix + "_Plane";
            Time = ActivityInfo.GetTime(Config.StartTime, Config.EndTime);
            // Clears any leftover IsInAnim and hides the hot-area mask before the first Refresh.
            ResetAnim();
            
            Refresh();
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            CancelInvoke();
            // A draw still spinning is finished at once, so its refresh and reward popup still
            // happen when the page is left.
            if (IsInAnim)
            {
                ResetAnim();
                _onAnimFinish?.Invoke();
            }
            StopAllCoroutines();
            _tween?.Kill();
        }

        private void Refresh()
        {
            if (!_canRefresh)
            {
                return;
            }

            BlueprintNum = ProfileMgr.EggPlaneProfile.BlueprintNum;
            HasPlane = ProfileMgr.EggPlaneProfile.OwnEggPlane(Config.EggPlaneCode);

            // Creation needs 100 blueprints. For example, 73 shows "73/100" and sets
            // IsCreateEnough to false.
            CreateNum = $"{BlueprintNum}/100";
            IsCreateEnough = BlueprintNum >= 100;
            CanCreate = ProfileMgr.EggPlaneProfile.CanCreateEggPlane();
            // Button art priority: an owned plane comes first, then CanCreate, otherwise the gray
            // button.
            if (HasPlane)
            {
                ImgBtn = "Btn_sunken";
            }
            else if (CanCreate)
            {
                ImgBtn = "H_BTN_Orange_S";
            }
            else
            {
                ImgBtn = "H_BTN_Gray_S";
            }

            // Diamond checks for the two draw buttons, using the prices set in OnBringIn.
            OneEnough = ResHelper.IsResEnough("diamond", OnePrice, false);
            TenEnough = ResHelper.IsResEnough("diamond", TenPrice, false);
        }

        public void OnTapOne()
        {
            Draw(false);
        }

        public void OnTapTen()
        {
            Draw(true);
        }

        private void Draw(bool isTen)
        {
            // Stops an earlier spin that is still running before this draw starts its own.
            if (_anim != null)
            {
                StopCoroutine(_anim);
            }

            // Ownership is captured before buying so the completion step can tell whether a BZ
            // reward is the first copy of the plane.
            var oldHasPlane = ProfileMgr.EggPlaneProfile.OwnEggPlane(Config.EggPlaneCode);

            var price = isTen ? Config.TenPrice : Config.OnePrice;
            // The callback runs when the purchase workflow proceeds. From there, refresh stays off
            // until _onAnimFinish runs.
            PurchaseWorkflow.Inst.StartPurchase(new ResCost("diamond", price), () =>
            {
                _canRefresh = false;

                Client.BlockedRequest("EggPlaneLogic:Draw", isTen).OnRequestSuccess(result =>
                {
                    // The reply carries draw.indexes, the ring positions hit in order, and
                    // draw.rewards, which becomes reward items for the popup and analytics.
                    var draw = DataUtil.TryGetDictionary(result, "draw");
                    var indexes = DataUtil.TryGetIntList(draw, "indexes");
                    var rewards = DataUtil.TryGetDictionary(draw, "rewards");
                    var rewardList =
                        RewardResponseHandler.ExtractGeneralRewardItems(rewards);
                    // Runs after the spin, or at once when skipping. It restores refreshing and
                    // shows the reward popup, passing ResetRewardList as a callback. It then
                    // checks only the first BZ reward: if the plane was not owned before the draw,
                    // it stores scene data to show the plane.
                    _onAnimFinish = () =>
                    {
                        _canRefresh = true;
                        Refresh();
                        Workflow_ShowRewardBalance(rewardList, ResetRewardList, null);
                        foreach (var reward in rewardList)
                        {
                            if (reward.k1 == "BZ")
                            {
                                if (oldHasPlane == false)
                                {
                                    SGData.Put("@ShowPlaneCode", Config.PlaneCode, SGData.DataScope.Scene);
                                    SGData.Put("@ShowEggPlaneCode", Config.EggPlaneCode, SGData.DataScope.Scene);
                                    return;
                                }

                                break;
                            }
                        }
                    };

                    // With skipping on, no coroutine runs and IsInAnim stays false.
                    if (SkipAnim)
                    {
                        _onAnimFinish.Invoke();
                    }
                    else
                    {
                        _anim = StartCoroutine(DoAnim(indexes));
                    }

                    GameAnalysis.GA_EggPlane_Draw(isTen, rewardList);
                });
            });
        }

        /// <summary>
        /// Turns every ring item off; used before a spin and as the reward popup's callback.
        /// </summary>
        private void ResetRewardList()
        {
            for (int i = 0; i < RewardList.Count; i++)
            {
                RewardList.GetItem(i).Alpha = 0;
            }
        }

        public bool IsInAnim { get; set; }

        private IEnumerator DoAnim(List<int> indexes)
        {
            IsInAnim = true;
            // The hot-area mask targets skipAnimTrans during the spin; ResetAnim in the finally
            // block hides it again.
            PageMgr.ShowTipPage(nameof(PopPage_HotAreaMask), PageParam.Hash("targetRect", skipAnimTrans));
            try
            {
                ResetRewardList();
                EggPlaneDrawItem lastItem = null;

                for (int i = 0; i < indexes.Count; i++)
                {
                    var index = indexes[i];
                    // Steps for this spin are circleCnt full laps plus index + 1, always starting
                    // at position 0. With circleCnt 2, 8 rewards and index 3, cnt is 20, and the
                    // last step j = 19 lands on 19 % 8 = 3.
                    var cnt = circleCnt * Config.DrawRewards.Count + index + 1;
                    for (int j = 0; j < cnt; j++)
                    {
                        var jj = j % RewardList.Count;
                        // Before the highlight moves on, the previous item stays lit only if an
                        // earlier spin already won its position (the first i entries of indexes),
                        // so past results remain visible.
                        if (lastItem != null)
                        {
                            var repeat = indexes.FindIndex(0, i, data => data == lastItem.PositionIndex) >= 0;
                            lastItem.Alpha = repeat ? 1 : 0;
                        }

                        lastItem = RewardList.GetItem(jj);
                        lastItem.Alpha = 1;
                        // Progress j/cnt, passed through curve, picks the delay between
                        // intervalRange.x and intervalRange.y, so the curve shapes how the spin
                        // speeds up or slows down.
                        var waitSec = Mathf.Lerp(intervalRange.x, intervalRange.y, curve.Evaluate(j * 1f / cnt));
                        yield return Yielders.GetWaitForSeconds(waitSec);
                    }

                    // The landed item blinks: its alpha drops to 0 and fades back to 1, repeated
                    // twinkleCount times, each over twinkleInterval seconds.
                    if (lastItem != null)
                    {
                        lastItem.Alpha = 0;
                        var item = lastItem;
                        DOTween.To(() => item.Alpha, alpha => { item.Alpha = alpha; }, 1f, twinkleInterval)
                            .SetLoops(twinkleCount)
                            .SetEase(twinkleCurve);
                    }

                    yield return Yielders.GetWaitForSeconds(rewardDelay);
                }

                // Reached only after every spin has played.
                _onAnimFinish?.Invoke();
            }
            finally
            {
                ResetAnim();
            }
        }

        public void OnTapCreate()
        {
            if (ProfileMgr.EggPlaneProfile.OwnEggPlane(Config.EggPlaneCode))
            {
                TipsMgr.Inst.Create("AlreadyOwned");
                return;
            }

            // Uses BlueprintNum as last set by Refresh.
            if (BlueprintNum < 100)
            {
                TipsMgr.Inst.Create("NotEnoughEggBlueprintTip");
                return;
            }

            // On success, the particles and the scene data for showing the plane fire immediately,
            // and the reward popup for one BZ item follows 2 seconds later.
            Client.BlockedRequest("EggPlaneLogic:CreateEggPlane").OnRequestSuccess(_ =>
            {
                Invoker.Inst.InvokeDelay(() =>
                {
                    Workflow_ShowRewardBalance(new List<RewardContentItem> { new RewardContentItem("BZ-" + Config.EggPlaneCode + ":1") }, null, null);
                }, 2f);

                createSuccessParticle.Play();
                SGData.Put("@ShowPlaneCode", Config.PlaneCode, SGData.DataScope.Scene);
                SGData.Put("@ShowEggPlaneCode", Config.EggPlaneCode, SGData.DataScope.Scene);

                GameAnalysis.GA_EggPlane_Draw_Create();
            });
        }

        public async void OnTapRecord()
        {
            Dictionary<string, List<string>> recordDataDic = new();
            // records is a JSON string. When it is missing or empty, the popup opens with no data
            // and shows its emptyTip.
            var records = DataUtil.TryGetString(await Client.BlockedRequest("EggPlaneLogic:GetDrawRecords"), "records");
            if (!string.IsNullOrEmpty(records))
            {
                // Each record is a two-element list: a timestamp and the list of won ring indexes.
                var recordDataList = Dravinix.MiniJSON.Json.Deserialize<List<object>>(records);
                List<(long time, List<object> indexes)> dataTupleList = new List<(long time, List<object> indexes)>();
                foreach (List<object> recordData in recordDataList)
                {
                    var time = (long)recordData[0];
                    var indexes = (List<object>)recordData[1];
                    dataTupleList.Add((time, indexes));
                }
                // Sorts newest first by negating the comparison.
                dataTupleList.Sort((data1, data2) => -data1.time.CompareTo(data2.time));

                foreach (var dataTuple in dataTupleList)
                {
                    // Entries are grouped under the user-zone date yyyy.M.d. Each line is
                    // HH:mm:ss, a non-breaking space, the tip text and the highlighted rewards.
                    var dateTime = TimeUtil.GetDateTimeAtUserZone(dataTuple.time);
                    var timeFormat = dateTime.ToString("yyyy.M.d");
                    if (!recordDataDic.TryGetValue(timeFormat, out var timeList))
                    {
                        timeList = new();
                        recordDataDic[timeFormat] = timeList;
                    }

                    var rewardStrTemp = string.Empty;
                    foreach (var index in dataTuple.indexes)
                    {
                        var reward = Config.DrawRewards[int.Parse(index.ToString())];
                        var rewardName = LocalizeUtils.GetRewardResName(reward);
                        // Each won index maps back to Config.DrawRewards and is written as name,
                        // x, amount and 、. The trailing 、 is trimmed below.
                        rewardStrTemp += $"{rewardName}x{reward.amount}、";
                    }

                    var rewardStr = LanguageManager.GetValue("EggPlaneDrawGetTip") +
                         LocalizeUtils.FormatStringHighlight(rewardStrTemp.TrimEnd('、'), "#263C80");
                    timeList.Add($"{dateTime:HH:mm:ss}\u00A0{rewardStr}");
                }
            }

            // dataArr flattens the groups into date, string array, date, string array, and so on.
            PageMgr.ShowPopPage(nameof(PopPage_Info), PageParam.Hash(
                "title", LanguageManager.GetValue("DrawRecord"),
                "dataArr", recordDataDic.SelectMany(kv => new object[]
                {
                    kv.Key,
                    kv.Value.ToArray()
                }).ToArray(),
                "emptyTip", LanguageManager.GetValue("NoDrawRecord")
            ));
        }

        public void OnTapViewPlane()
        {
            var planeCode = Config.PlaneCode;
            var eggPlaneCode = Config.EggPlaneCode;
            // Focusing the plane and recording it as shown happen only when the config names a
            // plane; the lab page opens either way.
            if (!string.IsNullOrEmpty(planeCode))
            {
                Han.Inst.FocusPlane(planeCode, eggPlaneCode);
                ProfileMgr.LocalUserProfile.SetShownEggPlane(planeCode, eggPlaneCode);
            }
            
            ToLabPage();
        }

        public void OnTapSkipAnim()
        {
            // The choice is saved to the local profile. Turning skip on mid-spin stops the spin
            // and runs the completion step at once.
            SkipAnim = !SkipAnim;
            ProfileMgr.LocalUserProfile.EggPlaneDrawSkip = SkipAnim;
            if (SkipAnim && IsInAnim)
            {
                ResetAnim();
                _onAnimFinish?.Invoke();
            }
        }

        /// <summary>
        /// Stops the spin, clears IsInAnim and hides the mask. It does not run _onAnimFinish, so
        /// callers that need the result invoke it themselves.
        /// </summary>
        private void ResetAnim()
        {
            if (_anim != null)
            {
                StopCoroutine(_anim);
            }

            IsInAnim = false;
            PageMgr.Hide(nameof(PopPage_HotAreaMask));
        }

        public void OnTapBlueprint()
        {
            // Bubble text is split on newlines: line one becomes the title and line two the
            // message.
            var content = LocalizeUtils.GetOARewardBubbleContent($"_R-{Config.BlueprintResId}").Split('\n');
            MonoSingletonAC<BubbleManager>.Inst.Show("PartsBubble", BubbleDirection.Top, PageParam.Hash("title", content[0], "msg", content[1], "buttonActive", false, "imgId", 1));
        }
        
        public void OnTapAttr()
        {
            var addAttrConfig = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneAttrAdd(Config.EggPlaneCode);
            // Builds one line per attribute bonus as name+value. MoveSpeedAbs and MaginAttrAdd
            // show as percentages, so 0.05 becomes 5%.
            var msg = string.Join('\n', addAttrConfig.AttrAdds.Select(kv =>
            {
                var val = kv.Value.AttrVal;
                var s = $"{val}";
                if (kv.Key == PlaneAttrType.MoveSpeedAbs || kv.Key == PlaneAttrType.MaginAttrAdd)
                {
                    s = $"{val * 100}%";
                }
                return LocalizeUtils.GetPlaneAttrName(kv.Key) + "+" + s;
            }));
            MonoSingletonAC<BubbleManager>.Inst.Show("AttrBubble", BubbleDirection.Top, PageParam.Hash(
                "title", LanguageManager.GetValue($"EggPlaneExtraAttribute_{Config.Id}"),
                "msg", msg)
            );
        }
    }
}
