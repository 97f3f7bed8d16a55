/*
 * Drives a level-lock popup for a season's manual rewards. Refresh shows it only for a positive
 * level and a non-null season, sets a tip naming the locked level, and starts a timer that writes
 * the time left until the user's next day into LeftTime. Closing hides the popup and pauses that
 * timer. A later Refresh resumes the same timer rather than registering a second one.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using Dravinix.UnityTimer;

namespace VelviVo
{
    public class SeasonManualLevelLockContext : UGUIMonoContext
    {
        /// <summary>
        /// Created by the first Refresh that reaches the timer step and kept afterwards; OnTapClose
        /// pauses it and Refresh resumes it.
        /// </summary>
        Timer perSecTimer;

        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateVisibleProperty = new UIBinding.BoolProperty();

        public string LeftTime
        {
            get { return _privateLeftTimeProperty.GetValue(); }
            set { _privateLeftTimeProperty.SetValue(value, false); }
        }

        public string Tip
        {
            get { return _privateTipProperty.GetValue(); }
            set { _privateTipProperty.SetValue(value, false); }
        }

        public bool Visible
        {
            get { return ((UIBinding.Property<bool>)_privateVisibleProperty).GetValue(); }
            set { ((UIBinding.Property<bool>)_privateVisibleProperty).SetValue(value, false); }
        }

        public void Refresh(int level,SeasonManualCfgSeason season)
        {
            // A level of 0 or less, or a null season, hides the popup and returns without touching
            // the timer.
            Visible = level > 0 && season != null ;
            if (Visible)
            {
                int seasonID = season.id;
                double zoom = UserProfile.Inst.Zoom;
                SeasonManualRewardItem curItem
                    = CfgDataCollection.GetSeasonManualRewardCfgData().GetRewardItem(seasonID, level);
                int nextLevel = level + 1;
                int dayAtCurLevel = CfgDataCollection.GetSeasonManualRewardCfgData().GetRewardLevelOpenDay(seasonID, level, zoom);
                int dayAtNextLevel = CfgDataCollection.GetSeasonManualRewardCfgData().GetRewardLevelOpenDay(seasonID, nextLevel, zoom);
                SeasonManualRewardItem nextItem
                    = CfgDataCollection.GetSeasonManualRewardCfgData().GetRewardItem(seasonID, nextLevel);
                // If both levels open on the same day, both are named, e.g. level 3 and 4 give the
                // argument "3,4"; otherwise only the current level is passed.
                if (nextItem != null && dayAtNextLevel == dayAtCurLevel)
                {
                    Tip = LanguageManager.GetValue("LevelRewardUnlockIn", level.ToString() +","+ nextLevel.ToString());
                }
                else
                {
                    Tip = LanguageManager.GetValue("LevelRewardUnlockIn", level);
                }
                // With no reward item at either level the tip is still set, but no timer is
                // resumed or created.
                if (nextItem == null && curItem == null)
                {
                    return;
                }
                if (perSecTimer != null)
                {
                    perSecTimer.Resume();
                    return;
                }
                perSecTimer = Timer.Register(1f,  () => {
                    int leftSecs = TimeUtil.CalcSecondsToNextDay(TimeUtil.GetDateTimeAtUserZone(TimeManager.Inst.ServerTimestamp));
                    // Clamped so the formatter never receives a negative count.
                    if (leftSecs < 0)
                    {
                        leftSecs = 0;
                    }
                    LeftTime = TimeFormatter.FormatTime(leftSecs, TimeFormatter.TimeUnitType.HMS);
                }, null, true, false, null);
            }
        }

        void OnTapClose()
        {
            // Tip and LeftTime keep their last values while hidden.
            Visible = false;
            if (perSecTimer != null)
            {
                perSecTimer.Pause();
            }
        }
    }
}
