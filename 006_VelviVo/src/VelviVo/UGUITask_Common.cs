/*
 * Shows one daily common-task slot as a card whose bound properties are filled from the slot's
 * record in CommonTaskProfile and from the task config. Refresh(slotKey) must run first: it stores
 * SlotKey and the record that DoTiming, OnTapReceive and OnTapReplace later read. Refresh chooses
 * between a short countdown layout (150 high) and a full task layout (300 high), and it tweens the
 * RectTransform height when the state crosses between the two. DoTiming updates the countdown text
 * on each call and asks the profile to refresh the slot once the remaining time reaches zero. The
 * two tap handlers send server requests and update the card only inside their success callbacks.
 */
using DG.Tweening;
using UnityEngine;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// 普通每日任务
    /// </summary>
    public class UGUITask_Common : UGUIMonoContext
    {
        /// <summary>
        /// Set only by Refresh. It selects the record, the task icon and the slot that the receive,
        /// replace and refresh requests target.
        /// </summary>
        [InspectorReadOnly]
        public string SlotKey;

        /// <summary>
        /// 任务状态
        /// </summary>
        public CommonTaskState taskState;

        /// <summary>
        /// 缓存数据
        /// </summary>
        private CommonTaskRecordDetail record;

        /// <summary>
        ///  倒计时已下(可刷新状态, RectTransform size变化耗时)
        /// </summary>
        private readonly BoolProperty _privateIsCountDownProperty = new BoolProperty();
        /// <summary>
        /// Besides driving the binding, this value is the memory of the last layout: Refresh reads
        /// it before overwriting it to detect a switch between countdown and task layout.
        /// </summary>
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
        /// 奖励是否可领取
        /// </summary>
        private readonly BoolProperty _privateCanReceiveProperty = new BoolProperty();
        public bool CanReceive
        {
            get => _privateCanReceiveProperty.GetValue();
            set => _privateCanReceiveProperty.SetValue(value);
        }

        /// <summary>
        /// 奖励Icon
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
        private readonly IntProperty _privateRewardAmountProperty = new IntProperty();
        public int RewardAmount
        {
            get => _privateRewardAmountProperty.GetValue();
            set => _privateRewardAmountProperty.SetValue(value);
        }

        /// <summary>
        /// 分数
        /// </summary>
        private readonly IntProperty _privateScoreProperty = new IntProperty();
        public int Score
        {
            get => _privateScoreProperty.GetValue();
            set => _privateScoreProperty.SetValue(value);
        }

        /// <summary>
        /// 任务描述
        /// </summary>
        private readonly Property<string> _privateDescProperty = new Property<string>();
        public string Desc
        {
            get => _privateDescProperty.GetValue();
            set => _privateDescProperty.SetValue(value);
        }

        /// <summary>
        /// 进度文本 元/元
        /// </summary>
        private readonly Property<string> _privateStatusProperty = new Property<string>();
        /// <summary>
        /// Set by Refresh as the clamped current value over the target, so it never shows more than
        /// the target.
        /// </summary>
        public string Status
        {
            get => _privateStatusProperty.GetValue();
            set => _privateStatusProperty.SetValue(value);
        }

        /// <summary>
        /// 进度值
        /// </summary>
        private readonly FloatProperty _privateProgressProperty = new FloatProperty();
        /// <summary>
        /// Copied from record.Progress unchanged; the range is whatever the record produces.
        /// </summary>
        public float Progress
        {
            get => _privateProgressProperty.GetValue();
            set => _privateProgressProperty.SetValue(value);
        }

        /// <summary>
        /// 任务名
        /// </summary>
        private readonly Property<string> _privateTaskNameProperty = new Property<string>();
        public string TaskName
        {
            get => _privateTaskNameProperty.GetValue();
            set => _privateTaskNameProperty.SetValue(value);
        }

        /// <summary>
        /// 任务图片
        /// </summary>
        private readonly Property<string> _privateTaskIconProperty = new Property<string>();
        public string TaskIcon
        {
            get => _privateTaskIconProperty.GetValue();
            set => _privateTaskIconProperty.SetValue(value);
        }

        /// <summary>
        /// 可替换状态
        /// </summary>
        private readonly Property<string> _privateReplaceBtnSpriteProperty = new Property<string>();
        /// <summary>
        /// Refresh sets it to the blue sprite name while the profile allows a replacement today and
        /// to the gray one otherwise.
        /// </summary>
        public string ReplaceBtnSprite
        {
            get => _privateReplaceBtnSpriteProperty.GetValue();
            set => _privateReplaceBtnSpriteProperty.SetValue(value);
        }

        /// <summary>
        /// 飘金币位置
        /// </summary>
        private readonly Vector3Property _privatePos_LProperty = new Vector3Property();
        /// <summary>
        /// Anchor passed to CreateRewardTip for the reward-item tip after a successful receive;
        /// Pos_R anchors the task-score tip.
        /// </summary>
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
        /// Fetched lazily on the first Refresh. Whether it is still null is how Refresh tells its
        /// first call, where the height is set at once instead of tweened.
        /// </summary>
        private RectTransform _rect;

        /// <summary>
        /// Loads the record and config for slotKey, then fills either the countdown fields or the
        /// task fields. The name and replace sprite are set in both cases, and the height may be
        /// tweened.
        /// </summary>
        public void Refresh(string slotKey)
        {
            SlotKey = slotKey;
            CommonTaskProfile profile = ProfileMgr.CommonTaskProfile;
            record = profile.GetCommonTaskRecordDetail(slotKey);
            CommonTaskCfgData cfgData = CfgDataCollection.GetCommonTaskCfgData();
            taskState = record.GetCommonTaskState();
            // First call only: the height is snapped to 150 for Timing and 300 otherwise. If
            // IsCountDown is still false at that point and the state is Timing, the tween below
            // also runs, but toward the height just set.
            if (_rect == null)
            {
                _rect = GetComponent<RectTransform>();
                Vector2 size = _rect.rect.size;
                size.y = taskState == CommonTaskState.Timing ? 150f : 300f;
                _rect.sizeDelta = size;
            }

            var nextCfgDetail = cfgData.GetCommonTaskCfgDetail(record.taskId);
            // Captured before the branches below overwrite IsCountDown, so the tweens fire only on
            // a change of layout. Example: the card was counting down and the record is now
            // WaitReceive, so the height tweens to 300 over 1 second.
            var prevIsCountDown = IsCountDown;
            if (_rect != null)
            {
                if (prevIsCountDown && taskState != CommonTaskState.Timing)
                {
                    // 从倒计时切换成数据
                    Vector2 size = _rect.rect.size;
                    size.y = 300f;
                    _rect.DOSizeDelta(size, 1f);
                }

                // Reverse switch: the task has just entered Timing, so the card shrinks from its
                // current height to 150 over 1 second.
                if (!prevIsCountDown && taskState == CommonTaskState.Timing)
                {
                    Vector2 size = _rect.rect.size;
                    size.y = 150f;
                    _rect.DOSizeDelta(size, 1f);
                }
            }

            // The Timing branch writes only the countdown fields; the task fields keep the values
            // from the last non-Timing Refresh.
            if (taskState == CommonTaskState.Timing)
            {
                IsCountDown = true;
                var nextTime = record.GetTimeToNext();
                TimingStr = TimeFormatter.FormatTime(nextTime, TimeFormatter.TimeUnitType.Auto);
            }
            else
            {
                // Only WaitReceive enables receiving. In that state Desc becomes the localized
                // "Receive" text; otherwise it is the config description formatted with tgtNum.
                CanReceive = taskState == CommonTaskState.WaitReceive;
                IsCountDown = false;
                Desc = taskState == CommonTaskState.WaitReceive ? LanguageManager.GetValue("Receive") : LanguageManager.GetValue(nextCfgDetail.desc, nextCfgDetail.tgtNum);
                Progress = record.Progress;
                // The clamp keeps the numerator within 0..target. For example, current 7 with
                // target 5 gives "5/5", and current -1 gives "0/5".
                Status = $"{Mathf.Clamp(record.current, 0, record.target)}/{record.target}";
                Score = nextCfgDetail.score;
                RewardAmount = record.GetFirstRewardAmount();
                RewardIcon = UIDataUtils.GetCostSprite(record.GetFirstRewardType());
                // The icon depends on the slot key, not on the task id.
                TaskIcon = GetTaskIcon();
            }

            // The config entry comes from record.taskId, and its name is localized with the "DTN_"
            // prefix. This runs for every state, including Timing.
            TaskName = LanguageManager.GetValue("DTN_" + nextCfgDetail.name);
            ReplaceBtnSprite = profile.CanReplaceToday() ? "Button_Change_Blue" : "Button_Change_Gray";
        }

        /// <summary>
        /// Maps slot keys to icon names: "s2" and "s3" get their own icons, while "s1" and any
        /// other key get the default fight icon.
        /// </summary>
        private string GetTaskIcon()
        {
            string taskIcon = "Icon_GeneralFight";
            switch (SlotKey)
            {
                case "s1":
                    taskIcon = "Icon_GeneralFight";
                    break;
                case "s2":
                    taskIcon = "Icon_PSI";
                    break;
                case "s3":
                    taskIcon = "Icon_Collect";
                    break;
            }

            return taskIcon;
        }

        /// <summary>
        /// Re-reads the state from the record rather than using taskState. When the remaining time
        /// is at or below zero, it requests a slot refresh from the profile. DoTiming itself never
        /// calls Refresh, so the layout changes only when Refresh is called again.
        /// </summary>
        public void DoTiming()
        {
            if (record.GetCommonTaskState() == CommonTaskState.Timing)
            {
                IsCountDown = true;
                var nextTime = record.GetTimeToNext();
                TimingStr = TimeFormatter.FormatTime(nextTime, TimeFormatter.TimeUnitType.Auto);
                if (nextTime <= 0.0)
                {
                    ProfileMgr.CommonTaskProfile.RequestRefreshCommonTask(SlotKey);
                }
            }
        }

        /// <summary>
        /// Acts only when the record is in WaitReceive. It is refused with a tip naming the score
        /// chest while that chest can be received, so the score chest must be claimed first.
        /// </summary>
        public void OnTapReceive()
        {
            if (record.GetCommonTaskState() == CommonTaskState.WaitReceive)
            {
                if (ProfileMgr.ScoreChestProfile.CanReceive)
                {
                    var newChest = LocalizeUtils.GetChestName(ProfileMgr.ScoreChestProfile.Chest.Id);
                    string tip = LanguageManager.GetValue("ReceiveScoreChestFirst", newChest);
                    TipsMgr.Inst.Create(tip, Color.white);
                    return;
                }

                // The callback runs after the server accepts the request. It reads record and its
                // first reward at that time, then shows the reward tip at Pos_L and the score tip
                // at Pos_R, clears CanReceive and logs the analytics event.
                ProfileMgr.CommonTaskProfile.ReceiveCommonTaskReward(SlotKey).OnRequestSuccess(
                    delegate(JsonRPCResult result)
                    {
                        CommonTaskCfgData cfgData = CfgDataCollection.GetCommonTaskCfgData();
                        var cfgDetail = cfgData.GetCommonTaskCfgDetail(record.taskId);
                        TipsMgr.Inst.CreateRewardTip(UIDataUtils.GetCostSprite(record.GetFirstRewardType()), record.GetFirstRewardAmount().ToString(), Pos_L);
                        TipsMgr.Inst.CreateRewardTip(UIDataUtils.GetCostSprite("TaskScore"), cfgDetail.score.ToString(), Pos_R);
                        CanReceive = false;
                        GA.GameAnalysis.GA_RecieveDailyCommonTask(record.GetFirstRewardType(), record.GetFirstRewardAmount(), record.taskId);
                    });
                return;
            }
        }

        /// <summary>
        /// Refused with a tip while a reward is waiting. Otherwise it acts only when the record's
        /// state equals the enum's default (zero) value, and it is capped by the profile's daily
        /// replacement allowance.
        /// </summary>
        public void OnTapReplace()
        {
            if (CanReceive)
            {
                string tip = LanguageManager.GetValue("ReceiveRewardFirst");
                TipsMgr.Inst.Create(tip, Color.white);
                return;
            }

            CommonTaskState commonTaskState = record.GetCommonTaskState();
            if (commonTaskState == default(CommonTaskState))
            {
                CommonTaskProfile profile = ProfileMgr.CommonTaskProfile;
                // When no replacement is left today, only the limit tip in green text is shown.
                if (profile.CanReplaceToday())
                {
                    CommonTaskCfgData cfgData = CfgDataCollection.GetCommonTaskCfgData();
                    var cfgDetail = cfgData.GetCommonTaskCfgDetail(record.taskId);

                    string header = LanguageManager.GetValue("ChangeTaskTitle");
                    string body = LanguageManager.GetValue("ChangeTaskDesc", LanguageManager.GetValue("DTN_" + cfgDetail.name));
                    string describe = LanguageManager.GetValue("ChangeTaskTip");
                    string cancel = LanguageManager.GetValue("Cancel");
                    string ok = LanguageManager.GetValue("Ok");

                    // Local function that captures profile. On a successful replace,
                    // Refresh(SlotKey) reloads the card from the new record for the same slot.
                    void OnOk()
                    {
                        profile.ManualReplaceCommonTask(SlotKey).OnRequestSuccess(
                            delegate(JsonRPCResult result)
                            {
                                Refresh(SlotKey);
                            });
                    }

                    // OnOk is passed right after the ok label, so the replace request comes from
                    // the dialog's action and not from this tap. The body names the current task.
                    DialogPage.Show(header, body, describe, cancel, null, ok, OnOk, true, true, null, "H_BTN_Red_S");
                }
                else
                {
                    string tip = LanguageManager.GetValue("ChangeTaskLimit");
                    TipsMgr.Inst.Create(tip, UIDataUtils.GREEN_TXT_COLOR);
                }
            }
        }
    }
}
