/*
 * Drives the score chest panel. RefreshUIScoreChest reads the chest profile and the user's medal,
 * then writes bound properties for progress, texts, icon, claim state and league. It animates the
 * progress bar when the score has grown since the previous refresh. The two tap handlers re-read
 * the same profile: one starts the claim workflow when the chest is claimable, the other opens the
 * chest info bubble, and each plays a button sound. _lastScore and _inited carry state between
 * refreshes, so a first refresh must happen before any growth can be animated.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UGUIBinding;
using Dravinix;
using VelviVo;

namespace VelviVo
{
    public class UGUITask_ScoreChest : UGUIMonoContext
    {
        private readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();
        public string Tip { get { return _privateTipProperty.GetValue(); } set { _privateTipProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateChestNameProperty = new UIBinding.Property<string>();
        public string ChestName { get { return _privateChestNameProperty.GetValue(); } set { _privateChestNameProperty.SetValue(value); } }

        private readonly UIBinding.IntProperty _privateLeagueProperty = new UIBinding.IntProperty();
        public int League { get { return _privateLeagueProperty.GetValue(); } set { _privateLeagueProperty.SetValue(value); } }

        private readonly UIBinding.FloatProperty _privateProgressProperty = new UIBinding.FloatProperty();
        public float Progress { get { return _privateProgressProperty.GetValue(); } set { _privateProgressProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateProgressTxtProperty = new UIBinding.Property<string>();
        public string ProgressTxt { get { return _privateProgressTxtProperty.GetValue(); } set { _privateProgressTxtProperty.SetValue(value); } }

        private readonly UIBinding.BoolProperty _privateCanReceiveProperty = new UIBinding.BoolProperty();
        public bool CanReceive { get { return _privateCanReceiveProperty.GetValue(); } set { _privateCanReceiveProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateReceiveTipProperty = new UIBinding.Property<string>();
        public string ReceiveTip { get { return _privateReceiveTipProperty.GetValue(); } set { _privateReceiveTipProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateChestIconProperty = new UIBinding.Property<string>();
        public string ChestIcon { get { return _privateChestIconProperty.GetValue(); } set { _privateChestIconProperty.SetValue(value); } }

        /// <summary>
        /// Clamped score shown by the previous refresh, used as the start point of the next
        /// count-up animation.
        /// </summary>
        private int _lastScore;
        /// <summary>
        /// False until the first refresh, so the first display snaps to its value instead of
        /// animating up from zero.
        /// </summary>
        private bool _inited;
        public void RefreshUIScoreChest()
        {
            var profile = ProfileMgr.ScoreChestProfile;
            int tarScore = profile.TargetScore;
            int score = profile.CurrentScore;
            // Keeps the score within 0..TargetScore, so the text never reads past the target and
            // the bar never goes beyond full.
            score = Mathf.Clamp(score, 0, tarScore);

            // Animates only on a later refresh whose score went up. Example: previous 30, now 50,
            // target 100 tweens the text from 30/100 to 50/100 and the bar from 0.3 to 0.5 over
            // one second. A lower or equal score is written at once.
            if (_inited && _lastScore < score)
            {
                int fromScore = _lastScore;
                // The getter returns the captured start value, and the int setter writes both text
                // and bar on each tween step.
                DOTween.To(() => fromScore, x =>
                {
                    ProgressTxt = string.Format("{0}/{1}", x, tarScore);
                    Progress = (float)x / tarScore;
                }, score, 1.0f);
            }
            else
            {
                ProgressTxt = string.Format("{0}/{1}", score, tarScore);
                Progress = (float)score / tarScore;
            }

            _lastScore = score;

            Tip = LanguageManager.GetValue("DailyTaskIntro");
            ChestName = LocalizeUtils.GetChestName(profile.Chest.Id);
            ReceiveTip = LanguageManager.GetValue("ReceiveChest");
            CanReceive = profile.CanReceive;
            ChestIcon = UIDataUtils.GetChestIcon(profile.Chest.Id);
            League = CfgDataCollection.GetRankEtcCfgData().GetRank(Singleton<UserProfile>.Inst.Medal);

            // Set only after the first full refresh, so _lastScore already holds a real score
            // before animations are allowed.
            if (!_inited)
            {
                _inited = true;
            }
        }

        public void OnTapReceive()
        {
            if (ProfileMgr.ScoreChestProfile.CanReceive)
            {
                PageHepler.Workflow_ReceiveScoreChest();
                UnitsAudioHelper.PlayUIClip("BtnClip01");
            }
        }

        public void OnTapScoreChest()
        {
            PageHepler.CallChestBubble(ProfileMgr.ScoreChestProfile.Chest.Id);
            UnitsAudioHelper.PlayUIClip("BtnClip01");
        }
    }
}
