/*
 * Drives a medal progress bar for one reward stage and a reward bubble above it. Refresh picks the
 * stage and sets the bar's minimum, maximum and current medal, then starts CheckAndPlaceBubble if
 * no check is running. That coroutine waits until blocking pages are gone and lays out the marker
 * lines. It then either plays the over-half preview tween, whose completion calls
 * PlaceRewardBubble, or calls PlaceRewardBubble at once. isChecking stays true from the
 * coroutine's start until PlaceRewardBubble finishes or returns early, so a Refresh in between
 * starts no second run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class MainMedalLadderContext : UGUIMonoContext
    {
        /// <summary>
        /// Its width is what the medal ratios are multiplied by to place both the lines and the
        /// bubble.
        /// </summary>
        public RectTransform ProgressRect;
        /// <summary>
        /// RefreshLines copies this into every marker line as its LineSize.
        /// </summary>
        public Vector2 lineSize = new Vector2(1, 16);
        
        /// <summary>
        /// startScale is both the scale the preview bubble fades in from and the scale it shrinks
        /// back to. With the defaults it goes 0.8 to 1 and back to 0.8 over 0.5 + 0.5 + 0.5 = 1.5
        /// seconds.
        /// </summary>
        [Header("过半动画参数")]
        // 进入淡入时间
        public float fadeInTime = 0.5f;
        // 淡入后保持时间
        public float keepTime = 0.5f;
        // 待领取消失时间
        public float fadeOutTime = 0.5f;
        // 待领取消失时的动态缩小到的值
        public float startScale = 0.8f;
        // 待领取消失动画类型
        public Ease scaleEase = Ease.OutQuad;

        /// <summary>
        /// These drive PlaceRewardBubble's appear tween. After a 0.3 second delay, alpha goes from
        /// 0 to 1 and scale from remindStartScale to 1 over remindTime, shaped by remindEase; the
        /// default linear curve leaves the timing unchanged.
        /// </summary>
        [Header("可领动画参数")]
        // 进入淡入时间
        public float remindTime = 0.2f;
        // 待领取淡入时的动态缩大到的值
        public float remindStartScale = 0.6f;
        // 待领取大小动画曲线
        public AnimationCurve remindEase = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
        
        #region UI Property

        private readonly BoolProperty _privateVisibleProperty = new BoolProperty();
        private readonly IntProperty _privateCurMedalProperty = new IntProperty();
        private readonly IntProperty _privateMinMedalProperty = new IntProperty();
        private readonly IntProperty _privateMaxMedalProperty = new IntProperty();

        private readonly BoolProperty _privateShowBubbleProperty = new BoolProperty();
        private readonly BoolProperty _privateCanReceiveProperty = new BoolProperty();

        private readonly FloatProperty _privateBubbleAlphaProperty = new FloatProperty();
        private readonly Vector2Property _privateBubblePosProperty = new Vector2Property();
        private readonly Vector3Property _privateBubbleScaleProperty = new Vector3Property();

        private readonly Property<string> _privateRewardIconProperty = new Property<string>();
        private readonly IntProperty _privateAmtProperty = new IntProperty();
        private readonly Property<string> _privateRewardTitleProperty = new Property<string>();

        /// <summary>
        /// Holds one entry per interior reward node; RefreshLines refills it from index zero on
        /// every pass.
        /// </summary>
        private readonly Collection<ProgressDisperseLineContext> _privateLineList = new Collection<ProgressDisperseLineContext>();

        public bool Visible
        {
            get { return _privateVisibleProperty.GetValue(); }
            set { _privateVisibleProperty.SetValue(value, false); }
        }

        public int CurMedal
        {
            get { return _privateCurMedalProperty.GetValue(); }
            set { _privateCurMedalProperty.SetValue(value, false); }
        }

        public int MinMedal
        {
            get { return _privateMinMedalProperty.GetValue(); }
            set { _privateMinMedalProperty.SetValue(value, false); }
        }

        public int MaxMedal
        {
            get { return _privateMaxMedalProperty.GetValue(); }
            set { _privateMaxMedalProperty.SetValue(value, false); }
        }

        public bool ShowBubble
        {
            get { return _privateShowBubbleProperty.GetValue(); }
            set { _privateShowBubbleProperty.SetValue(value, false); }
        }

        public bool CanReceive
        {
            get { return _privateCanReceiveProperty.GetValue(); }
            set { _privateCanReceiveProperty.SetValue(value, false); }
        }

        public float BubbleAlpha
        {
            get { return _privateBubbleAlphaProperty.GetValue(); }
            set { _privateBubbleAlphaProperty.SetValue(value, false); }
        }
        
        public Vector2 BubblePos
        {
            get { return _privateBubblePosProperty.GetValue(); }
            set { _privateBubblePosProperty.SetValue(value, false); }
        }
        
        public Vector3 BubbleScale
        {
            get { return _privateBubbleScaleProperty.GetValue(); }
            set { _privateBubbleScaleProperty.SetValue(value, false); }
        }
 
        public string RewardIcon
        {
            get { return _privateRewardIconProperty.GetValue(); }
            set { _privateRewardIconProperty.SetValue(value, false); }
        }

        public int Amt
        {
            get { return _privateAmtProperty.GetValue(); }
            set { _privateAmtProperty.SetValue(value, false); }
        }

        public string RewardTitle
        {
            get { return _privateRewardTitleProperty.GetValue(); }
            set { _privateRewardTitleProperty.SetValue(value, false);}
        }

        public Collection<ProgressDisperseLineContext> LineList => _privateLineList;
        #endregion

        /// <summary>
        /// The stage whose reward items fill displayItemList; each Refresh sets it again.
        /// </summary>
        private int currentStage;
        /// <summary>
        /// The rank GoToReceive focuses on. PlaceRewardBubble sets it, one past currentStage when
        /// the claimable node is the stage's last item.
        /// </summary>
        private int focusStage;
        private List<LeagueMedalStageRewardItem> displayItemList;
        /// <summary>
        /// Holds the cached ProgressRect width. It is zero until first measured, and RefreshLines
        /// measures it again on every pass.
        /// </summary>
        private float totalWidth;
        /// <summary>
        /// A scene-scoped key that CloseBubble sets and PlaceRewardBubble reads, so a dismissed
        /// bubble stays hidden.
        /// </summary>
        private const string DontShowRewardBubble = "DontShowRewardBubble";
        /// <summary>
        /// True while a check coroutine or its bubble tween is in progress. It keeps Refresh from
        /// starting a second check at the same time.
        /// </summary>
        private bool isChecking;
        
        /// <summary>
        /// Stopping the coroutine mid-wait would otherwise leave isChecking true and block every
        /// later Refresh from starting a new check. DOTween sequences are not coroutines, so a
        /// bubble tween already running can still finish and clear the flag.
        /// </summary>
        void OnDisable()
        {
            StopAllCoroutines();
            isChecking = false;
        }
        

        public void Refresh()
        {
            int curMedal = Singleton<UserProfile>.Inst.Medal;
            var cfgData = CfgDataCollection.GetLeagueMedalStageRewardCfgData();

            // When a stage above 1 still holds an unclaimed reward, the bar shows that stage and
            // is always visible. Otherwise it shows the stage for the current medal count, and
            // hides at stage 1 or at TopMedal and above.
            int minUnObtainedRewardStage = ProfileMgr.MedalProfile.GetMinStageHasReward();
            CanReceive = minUnObtainedRewardStage > 1;
            if (CanReceive)
            {
                currentStage = minUnObtainedRewardStage;
                Visible = true;
            }
            else
            {
                currentStage = cfgData.GetStageByMedal(curMedal);
                
                Visible = currentStage > 1 &&
                          curMedal < MedalProfile.TopMedal;
            }
            
            // The first and last items set the bar's ends, so this list must be non-empty whenever
            // Visible is true.
            displayItemList = cfgData.GetDisplayRewardItemInStage(currentStage);
            
            if (Visible)
            {
                var minItem = displayItemList[0];
                MinMedal = minItem.needMedal;
                
                var maxItem = displayItemList[displayItemList.Count - 1];
                MaxMedal = maxItem.needMedal;
                
                // The clamp keeps the bar from running past its end; for example, 1500 medals
                // against a MaxMedal of 1200 gives a CurMedal of 1200.
                CurMedal = Mathf.Min(curMedal, MaxMedal);
                
                // Unity cannot start a coroutine on an inactive object. When a check is already
                // running, this Refresh only updates the values and leaves bubble placement to
                // that run.
                if(!isChecking && gameObject.activeInHierarchy)
                    StartCoroutine(CheckAndPlaceBubble());
            }
        }

        IEnumerator CheckAndPlaceBubble()
        {
            isChecking = true;
            
            ShowBubble = false;
            // The coroutine waits frame by frame while either level singleton exists. It then
            // waits while any pop page is open, adding 0.1 seconds per loop for closing
            // animations, and finally waits another 0.1 seconds before measuring.
            while (MonoSingleton<Level3>.Exist() || MonoSingleton<Level1>.Exist())
            {
                yield return Yielders.EndOfFrame;
            }
            
            //关页检查
            while (PageMgr.AnyPopPageOn())
            {
                yield return Yielders.EndOfFrame;
                
                // 页面关闭动画检查
                yield return Yielders.GetWaitForSeconds(0.1f); 
            }
            
            yield return Yielders.GetWaitForSeconds(0.1f);

            //计算终点
            if (totalWidth == 0)
            {
                totalWidth = ProgressRect.Width();
            }

            // Lines are laid out before the tween check because RefreshLines measures totalWidth,
            // which the tween then uses to position the bubble.
            RefreshLines();
            // When the preview plays, its OnComplete calls PlaceRewardBubble, so the bubble is
            // placed once on either branch.
            bool willPlayTween = CheckWillGainNode();
            if (!willPlayTween)
            {
                PlaceRewardBubble();
            }
        }

        void RefreshLines()
        {
          
            totalWidth = ProgressRect.Width();
            //渲染单点
            var count = 0;
            // The loop skips index 0 and stops before the last index, so the two end nodes get no
            // line and count ends at Count - 2 (zero for one or two items). For example, MinMedal
            // 1000, MaxMedal 2000, a node at 1250 and a width of 400 give a ratio of 0.25 and an x
            // of 100.
            for (int i = 0; i < displayItemList.Count - 1; i++)
            {
                if (i == 0) continue;
                var item = displayItemList[i];
                var line = LineList.GetItem(count++);
                
                float pos = (float)(item.needMedal - MinMedal) / (MaxMedal - MinMedal);
                line.Icon = "Mask";
                line.AnchorPos = new Vector2(pos * totalWidth, 0);
                line.LineSize = lineSize;
            }

            // The collection is given the number of lines filled on this pass.
            LineList.RemoveMoreoutItem(count);
        }

        /// <summary> 检查是否将进入下一节点，若是则播放过半显示动画 </summary>
        /// <returns>是否播过半动画</returns>
        bool CheckWillGainNode()
        {
            // The preview is only considered when the after-battle flag from PopBool is true;
            // otherwise the plain bubble path runs.
            if (!SGData.PopBool("BackFromPVPBattle", false, SGData.DataScope.Game))
            {
                return false;
            }
            
            //已满级
            if (CurMedal >= MaxMedal)
            {
                return false;
            }

            // leftNode ends as the last item below CurMedal, or the first item if none is below.
            // rightNode is the first item above CurMedal, or the last item if none is above. An
            // item exactly at CurMedal is neither.
            LeagueMedalStageRewardItem leftNode = displayItemList[0];
            LeagueMedalStageRewardItem rightNode = null;
            bool lookForRight = false;
            for (int i = 0; i < displayItemList.Count; i++)
            {
                var item = displayItemList[i];
                if (item.needMedal < CurMedal)
                {
                    leftNode = item;
                }

                if (!lookForRight && item.needMedal > CurMedal)
                {
                    rightNode = item;
                    lookForRight = true;
                }
            }

            if (rightNode == null)
            {
                rightNode = displayItemList[displayItemList.Count - 1];
            }

            int left = leftNode.needMedal;
            int right = rightNode.needMedal;
            
            //只要奖励配置不为空，就都调用过半动画
            //小于或等于一半都不显示
            if (string.IsNullOrEmpty(rightNode.reward) ||
                CurMedal - left <= (right - left) * 0.5) //右边是否过半 小于或等于一半都不显示
            {
                // Progress must be strictly past half the gap. With left 1000 and right 1200, a
                // CurMedal of 1100 gives 100 <= 100 and no tween, while 1101 plays it. The tween
                // is also skipped when the right node's reward string is empty.
                return false;
            }
            
            // Returning true tells CheckAndPlaceBubble not to place the bubble now, because the
            // sequence's OnComplete does it.
            PlayOverHalfTween(right, rightNode.reward);
            return true;
        }

        void PlayOverHalfTween(int rightMedal, string reward)
        {
            RewardTitle = LanguageManager.GetValue("NextPhaseReward");
            var sq = DOTween.Sequence().OnComplete(PlaceRewardBubble);

            // The bubble sits over the right node's point on the bar, shifted 8 units right, using
            // the same ratio-times-width rule as the lines.
            float pos = (float)(rightMedal - MinMedal) / (MaxMedal - MinMedal) * totalWidth + 8;
            BubbleAlpha = 0;
            BubblePos = new Vector2(pos, 0);
            BubbleScale = Vector3.one * startScale;

            RefreshReward(new RewardContentItem(reward));
            ShowBubble = true;
            
            //淡入动画
            sq.Join(DOTween.To(() => 0f, x => BubbleAlpha = x, 1f, fadeInTime));
            // Both Join calls go onto a still-empty sequence, so alpha and scale rise together
            // over fadeInTime.
            sq.Join(DOTween.To(() => startScale, x => BubbleScale = Vector3.one * x, 1, fadeInTime).SetEase(scaleEase));
            
            //保持时间
            sq.AppendInterval(keepTime);
            
            //淡出动画
            sq.Append(DOTween.To(() => 1f, x => BubbleAlpha = x, 0f, fadeOutTime));
            // Join attaches the shrink to the Append just before it, so the fade-out and the
            // shrink run together after keepTime.
            sq.Join(DOTween.To(() => 1, x => BubbleScale = Vector3.one * x, startScale, fadeOutTime).SetEase(scaleEase));
        }

        void RefreshReward(RewardContentItem contentItem)
        {
            RewardIcon = UIDataUtils.GetRewardIcon(contentItem, false);
            Amt = contentItem.amount;
        }

        void PlaceRewardBubble()
        {
          
            // The bubble shows only when a reward can be claimed, CloseBubble has not set the
            // scene flag, and no function-unlock bubble is pending.
            ShowBubble = CanReceive 
                         && !SGData.GetBool(DontShowRewardBubble, false, SGData.DataScope.Scene    )
                         && !HasFuncUnlockBubble()
                         ;
            
            if (ShowBubble)
            {
                RewardTitle = LanguageManager.GetValue("ReceiveReward");
                
                //找到第一个可领奖的node
                LeagueMedalStageRewardItem unObtainNode = null;
                foreach (var node in displayItemList)
                {
                    // Picks the first node, in list order, whose ladder state equals 1.
                    if (ProfileMgr.MedalProfile.GetLadderStageState(node.stage, node.node) == 1)
                    {
                        unObtainNode = node;
                        break;
                    }
                }

                if (unObtainNode == null)
                {
                    // isChecking is cleared on this path, so later refreshes can restart the
                    // check.
                    isChecking = false;
                    return;
                }


                float ratio = (float)(unObtainNode.needMedal - MinMedal) / (MaxMedal - MinMedal);
                // A node at MaxMedal is the stage's last item, so the page focuses on the
                // following stage instead.
                focusStage = unObtainNode.needMedal == MaxMedal ? currentStage + 1 : currentStage;
                float pos = ratio * totalWidth + 8;
                BubbleAlpha = 0;
                BubblePos = new Vector2(pos, 0);

                RefreshReward(new RewardContentItem(unObtainNode.reward));
                
                // isChecking is cleared when this tween completes; a hidden bubble path clears it
                // directly.
                var sq = DOTween.Sequence().SetDelay(0.3f).OnComplete(() => { isChecking = false; });

                // The 0.3 second delay comes before the joined fade and scale. BubbleScale is only
                // set inside the tween, where it starts from remindStartScale.
                sq.Join(DOTween.To(() => 0f, x => BubbleAlpha = x, 1f, remindTime));
                sq.Join(DOTween.To(() => remindStartScale, x => BubbleScale = Vector3.one * x, 1, remindTime).SetEase(remindEase));
            }
            else
            {
                isChecking = false;
            }
        }

        bool HasFuncUnlockBubble()
        {
            // True when the PVP4 function is open but the local profile's IsPVP4Unlock is still
            // false; in that case the ladder bubble stays hidden.
            return !ProfileMgr.LocalUserProfile.IsPVP4Unlock && GameFuncMgr.IsPvp4Opened();
        }
        
        void GoToReceive()
        {
            // The clamp keeps the requested rank within the configured MaxRank; for example, a
            // focusStage of 9 with a MaxRank of 8 opens rank 8.
            int goRank = Mathf.Min(focusStage, CfgDataCollection.GetRankEtcCfgData().MaxRank);
            PageMgr.ShowPopTabPage("PopPage_LeaderboardPage", "Leaderboard_MyRank", PageParam.Hash("focusRank", goRank));
        }

        void CloseBubble()
        {
            ShowBubble = false;
            // The flag is scene-scoped, so the dismissal outlasts this object for as long as
            // SGData keeps that scope.
            SGData.Put(DontShowRewardBubble, true, SGData.DataScope.Scene);
        }
    }
}
