/*
 * Singleton that starts tutorial stages on HangarGuider. StartGarageTutorial defers CheckTutorial
 * through the Invoker, gated on level unloading having finished and the main or map page having
 * finished bringing in. CheckTutorial then initialises HangarGuider and starts the first stage, in
 * AllTutorialStages order, that passes TutorialUtils.CanStart. StartWork needs internet
 * reachability and a defined first step before it sets Stage and enters that step, while StopWork
 * only broadcasts a message. Delayed invokes share one group id so Release can cancel them
 * together.
 */
using System.Linq;
using UnityEngine;
using VelviVo;
using Object = UnityEngine.Object;

namespace Dravinix
{
    public class TutorialMgr : MonoSingletonAC<TutorialMgr>
    {
        private static string TUTORIAL_PLANE = "B08";
        public static TerrainName TUTORIAL_TERRAIN = TerrainName.DefenceTrain;

        /// <summary>
        /// Group id for every delayed invoke queued here, so Release can cancel them in one call.
        /// </summary>
        private const int DelayInvokeGroup = 2003;

        protected override void Construct()
        {
            gameObject.name = GetType().ToString();
            // Keeps the manager alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }

        protected override void Release()
        {
            // Only cancels when an Invoker exists, so teardown does not go through Inst without
            // one.
            if (MonoSingletonAC<Invoker>.Exist())
            {
                MonoSingletonAC<Invoker>.Inst.CancelInvokeEventByGroupId(DelayInvokeGroup);
            }
        }

        //存在任意阶段值是会触发的
        public bool IsWork
        {
            get
            {
                // False whenever HangarGuider is absent; otherwise true while a step is running or
                // when any stage passes CanStart, UI check included.
                if (!HangarGuider.Exist)
                {
                    return false;
                }
                if (IsInTutorial) return true;
                return TutorialUtils.AllTutorialStages.Any(stage => TutorialUtils.CanStart(stage));
            }
        }

        public bool IsInTutorial
        {
            get { return HangarGuider.Exist && HangarGuider.Inst.Step != TutorialStep.None; }
        }
        
        private bool IsMainPageReady()
        {
            return PageMgr.IsPageActive("MainPage") && PageMgr.GetExistedPage("MainPage").IsFinishedBringIn;
        }

        private bool IsMapUIPageReady()
        {
            return PageMgr.IsPageActive("MapUIPage") && PageMgr.GetExistedPage("MapUIPage").IsFinishedBringIn;
        }

        public void StartGarageTutorial()
        {
            // Condition handed to InvokeEventWhile together with CheckTutorial: level unloading
            // completed and either MainPage or MapUIPage active and fully brought in.
            var loadingRoomState = new System.Func<bool>(() => LevelManager.IsLoadingLevelUnloadedCompleted() && (IsMainPageReady() || IsMapUIPageReady()));
            // When every stage is already complete, nothing is queued.
            if (TutorialUtils.AllTutorialStages.All(stage => ProfileMgr.TutorialProfile.IsComplete(stage)))
            {
                return;
            }
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(CheckTutorial,loadingRoomState, DelayInvokeGroup);
        }

        public void CheckTutorial()
        {
            InitTutorial();
        }

        private void InitTutorial()
        {
            HangarGuider.Init();
            // Stages are tried in list order and the loop stops at the first one that starts, so
            // each check starts at most one stage.
            foreach (var stage in TutorialUtils.AllTutorialStages)
            {
                if (TryStartWork(stage))
                {
                    break;
                }
            }
        }

        public bool TryStartWork(TutorialStage stage)
        {
            // Never starts a second stage while a step is already active.
            if (IsInTutorial)
            {
                return false;
            }
            if (!TutorialUtils.CanStart(stage))
            {
                return false;
            }
            StartWork(stage);
            return true;
        }

        public void StartWork(TutorialStage stage)
        {
            // Without internet reachability the call returns silently and leaves HangarGuider
            // untouched.
            if (!Common.Utility.InternetReachabe)
            {
                return;
            }

            var step = TutorialUtils.GetFirstStep(stage);
            if (step == TutorialStep.None)
            {
                return;
            }
            
            // Uses the enum range from Airbase_Find to Airbase_ManualCountdown, so reordering
            // TutorialStage changes which stages reset manipulation to idle and leave the build
            // menu here.
            if (stage >= TutorialStage.Airbase_Find && stage <= TutorialStage.Airbase_ManualCountdown)
            {
                MnpltMgr.SetToIdleState();
                MonoSingleton<AirbaseFacilityHudMgr>.Inst.ExitBuildMenu();
            }

            // The stop flag is cleared and Stage set before EnterStep runs.
            HangarGuider.Inst.StopTutorial = false;
            HangarGuider.Inst.Stage = stage;
            HangarGuider.Inst.EnterStep(step);
        }

        public void StopWork( bool closeHotArea = true)
        {
            // The broadcast does not require a listener, so calling it with none subscribed is
            // allowed; closeHotArea is passed through as the payload.
            Messenger<bool>.Broadcast("TutorialMgrStopWork", closeHotArea, MessengerMode.DONT_REQUIRE_LISTENER);
        }
        
        public void LearnHowToFight()
        {
            // Order here: switch to the tutorial plane, take a profile snapshot, enable the
            // control pad, start Battle_Operation, then launch offline mode on TUTORIAL_TERRAIN as
            // a coroutine.
            ProfileMgr.PlaneProfile.CurrentPlane = GetTutorialPlane();
            Singleton<UserProfile>.Inst.TakeSnapshot();
            ProfileMgr.LocalUserProfile.IsControlPad = true;
            StartWork(TutorialStage.Battle_Operation);
            StartCoroutine(global::Photon.PhotonHelper.OfflineMode(Base.EF5.GameMode.Normal, TUTORIAL_TERRAIN));
        }

        public string GetTutorialPlane()
        {
            return TUTORIAL_PLANE;
        }
        
        public int GetNPCLevel()
        {
            return 1;
        }

        public void ResetData()
        {
            // Reset only stops work, with the default of closing the hot area.
            StopWork();
        }
    }
}
