using UnityEngine;
using Messegers;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// 是否跳过教程
    /// </summary>
    public class PopPage_SkipTutorial : AbstractPage
    {
        public override void OnCreate()
        {

        }

        public override void OnBringIn()
        {
            // Game time stays paused while this page is open. Every exit path calls StopPause to
            // resume time and game audio.
            TimeEx.PauseTime();
            PageHepler.PlayUIClipOnLanguage("SkipTutorialMsg", true);
        }

        public void OnTapCancel()
        {
            StopPause();
            Hide();
        }

        public void OnTapSkip()
        {
            StopPause();
            Hide();
            GA.GameAnalysis.GA_TutorialStep(HangarGuider.Inst.Stage, "点跳过教程");
            // Sent after time has resumed and the page is hidden, so listeners run unpaused.
            Messenger.Broadcast("Surrender");
        }

        public override void OnDismiss(bool destroyed)
        {
            UnitsAudioHelper.StopCurrentUIClip();
        }
        protected override void OnTapClose()
        {
            // Close is ignored until bring-in has finished, so the pause is not lifted part way
            // through.
            if (this.IsFinishedBringIn)
            {
                StopPause();
                Hide(true);
            }
        }

        public static void StopPause()
        {
            TimeEx.ResumeTime();
            Messenger<bool>.Broadcast("TurnInGameAudio", true);
        }
    }
}
