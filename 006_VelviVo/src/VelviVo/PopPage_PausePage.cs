/*
 * In-battle pause popup. Bringing it in always mutes in-game audio. Offline games also pause time,
 * while online games set the exit buttons from the watching state or the airbase controller.
 * Close, resume and surrender call StopPause, but settings and recalibrate only hide the page.
 * Surrender either leaves watching and loads a scene, or broadcasts "Surrender".
 */
using Dravinix;
using Photon;
using Photon.Pun;
using GameController;

namespace VelviVo
{
    public class PopPage_PausePage : AbstractPage
    {
        private readonly UIBinding.BoolProperty _privateExitButtonVisibleProperty = new UIBinding.BoolProperty();
        public bool ExitButtonVisible
        {
            get { return _privateExitButtonVisibleProperty.GetValue(); }
            set { _privateExitButtonVisibleProperty.SetValue(value); }
        }
        private readonly UIBinding.BoolProperty _privateExitWatchProperty = new UIBinding.BoolProperty();
        public bool ExitWatch
        {
            get { return _privateExitWatchProperty.GetValue(); }
            set { _privateExitWatchProperty.SetValue(value); }
        }
        private readonly UIBinding.BoolProperty _privateIsControlPadProperty = new UIBinding.BoolProperty();
        public bool IsControlPad
        {
            get { return _privateIsControlPadProperty.GetValue(); }
            set { _privateIsControlPadProperty.SetValue(value); }
        }

        /// <summary>
        /// This is set once in OnCreate and is true when the fight tutorial is in any state other
        /// than c00_None.
        /// </summary>
        bool isInTutorial = false;
        public override void OnCreate()
        {
            if (TutorialController.Exist())
                isInTutorial = TutorialController.CurFTState != FightTutorialState.c00_None;
        }

        public override void OnBringIn()
        {
            global::Messenger<bool>.Broadcast("TurnInGameAudio", false);

            // Control-pad mode is always off during the fight tutorial, which hides recalibration
            // from it.
            IsControlPad = !isInTutorial && ProfileMgr.LocalUserProfile.GetBattleRealControlPad(BattleContext.GameMode);

            if (!BattleContext.IsOnlineGame())
            {
                TimeEx.PauseTime();
                ExitButtonVisible = true;
                ExitWatch = false;
            }
            else
            {
                if (BattlefieldMgr.Inst.IsInWatching)
                {
                    this.ExitButtonVisible = true;
                    this.ExitWatch = true;
                }
                else
                {
                    // An online player who is not watching gets an exit button only under the
                    // airbase controller.
                    this.ExitButtonVisible = BattlefieldMgr.Inst.GameController is GameCtl_Airbase;
                    this.ExitWatch = false;
                }
            }
        }

        public override void OnDismiss(bool destroyed)
        {
        }

        protected override void OnTapClose()
        {
            // Taps that arrive before bring-in finishes are ignored.
            if (IsFinishedBringIn)
            {
                StopPause();
                Hide();
            }
        }

        public void Click_Setting()
        {
            // While the tutorial is working, settings open only at the calibrate step.
            if (TutorialMgr.Inst.IsWork && TutorialController.Exist() && TutorialController.CurFTState != FightTutorialState.c02_Calibrate)
                return;

            // StopPause is not called here, so time and audio stay paused while the control page
            // is shown.
            Hide(false);
            PageMgr.ShowPopPage("PopPage_ControlPage");
        }

        public void Click_Surrender()
        {
            StopPause();
            Hide(false);


            // Leaving watch mode closes the room, finishes the battle, disconnects from Photon
            // when connected, stores the return scene (default "Level2_3D") and loads "Level3".
            if (ExitWatch)
            {
                GameRoomMgr.Inst.ManualClose();
                BattleManager.Inst.ManualFinish();
                if (PhotonNetwork.IsConnected)
                {
                    PhotonNetwork.Disconnect();
                }
                ClientData.NextScene2LoadName = SGData.PopString("ReturnSceneName", "Level2_3D");
                Loader.LoadSceneAsync("Level3");
            }
            else
            {
                if ((BattlefieldMgr.Inst.GameController is GameCtl_Airbase))
                {
                    // Under the airbase controller an exit event with no content is raised before
                    // the surrender broadcast.
                    PhotonClient.RaiseEvent((byte)Dravinix.Photon.EGameEvent.OnExitAirPort, null, true);
                }
                Messenger.Broadcast("Surrender");
            }
        }

        public void Click_Resume()
        {
            StopPause();
            Hide(false);
        }

        /// <summary>
        /// Being static, it can be called without a page instance. It resumes time even in online
        /// games, where OnBringIn never paused it.
        /// </summary>
        public static void StopPause()
        {
            TimeEx.ResumeTime();
            Messenger<bool>.Broadcast("TurnInGameAudio", true);
        }

        public void ClickRecalibrate()
        {
            // Recalibration is offered only when the control pad is off.
            if (!IsControlPad)
            {
                Hide(false);

                PageMgr.ShowPopPage("PopPage_CalibratePage");
            }
        }
    }
}
