/*
 * Supplies the bindable display state for one achievement row. Each public property except
 * AchievementId and AchievementTag forwards to a private Property field that the UI binding layer
 * reads. SetInfo pulls the row's state, counts and progress from the achievement profile and
 * copies config values. It fills in the name, reward, stars and whether this is the final
 * achievement of its tag, then formats the progress text and applies the visuals for the state.
 * The final-of-tag flag must be set before SetState runs, because SetState reads it to pick the
 * star count and the completed look. Click does nothing unless CanReceiveReward is true. When it
 * is, it asks the profile to grant the reward and, on success, shows a diamond tip at RewardPos
 * and logs the gain.
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class AchievenmentContext : ItemContext
    {
        public string Desc
        {
            get { return _privateDescProperty.GetValue(); }
            set { _privateDescProperty.SetValue(value); }
        }

        public float StarNum
        {
            get { return _privateStarNumProperty.GetValue(); }
            set { _privateStarNumProperty.SetValue(value); }
        }

        public string ItemName
        {
            get { return _privateItemNameProperty.GetValue(); }
            set { _privateItemNameProperty.SetValue(value); }
        }

        public bool AchievementCompleted
        {
            get { return _privateAchievementCompletedProperty.GetValue(); }
            set { _privateAchievementCompletedProperty.SetValue(value); }
        }

        public int Reward
        {
            get { return _privateRewardProperty.GetValue(); }
            set { _privateRewardProperty.SetValue(value); }
        }

        public bool ProgressVisible
        {
            get { return _privateProgressVisibleProperty.GetValue(); }
            set { _privateProgressVisibleProperty.SetValue(value); }
        }

        public float Progress
        {
            get { return _privateProgressProperty.GetValue(); }
            set { _privateProgressProperty.SetValue(value); }
        }

        public string ProgressText
        {
            get { return _privateProgressTextProperty.GetValue(); }
            set { _privateProgressTextProperty.SetValue(value); }
        }

        public bool CanReceiveReward
        {
            get { return _privateCanReceiveRewardProperty.GetValue(); }
            set { _privateCanReceiveRewardProperty.SetValue(value); }
        }

        public string FillIcon
        {
            get { return _privateFillIconProperty.GetValue(); }
            set { _privateFillIconProperty.SetValue(value); }
        }

        public Vector3 RewardPos
        {
            get { return _privateRewardPosProperty.GetValue(); } 
            set { _privateRewardPosProperty.SetValue(value); }
        }

        /// <summary>
        /// Plain auto-properties rather than bound Property fields, so setting them does not notify
        /// the UI; SetInfo fills them and Click reads AchievementId.
        /// </summary>
        public int AchievementId { get; set; }
        public string AchievementTag { get; set; }

        /// <summary>
        /// Set by SetInfo from the achievement config; SetState reads it to force three stars and
        /// to pick the fully completed look for the final achievement of a tag.
        /// </summary>
        private bool _isLastOne = false;
        /// <summary>
        /// The achievement's condition value, passed as the description argument for every tag
        /// except TotalTime.
        /// </summary>
        private int _condition;

        /// <summary>
        /// Returns the state from CalcAchievementDetail so the page can find the first row waiting
        /// for receipt.
        /// </summary>
        public int SetInfo(Achievement item)
        {
            int state;
            int completed;
            int targetValue;
            float progress;
            ProfileMgr.AchievementProfile.CalcAchievementDetail(item.id, out state, out targetValue, out completed, out progress);
            AchievementTag = item.tag;
            _condition = item.condition;
            AchievementId = item.id;
            ItemName = AchievementTag.GetAchievementName();
            Reward = item.reward;
            Progress = progress;
            StarNum = ProfileMgr.AchievementProfile.GetStarNum(AchievementTag);
            _isLastOne = CfgDataCollection.GetAchievementCfgData().IsLastAchievementWithSameTag(item.id);
            // Only the TotalTime tag switches the text and description to hours; every other tag
            // shows raw counts and uses _condition.
            SetProgressAndDes(AchievementTag == "TotalTime", completed,targetValue);
            SetState(state);
            return state;
        }

        private void SetProgressAndDes(bool showWithHours, int currentValue, int targetValue)
        {
            if (showWithHours)
            {
                // The current value goes through integer division first, so the hours are
                // truncated; the target is rounded up. Example: current 5400 and target 7201 give
                // 5400/3600 = 1 and Ceil(2.0003) = 3, so the text reads "1/3".
                ProgressText = Mathf.FloorToInt(currentValue / 3600) + "/" + Mathf.CeilToInt(targetValue / 3600f);
                Desc = AchievementTag.GetAchievementDesc(Mathf.CeilToInt(targetValue / 3600f));
            }
            else
            {
                ProgressText = currentValue + "/" + targetValue;
                Desc = AchievementTag.GetAchievementDesc(_condition);
            }
        }

        /// <summary>
        /// 成就状态 0:未完成，1:成就已完成，未领取 ，2： 成就已完成，已领取
        /// </summary>
        /// <param name="state"></param>
        private void SetState(int state)
        {
            // State 1 hides the progress bar and shows the receive button; a final-of-tag row also
            // shows all three stars.
            if (state == (int) AchievementState.waitReceive)
            {
                CanReceiveReward = true;
                AchievementCompleted = false;
                ProgressVisible = false;
                FillIcon = AchievementForeground_WaitReceive;
                if (_isLastOne)
                {
                    StarNum = 3;
                }
            }
            else if (state == (int) AchievementState.received)
            {
                // Only a received final-of-tag row gets the localized completed text, the
                // completed icon and three stars; any other received row is drawn the same as an
                // unfinished one.
                if (_isLastOne)
                {
                    ProgressText =LanguageManager.GetValue("AchievementCompleted");
                    CanReceiveReward = false;
                    AchievementCompleted = true;
                    ProgressVisible = false;
                    FillIcon = AchievementForeground_Completed;
                    StarNum = 3;
                }
                else
                {
                    CanReceiveReward = false;
                    AchievementCompleted = false;
                    ProgressVisible = true;
                    FillIcon = AchievementForeground_Underway;
                }
            }
            else
            {
                CanReceiveReward = false;
                AchievementCompleted = false;
                ProgressVisible = true;
                FillIcon = AchievementForeground_Underway;
            }
        }

        public override void Click()
        {
            if (CanReceiveReward)
            {
                // Reward and id are copied into locals so the success callback reports the values
                // from tap time even if SetInfo rewrites this context before the request returns.
                int passReward = Reward;
                int id = AchievementId;
                ProfileMgr.AchievementProfile.ReceiveAchievement(AchievementId).OnRequestSuccess(task =>
                {
                    MonoSingletonAC<TipsMgr>.Inst.CreateRewardTip("RW_Icon_Diamond",
                        passReward.ToString(), RewardPos);
                    GA.GameAnalysis.GA_RecieveAchievement(new ResCost("diamond", passReward), id);
                });
            }
        }

        /// <summary>
        /// Backing observable fields for the bound properties above; they are readonly, so each
        /// binding always sees the same Property instance.
        /// </summary>
        private readonly Property<string> _privateDescProperty = new Property<string>();
        private readonly FloatProperty _privateStarNumProperty = new FloatProperty();
        private readonly Property<string> _privateItemNameProperty = new Property<string>();
        private readonly BoolProperty _privateAchievementCompletedProperty = new BoolProperty();
        private readonly IntProperty _privateRewardProperty = new IntProperty();
        private readonly BoolProperty _privateProgressVisibleProperty = new BoolProperty();
        private readonly FloatProperty _privateProgressProperty = new FloatProperty();
        private readonly Property<string> _privateProgressTextProperty = new Property<string>();
        private readonly BoolProperty _privateCanReceiveRewardProperty = new BoolProperty();
        private readonly Property<string> _privateFillIconProperty = new Property<string>();
        private readonly Vector3Property _privateRewardPosProperty = new Vector3Property();

        /// <summary>
        /// Sprite names that SetState assigns to FillIcon, one for each visual state.
        /// </summary>
        private static string AchievementForeground_Completed = "Achievement_Foreground";
        private static string AchievementForeground_Underway = "Achievement_Foreground_Receive";
        private static string AchievementForeground_WaitReceive = "Achievement_Foreground_Achieved";
    }
}
