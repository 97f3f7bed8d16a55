/*
 * Builds the daily free-chest panel: UGUIFreeChestItem renders one chest row, and
 * UGUITask_FreeChest owns the collection of rows plus a countdown mode.
 * RefreshUIFreeChestItemGroup fills rows for chest ids 1..MaxChestId into indexes 0..Max-1,
 * reports through a ref flag whether any chest is waiting to be received, and then calls
 * RefreshPerSec. RefreshPerSec either switches the panel to a countdown until tomorrow, clearing
 * the rows, once the last chest and the current target are both received, or ticks each row's
 * timer. A row whose Waiting chest has changed state re-runs its full Refresh. Reward flows set
 * StatusManager's DailyTaskDelayChangeState, which the PvP chest card checks before updating.
 */
using Dravinix;
using UIBinding;
using UnityEngine;

namespace VelviVo
{
    /// <summary>
    /// 7天免费宝箱
    /// </summary>
    /// 
    public class UGUIFreeChestItem : ItemContext
    {
        /// <summary>
        /// Scratch text for Label. The Received case never assigns it, so the label keeps the text
        /// from the previous Refresh, or "-" on the first one.
        /// </summary>
        private string tempStr = "-";


        /// <summary>
        /// 分数
        /// </summary>
        private readonly Property<string> _privateScoreTxtProperty = new Property<string>();
        public string ScoreTxt
        {
            get => _privateScoreTxtProperty.GetValue();
            set => _privateScoreTxtProperty.SetValue(value);
        }

        /// <summary>
        /// 标签
        /// </summary>
        private readonly Property<string> _privateLabelProperty = new Property<string>();
        public string Label
        {
            get => _privateLabelProperty.GetValue();
            set => _privateLabelProperty.SetValue(value);
        }

        /// <summary>
        /// 奖励图标
        /// </summary>
        private readonly Property<string> _privateRewardIconProperty = new Property<string>();
        public string RewardIcon
        {
            get => _privateRewardIconProperty.GetValue();
            set => _privateRewardIconProperty.SetValue(value);
        }

        /// <summary>
        /// 奖励数量
        /// </summary>
        private readonly Property<string> _privateRewardAmountProperty = new Property<string>();
        public string RewardAmount
        {
            get => _privateRewardAmountProperty.GetValue();
            set => _privateRewardAmountProperty.SetValue(value);
        }

        /// <summary>
        /// 宝箱状态索引 0:可填 1:可领取 2:已领取 3:未到时间,不可领
        /// </summary>
        private readonly IntProperty _privateStateIdxProperty = new IntProperty();
        /// <summary>
        /// Refresh only writes 1, 2 or 3, and its default case leaves the previous value in place.
        /// </summary>
        public int StateIdx
        {
            get => _privateStateIdxProperty.GetValue();
            set => _privateStateIdxProperty.SetValue(value);
        }

        /// <summary>
        /// 飘金币位置
        /// </summary>
        private readonly Vector3Property _privatePos_LProperty = new Vector3Property();
        public UnityEngine.Vector3 Pos_L
        {
            get => _privatePos_LProperty.GetValue();
            set => _privatePos_LProperty.SetValue(value);
        }

        /// <summary>
        /// 飘荣誉位置
        /// </summary>
        private readonly Vector3Property _privatePos_RProperty = new Vector3Property();
        public UnityEngine.Vector3 Pos_R
        {
            get => _privatePos_RProperty.GetValue();
            set => _privatePos_RProperty.SetValue(value);
        }

        /// <summary>
        /// 条颜色
        /// </summary>
        private readonly ColorProperty _privateBgColorProperty = new ColorProperty();
        /// <summary>
        /// Set by Refresh: white when the chest can be received, one tint when received, and one
        /// shared tint for Waiting, Idle and any other state.
        /// </summary>
        public UnityEngine.Color BgColor
        {
            get => _privateBgColorProperty.GetValue();
            set => _privateBgColorProperty.SetValue(value);
        }

        /// <summary>
        /// Holds the chest id passed to Refresh, not a collection index. The per-second tick and
        /// the receive tap both use it.
        /// </summary>
        private int giftIndex = 0;
        /// <summary>
        /// Read by the container to raise hasReward, and by RefreshPerSecondIfNeed to decide
        /// whether a row still needs ticking.
        /// </summary>
        public FreeChestState curChestState;

        /// <summary>
        /// Reads the state and remaining seconds from the profile, fills the fixed reward fields
        /// from the chest config, and then sets the color, label and StateIdx for that state.
        /// </summary>
        public void Refresh(int chestId)
        {
            giftIndex = chestId;
            double restSeconds = 0;
            FreeChestProfile profile = ProfileMgr.FreeChestProfile;
            curChestState = profile.GetFreeChestState(chestId, out restSeconds);

            FreeChest cfg = profile.GetFreeChest(chestId);
            ScoreTxt = "+" + cfg.Score;
            RewardIcon = UIDataUtils.GetRewardIcon(cfg.rewardItem);
            RewardAmount = $"x{cfg.rewardItem.amount}";
            switch (curChestState)
            {
                case FreeChestState.WaitReceive:
                    BgColor = UnityEngine.Color.white;
                    tempStr = LanguageManager.GetValue("SupplyBoxTapTip");
                    StateIdx = 1;
                    break;
                case FreeChestState.Received:
                    BgColor = new UnityEngine.Color32(140, 150, 90, 255);
                    StateIdx = 2;
                    break;
                case FreeChestState.Waiting:
                    BgColor = new UnityEngine.Color32(160, 145, 110, 255);
                    // Waiting rows show the remaining seconds formatted with automatic units;
                    // RefreshPerSecondIfNeed keeps this text current.
                    tempStr = TimeFormatter.FormatTime(restSeconds, TimeFormatter.TimeUnitType.Auto);
                    StateIdx = 3;
                    break;
                case FreeChestState.Idle:
                    BgColor = new UnityEngine.Color32(160, 145, 110, 255);
                    StateIdx = 3; // 空
                    tempStr = string.Empty;
                    break;
                default:
                    BgColor = new UnityEngine.Color32(160, 145, 110, 255);
                    tempStr = string.Empty;
                    break;
            }

            // Label is written only when the text actually differs from what it already shows.
            if (tempStr != Label)
            {
                Label = tempStr;
            }
        }

        /// <summary>
        /// 刷新时间
        /// </summary>
        public void RefreshPerSecondIfNeed()
        {

            // Does nothing unless the last Refresh left the row in Waiting. If the profile now
            // reports any other state, a full Refresh updates the color, StateIdx and label
            // together; otherwise only the countdown text changes.
            if (curChestState == FreeChestState.Waiting)
            {
                double restSeconds = 0;
                if (ProfileMgr.FreeChestProfile.GetFreeChestState(giftIndex, out restSeconds) != FreeChestState.Waiting) {
                    Refresh(giftIndex);
                }else{
                    tempStr = TimeFormatter.FormatTime(restSeconds, TimeFormatter.TimeUnitType.Auto);
                    if (tempStr != Label) {
                        Label = tempStr;
                    }
                }
            }
        }

        public void OnTapReceive()
        {
            // Uses the brief state query, so no remaining time is computed. Like the task cards,
            // it refuses while the score chest can be received, then branches on rewardItem.k1.
            if (ProfileMgr.FreeChestProfile.GetFreeChestStateBrief(giftIndex) == FreeChestState.WaitReceive)
            {
                FreeChest chest = ProfileMgr.FreeChestProfile.GetFreeChest(giftIndex);
                if (ProfileMgr.ScoreChestProfile.CanReceive)
                {
                    var newChest = LocalizeUtils.GetChestName(ProfileMgr.ScoreChestProfile.Chest.Id);
                    string tip = LanguageManager.GetValue("ReceiveScoreChestFirst", newChest);
                    TipsMgr.Inst.Create(tip, Color.white);
                    return;
                }

                if (chest.rewardItem.k1 == "chest")
                {
                    // The flag is raised before the workflow starts and lowered only in its
                    // completion callback. While it is true, the PvP chest card's RefreshPvpBonus
                    // returns without updating.
                    MonoSingleton<StatusManager>.Inst.DailyTaskDelayChangeState = true;
                    PageHepler.Workflow_ReceiveDailyGift(() =>
                    {
                        MonoSingleton<StatusManager>.Inst.DailyTaskDelayChangeState = false;
                    });
                }
                else if (chest.rewardItem.k1 == "BP")
                {
                    MonoSingleton<StatusManager>.Inst.DailyTaskDelayChangeState = true;
                    // The flag is raised here, but nothing in this method lowers it again.
                    ProfileMgr.FreeChestProfile.ReceiveFreeChest(giftIndex);
                }
                else
                {
                    // For any other reward kind, the tips and the analytics event wait for the
                    // request's success callback.
                    ProfileMgr.FreeChestProfile.ReceiveFreeChest(giftIndex).OnRequestSuccess(delegate (JsonRPCResult t)
                    {
                        // Tips are shown only while a Level2 singleton exists; the analytics event
                        // is sent either way.
                        if (MonoSingleton<Level2>.Exist())
						{
							// Chest ids come from the container starting at 1, so only chest 1
							// takes this tips-only path. Later chests also hold the delay flag
							// until the score tip's callback lowers it.
							if (giftIndex < 2)
							{
                                TipsMgr.Inst.CreateRewardTip(UIDataUtils.GetCostSprite(chest.rewardItem.k2), $"{chest.rewardItem.amount}", Pos_L);
                                TipsMgr.Inst.CreateRewardTip(UIDataUtils.GetCostSprite("TaskScore"), $"{chest.Score}", Pos_R);
                            }
							else
							{
                                MonoSingleton<StatusManager>.Inst.DailyTaskDelayChangeState = true;
                                System.Action callback = delegate
                                {
                                    MonoSingleton<StatusManager>.Inst.DailyTaskDelayChangeState = false;
                                };
                                TipsMgr.Inst.CreateRewardTip(UIDataUtils.GetCostSprite(chest.rewardItem.k2), $"{chest.rewardItem.amount}", Pos_L);
                                TipsMgr.Inst.CreateRewardTip(UIDataUtils.GetCostSprite("TaskScore"), $"{chest.Score}", Pos_R, 0f, callback);
                            }
						}

                        GA.GameAnalysis.Reward_RecieveDailyGift(chest.rewardItem.k2, chest.rewardItem.amount);
                    });
                }
                    
                
            }
        }
    }

    public class UGUITask_FreeChest : UGUIMonoContext
    {
        /// <summary>
        /// 初始化
        /// </summary>
        private bool _inited = false;

        /// <summary>
        /// 子项
        /// </summary>
        private readonly Collection<UGUIFreeChestItem> _privateChestItems = new Collection<UGUIFreeChestItem>();
        /// <summary>
        /// Index i holds the row for chest id i + 1, as filled by RefreshUIFreeChestItemGroup.
        /// </summary>
        public Collection<UGUIFreeChestItem> ChestItems => _privateChestItems;

        /// <summary>
        /// 标题
        /// </summary>
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        /// <summary>
        /// 倒计时已下(可刷新状态, RectTransform size变化耗时)
        /// </summary>
        private readonly BoolProperty _privateIsCountDownProperty = new BoolProperty();
        public bool IsCountDown
        {
            get => _privateIsCountDownProperty.GetValue();
            set => _privateIsCountDownProperty.SetValue(value);
        }

        /// <summary>
        /// 刷新倒计时
        /// </summary>
        private readonly Property<string> _privateTimingStrProperty = new Property<string>();
        public string TimingStr
        {
            get => _privateTimingStrProperty.GetValue();
            set => _privateTimingStrProperty.SetValue(value);
        }

        /// <summary>
        /// 刷新列表
        /// </summary>
        public void RefreshUIFreeChestItemGroup(ref bool hasReward)
        {
            // The title is localized only on the first call. hasReward is only ever raised, never
            // lowered, so a true value set by the caller before this call is kept.
            if (!_inited)
            {
                Title = LanguageManager.GetValue("DailyGift");
            }

            // Runs from 1 through MaxChestId inclusive. For example, with MaxChestId 7, items 0..6
            // are refreshed with chest ids 1..7.
            for (int i = 1; i <= ProfileMgr.FreeChestProfile.MaxChestId; i++)
			{
                UGUIFreeChestItem item = UIBindingHelper.GetItem<UGUIFreeChestItem>(i - 1, ChestItems);
                item.Refresh(i);
                if (!hasReward && item.curChestState == FreeChestState.WaitReceive)
				{
                    hasReward = true;
                }
            }

            // Runs after the rows are fresh, so the countdown decision sees current states; it may
            // clear the rows that were just filled.
            RefreshPerSec();
            _inited = true;
        }

        /// <summary>
        /// Asks the profile to reload the free chests only when it reports its data as stale.
        /// </summary>
        private void CheckIfStale() {
            var profile = ProfileMgr.FreeChestProfile;
            if (profile.IsStale) {
                profile.RequestRefreshFreeChest();
            }
        }

        /// <summary>
        /// 每秒刷新
        /// </summary>
        public void RefreshPerSec()
        {
            // Outside a free-chest day nothing is touched, so IsCountDown, TimingStr and the rows
            // keep their earlier values.
            var freeChestProfile = ProfileMgr.FreeChestProfile;
            if (freeChestProfile.IsInFreeChestDay())
            {
                // The state of the highest chest id and the state of the current target chest
                // together decide whether the whole cycle is finished.
                FreeChestState curChestMaxState = freeChestProfile.GetFreeChestStateBrief(freeChestProfile.MaxChestId);
                FreeChestState curChestLastState = freeChestProfile.GetFreeChestStateBrief(freeChestProfile.CurTargetChestId);
                // 没有进入新的宝箱周期
                if (curChestMaxState == FreeChestState.Received && (curChestLastState == FreeChestState.Received || freeChestProfile.CurTargetChestId < 0))
                {
                    IsCountDown = true;
                    // The rows come back only when RefreshUIFreeChestItemGroup runs again.
                    if (this.ChestItems.Count > 0)
                    {
                        // 从倒计时状态切换(自动动画)
                        this.ChestItems.Clear();
                    }

                    // While the profile data is stale, the timer shows "0" and each call requests
                    // a reload; otherwise the timer counts down to the next day from TimeManager.
                    if (freeChestProfile.IsStale)
                    {
                        TimingStr = $"0";
                        freeChestProfile.RequestRefreshFreeChest();
                    }
                    else
                    {
                        TimingStr = TimeFormatter.FormatTime(MonoSingleton<TimeManager>.Inst.SecondsToTomorrow, TimeFormatter.TimeUnitType.Auto);
                    }
                }
                else
                {
                    // The cycle is still running, so each row updates its own timer and the panel
                    // leaves countdown mode with empty timer text.
                    for (int i = 0; i < ChestItems.Count; i++)
                    {
                        ChestItems.GetItem(i).RefreshPerSecondIfNeed();
                    }

                    this.IsCountDown = false;
                    TimingStr = "";
                }
            }

        }
    }
}
