/*
 * Runs the guided-tutorial flow on top of the game's pages. A repeating timer in
 * CheckTutorialStart looks for the first unfinished stage whose logic and UI checks pass and hands
 * it to TutorialMgr.StartWork. Steps then arrive through EnterStep, which shows a dialog, a click
 * guide through HangarGuiderUICtl, or a deferred action on the Invoker. Each of these finishes by
 * calling CompleteStep, which either redirects to a chosen step or moves to the enum value one
 * higher; when there is no such value, it moves on to the next stage TutorialMgr accepts. Step and
 * Stage are the shared state, and Step being None is what lets polling start a new stage.
 * Page-dismiss and stop-work messages and the skip button feed back into the same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using VelviVo;

namespace Dravinix
{
    /// <summary>
    /// Singleton MonoBehaviour reached through Inst. It is found in the scene or created from the
    /// "HangarGuider" UI prefab, and it stays alive so its polling and message listeners keep
    /// running across pages.
    /// </summary>
    public class HangarGuider : MonoBehaviour
    {
        /// <summary>
        /// Root of the skip button; SkipActive null-checks it, so a prefab without the button still
        /// works.
        /// </summary>
        public GameObject skipGo;
        /// <summary>
        /// Localized once in Awake from the "SkipTutorial" key.
        /// </summary>
        public Text skipLabel;

        /// <summary>
        /// Passed to every InvokeEventWhile call in EnterStep, so OnDestroy can drop all those
        /// pending deferred actions with one CancelInvokeEventByGroupId call.
        /// </summary>
        private const int DelayInvokeGroup = 2004;


        public const float PopPageWaitTm = 0.5f;
        /// <summary>
        /// Serves both as the CheckTutorialStart polling interval in seconds and as the usual delay
        /// handed to ShowClickGuiderPage and ShowFriendlyDialog.
        /// </summary>
        public const float NormalWaitTm = 0.2f;
        public const float ReturnMapWaitTm = 1.0f;

        /// <summary>
        /// Owns the click-guide page and the finger animation. Most tap steps pass ClickCallback to
        /// it, so the tap ends in CompleteStep.
        /// </summary>
        private readonly HangarGuiderUICtl _uiCtrl = new HangarGuiderUICtl();

        /// <summary>
        /// Set to true by SkipTutorial; nothing in this class sets it back.
        /// </summary>
        public bool StopTutorial { get; set; }

        /// <summary>
        /// Read by EnterStep to decide whether entering a step already finishes the stage;
        /// EnterNextStage and ResetState set it back to None.
        /// </summary>
        public TutorialStage Stage { get; set; }

        /// <summary>
        /// Written only inside this class. None means idle, which is the only state in which
        /// CheckTutorialStart looks for a new stage.
        /// </summary>
        public TutorialStep Step { get; private set; }

        public bool CurStateIs(TutorialStep step)
        {
            return step == Step;
        }

        /// <summary>
        /// Clears both fields and hides the skip button, but leaves the click guide, finger and
        /// hot-area mask as they are.
        /// </summary>
        public void ResetState()
        {
            Stage = TutorialStage.None;
            Step = TutorialStep.None;
            SkipActive(false);
        }

        private MainPage _mainPage;

        /// <summary>
        /// Looked up lazily and cached. The Unity bool check on _mainPage also treats a destroyed
        /// page as missing, so a rebuilt MainPage is found again. The property stays null while
        /// PageMgr has no "MainPage" or it is not a MainPage.
        /// </summary>
        private MainPage MainPage
        {
            get
            {
                if (!_mainPage)
                {
                    var tmpPage = PageMgr.GetPage("MainPage");
                    if (tmpPage != null)
                    {
                        _mainPage = tmpPage as MainPage;
                    }
                }
                return _mainPage;
            }
        }
        private RectTransform _fightRectTf;

        /// <summary>
        /// Cached the same way as MainPage: the "Fight" child of onlineMatchTrans is searched again
        /// only when the cached transform is missing or destroyed.
        /// </summary>
        public RectTransform MainPageFightRectTf
        {
            get
            {
                if (!_fightRectTf)
                {
                    _fightRectTf = MainPage.onlineMatchTrans.Find("Fight") as RectTransform;
                }
                return _fightRectTf;
            }
        }

        private static HangarGuider _inst;

        /// <summary>
        /// Looks for an existing instance first and only instantiates the prefab under
        /// PageMgr.UIParent when none is found. Awake runs during Instantiate, so the listeners and
        /// polling are already running when Inst returns.
        /// </summary>
        public static HangarGuider Inst
        {
            get
            {
                if (_inst == null)
                {
                    _inst = FindObjectOfType<HangarGuider>();
                    if (_inst == null)
                    {
                        _inst = Instantiate(Loader.UIPrefabLoader("HangarGuider"), PageMgr.UIParent).GetComponent<HangarGuider>();
                    }
                }
                return _inst;
            }
        }

        /// <summary>
        /// Unlike Inst, this never creates the object, so callers can test for it without spawning
        /// the prefab.
        /// </summary>
        public static bool Exist
        {
            get { return _inst != null; }
        }

        /// <summary>
        /// Forces creation through Inst, then resets the local position and scale so the instance
        /// sits at the origin of its UI parent at unit size.
        /// </summary>
        public static void Init()
        {
            HangarGuider inst = Inst;
            inst.transform.localPosition = Vector3.zero;
            inst.transform.localScale = Vector3.one;
        }

        #region lifeCycle
        private void Awake()
        {
            // GetType().ToString() yields the namespace-qualified name, so the object shows up as
            // "Dravinix.HangarGuider".
            gameObject.name = GetType().ToString();
            AddListener();
            if (skipLabel)
            {
                skipLabel.text = LanguageManager.GetValue("SkipTutorial");
            }
            // The skip button stays hidden until EnterStep reaches a step whose stage has skip
            // stages.
            SkipActive(false);
            // Polling starts at once with no delay and repeats every NormalWaitTm (0.2 s). It is
            // cancelled in CheckTutorialStart after a pass that finds every stage complete, and
            // again in OnDestroy.
            InvokeRepeating("CheckTutorialStart", 0, NormalWaitTm);
        }

        private void OnDestroy()
        {
            // Unsubscribing here stops Messenger from calling back into a destroyed object.
            RemoveListener();
            CancelInvoke("CheckTutorialStart");
            // Checked with Exist so teardown does not reach for Invoker.Inst when no Invoker is
            // present.
            if (MonoSingletonAC<Invoker>.Exist())
            {
                MonoSingletonAC<Invoker>.Inst.CancelInvokeEventByGroupId(DelayInvokeGroup);
            }
        }
        #endregion

        private void SkipActive(bool active)
        {
            if (skipGo)
            {
                skipGo.SetActive(active);
            }
        }

        /// <summary>
        /// Opens a confirmation dialog with "Cancel" and "SkipTutorial_Button" buttons;
        /// SkipTutorial is passed as the confirm callback, so nothing is skipped until the player
        /// confirms.
        /// </summary>
        public void OnTapSkip()
        {
            DialogPage.Show("SkipTutorial", "SkipInstructionMsg", null, "Cancel", null, "SkipTutorial_Button", SkipTutorial,
                true, true, null, "H_BTN_Red_S");
        }

        /// <summary>
        /// Public way for other code to finish the current step. It takes the same path as a tap on
        /// the click guide.
        /// </summary>
        public void CompleteCurrentState()
        {
            CompleteStep(Step);
        }

        #region TutorialStep
        /// <summary>
        /// Step is assigned first because most callbacks below read Step when they fire, not the
        /// captured argument; they complete whatever step is current at that moment. For any step
        /// other than None, EnterStep sets the skip button, hides the previous click guide, may
        /// save the stage as complete, shows the hot-area mask, runs the step's action, and finally
        /// calls SetSibling. Branches that return early skip that final SetSibling.
        /// </summary>
        public void EnterStep(TutorialStep step)
        {
            Step = step;
            if (step == TutorialStep.None)
            {
                //tutorial是互斥的，故在这里关闭hotAreaMask
                PageMgr.Hide("PopPage_HotAreaMask");
                return;
            }
            // The skip button is visible only when GetSkipStage returns a list for this step's
            // stage.
            SkipActive(GetSkipStage(step) != null);
            // The old click guide is hidden before the new step decides whether it needs one, so a
            // guide never lingers from the previous step.
            _uiCtrl.ClickGuiderPage.gameObject.SetActive(false);

            // When the table in TutorialUtils names this step as the one whose entry finishes the
            // current Stage, the stage is saved as complete (argument 1) when the step starts,
            // before the player acts.
            if (TutorialUtils.GetEnterStepToFinish(Stage) == step)
            {
                ProfileMgr.TutorialProfile.CompleteStage(Stage, 1);
            }
            // Shown for every non-None step. The DailyMission branch later moves its hot area onto
            // each task as the dialog pages advance.
            PopPage_HotAreaMask hotAreaMask = PageMgr.ShowTipPage("PopPage_HotAreaMask", null) as PopPage_HotAreaMask;
            switch (step)
            {
                // Completes at once, so control goes straight to the next enum value through
                // CompleteStep.
                case TutorialStep.ChangeName:
                    CompleteStep(Step);
                    break;
                case TutorialStep.FriendlyHintBeforeNameSetting:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_WelcomeToHangar", "tHint_Han_SetName");
                    break;
                // This branch sets no completion callback, so the step stays current until
                // something else calls CompleteCurrentState or EnterStep.
                case TutorialStep.TapNameEdit:
                    PageMgr.ShowPopPage("Setting_ChangeNamePage", null);
                    break;
                case TutorialStep.FriendlyHintAfterNameSetting:
                    // The dialog has two lines when the name page reports a change and one line
                    // otherwise; both end by completing the step.
                    if (Setting_ChangeNamePage.HasChangedName)
                    {
                        PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_PerfectName", "tHint_InitInHangar");
                    }
                    else
                    {
                        PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_InitInHangar");
                    }
                    break;
                case TutorialStep.StoryDialog_BeforeFirstPlane:
                    // The request's success callback only logs an analytics event; the reward
                    // display below does not wait for the response.
                    Client.Request("TutorialLogic:GetFirstReward").OnRequestSuccess(
                        t =>
                        {
                            GA.GameAnalysis.Reward_NewPlayerRegister();
                        });
                    {
                        // The config string is split on commas and only the first two entries are
                        // used. For "a,b" there are two reward items; fewer than two entries would
                        // make items[1] fail.
                        var items = CfgDataCollection.GetMiscCfgData().GetFirstReward.Split(',');
                        var chestRewardItemList = new List<RewardContentItem>() { new RewardContentItem(items[0]), new RewardContentItem(items[1]) };
                        PageHepler.Workflow_ShowRewardBalance(chestRewardItemList, () =>
                        {
                            CompleteStep(Step);
                            // The particle plays after CompleteStep has already moved to the next
                            // step.
                            ParticleUnit.Play("NewPlane");
                        });
                    }
                    break;
                case TutorialStep.UnlockedHintBeforeBossStage:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_EnemyAttack");
                    break;
                case TutorialStep.ClickLevelFlag:
                    // If the map page is already open, the step completes at once through
                    // ClickCallback instead of pointing at the flag.
                    if (PageMgr.IsPageActive("MapUIPage"))
                    {
                        ClickCallback(TutorialStep.ClickLevelFlag);
                    }
                    else
                    {
                        _uiCtrl.ShowClickGuiderPage(TutorialStep.ClickLevelFlag, NormalWaitTm, ClickCallback);
                    }
                    break;
                case TutorialStep.InitIntoGame:
                    {
                        // The camera jumps to building "v9" and then starts an animated focus on
                        // it. The dialog is deferred on the Invoker until the map record has
                        // loaded and the camera has stopped moving, tagged with DelayInvokeGroup.
                        MonoSingleton<UGUIMapController>.Inst.FocusBuildingImmediate("v9", 30);
                        MonoSingleton<UGUIMapController>.Inst.FocusMissionBuilding("v9", 10, Vector3.zero, 1.2f);
                        MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                            {
                                PageAdapter.ShowFriendlyDialog(
                                () =>
                                {
                                    CompleteStep(Step);
                                }, "tHint_UnableRebuildAirBase", "tHint_EliminateDevilCorps");
                            }
                            , () => UGUIMapBuildingMgr.LoadMapRecord && !MonoSingleton<UGUIMapController>.Inst.IsMovingToFocus, DelayInvokeGroup);
                    }
                    break;

                case TutorialStep.SwitchToRebuildCenter:
                    // The click guide is deferred until UGUIMapBuildingMgr.LoadMapRecord is true,
                    // so the target is pointed at only after the map data exists.
                    MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(
                        () =>
                        {
                            _uiCtrl.ShowClickGuiderPage(TutorialStep.SwitchToRebuildCenter, NormalWaitTm, ClickCallback);
                        }
                        , () => UGUIMapBuildingMgr.LoadMapRecord, DelayInvokeGroup);
                break;
                case TutorialStep.Method4Search:
                    // The tap does not call CompleteStep. It hides the finger with false, the same
                    // flag OnTutorialMgrStopWork names closeHotArea, and saves Use_SearchMenu as
                    // complete, while Step stays Method4Search.
                    _uiCtrl.ShowClickGuiderPage(TutorialStep.Method4Search, NormalWaitTm, x =>
                    {
                        _uiCtrl.HideFingerTween(false);
                        ProfileMgr.TutorialProfile.CompleteStage(TutorialStage.Use_SearchMenu, 1);
                    });
                    break;
                case TutorialStep.GetChest:
                    PageAdapter.ShowFriendlyDialog(
                    () =>
                    {
                        CompleteStep(Step);
                    }, 1f, "tHint_GetChest");
                    break;
                case TutorialStep.TapChestIcon:
                    _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                    break;
                case TutorialStep.OpenChest:
                    // OpenChest completes on tap after a 0.5 s delay. ClickChest below gets no
                    // callback, because OnPageDismissEvt completes it when "PopPage_ChestBalance"
                    // closes.
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.ClickChest:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, null);
                    break;
                case TutorialStep.WaitAddChestOpenTime:
                    // Completion is deferred until PageHepler reports the chest-opening process
                    // has ended.
                    MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                    {
                        CompleteStep(Step);
                    }
                        , () => !PageHepler.IsInOpenChestPageProcess(), DelayInvokeGroup);
                    break;
                case TutorialStep.Hint4Alteration:
                    // CompleteStep rewrites this step according to whether "MapUIPage" is active,
                    // so the next step is either the enum value after Hint4Alteration or the one
                    // after that.
                    PageAdapter.ShowFriendlyDialog(
                    () =>
                    {
                        CompleteStep(TutorialStep.Hint4Alteration);
                    }, "tHint_GetBlueprint");
                    break;
                case TutorialStep.PointHanBttnForAlteration:
                case TutorialStep.Method4Open_AlterationPage:
                case TutorialStep.Method4Alteration:
                    _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                    break;
                case TutorialStep.PointConfirmButton:
                    // No callback is given; nothing in EnterStep completes this step.
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, null);
                    break;
                case TutorialStep.ForceCloseAlterationPage:
                    // The upgrade page is closed before the dialog. While Step stays here,
                    // OnPageDismissEvt re-enters this step whenever "PopPage_LevelUpPage" closes,
                    // which shows the dialog again.
                    PageMgr.Hide("PopPage_UpgradePlanePage");
                    PageAdapter.ShowFriendlyDialog(
                    () =>
                    {
                        CompleteStep(Step);
                    }, 2f, "tHint_UpgradePlane", "tHint_UpgradeTech");
                    break;
                case TutorialStep.Method4SaveAlteration:
                    // Completes immediately. CompleteStep shifts it by one when
                    // "PopPage_Alteration" is active, so the next step becomes
                    // Method4SaveAlteration+2 instead of +1.
                    CompleteStep(TutorialStep.Method4SaveAlteration);
                    break;
                case TutorialStep.PointHanBttnAter4Upgrade:
                // Completing PointHanBttnAter4Upgrade jumps straight to Method4Upgrade; the other
                // two advance normally.
                case TutorialStep.Method4Open_UpgradePlanePage:
                case TutorialStep.Method4Upgrade:
                    _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                    break;
                case TutorialStep.Method4ClosePage:
                    // No callback here; nothing in this class completes Method4ClosePage from a
                    // tap.
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, null);
                    break;
                case TutorialStep.Hint4TechUpgrade:
                    PageAdapter.ShowFriendlyDialog(
                    () =>
                    {
                        CompleteStep(Step);
                    }, 1.8f, "tHint_UpgradeTechSuccess");
                    break;
                case TutorialStep.Method4OpenTechUpgradePage:
                    _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                    break;
                case TutorialStep.Hint_SkillLibrary:
                    PageAdapter.ShowFriendlyDialog(
                    () =>
                    {
                        CompleteStep(Step);
                    }, "tHint_SpecialAttribute", "tHint_UnlockSpecialAttribute");
                    break;
                case TutorialStep.Method_SkillLibrary:
                    _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                    break;
                case TutorialStep.Method4LearnTech:
                    _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                    break;
                case TutorialStep.HintBeforeLevel10Mission:
                    PageAdapter.ShowFriendlyDialog(
                    () =>
                    {
                        CompleteStep(Step);
                    }, 1f, "tHint_BaseDestroyed", "tHint_FoundBase", "tHint_EliminateDevilLegion");
                    break;
                case TutorialStep.ClickOpenChestHint:
                    PageAdapter.ShowFriendlyDialog(
                    () =>
                    {
                        CompleteStep(Step);
                    }, 1f, "tHint_OpenChest");
                    break;
                case TutorialStep.ReceiveChestMsg:
                    {
                        // Level10_GetBossChest is passed 0 here and 1 when
                        // WaitAddBossChestOpenTime is entered; the reward shown is a single item
                        // built from literal values.
                        ProfileMgr.TutorialProfile.CompleteStage(TutorialStage.Level10_GetBossChest, 0);
                        var rewardContentList = new List<RewardContentItem>() { new RewardContentItem("R", "CKey", 30, "") };
                        PageHepler.Workflow_ShowRewardBalance(rewardContentList, () =>
                        {
                            CompleteStep(Step);
                        });
                    }
                    break;
                case TutorialStep.ClickOpenChest:
                    _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                    break;
                case TutorialStep.ClickChangeTo3Direction:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.ClickConfirm:
                    // ClickConfirm has no tap callback. OnPageDismissEvt completes it when
                    // "PopPage_ChestBalance" closes, and CompleteStep then sets
                    // "BlockOpenChestRequest".
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, null);
                    break;
                case TutorialStep.WaitAddBossChestOpenTime:
                    // Unlike most waits, the deferred action completes the captured step, not
                    // Step, so it finishes this step even if Step has changed by the time it runs.
                    ProfileMgr.TutorialProfile.CompleteStage(TutorialStage.Level10_GetBossChest, 1);
                    MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                    {
                        CompleteStep(step);
                    }
                        , () => !PageHepler.IsInOpenChestPageProcess(), DelayInvokeGroup);
                    break;
                case TutorialStep.ReceivedMissionComplete:
                    // CompleteStep runs first; it sets "BlockLevelChallengeRequest" and advances.
                    // The dialog that follows has no callback, so progress does not wait on it.
                    CompleteStep(Step);
                    PageAdapter.ShowFriendlyDialog(null, NormalWaitTm, "tHint_ClassChallenge", "tHint_ClassChallengeIntro");
                    break;
                case TutorialStep.HintFightUnlockPI:
                    PageAdapter.ShowFriendlyDialog(
                    () =>
                    {
                        CompleteStep(Step);
                    }, NormalWaitTm, "tHint_Premium1");
                    break;
                case TutorialStep.PointPIButton:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.HintBeforeFirstPIFight:
                    PageAdapter.ShowFriendlyDialog(
                    () =>
                    {
                        CompleteStep(Step);
                    }, NormalWaitTm, "tHint_Premium2");
                    break;
                case TutorialStep.BeforeAirBombAppear:
                    // When "Weapon_Bomb" is already active, the step completes at once; otherwise
                    // the player is pointed at the control.
                    if (PageMgr.IsPageActive("Weapon_Bomb"))
                    {
                        CompleteStep(Step);
                    }
                    else
                    {
                        _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    }
                    break;
                case TutorialStep.AirBombHintBeforeFirstAttack:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "AirBomb_Desc");
                    break;
                case TutorialStep.OccupyExplorePage:
                    // This step only routes: with the map page open it goes to
                    // OccupyExplorePageHintAgain, otherwise to OccupyExplorePageHint. SetSibling
                    // then runs in both the inner and outer call.
                    if (PageMgr.IsPageActive("MapUIPage"))
                    {
                        EnterStep(TutorialStep.OccupyExplorePageHintAgain);
                    }
                    else
                    {
                        EnterStep(TutorialStep.OccupyExplorePageHint);
                    }
                    break;
                case TutorialStep.OccupyExplorePageHint:
                    PageAdapter.ShowFriendlyDialog(
                    () =>
                    {
                        CompleteStep(Step);
                    }, "tHint_AirForceBase_1", "tHint_AirForceBase_2");
                    break;
                case TutorialStep.OccupyExploreButton:
                    // Completing this step is redirected by CompleteStep to
                    // BackToOccupyExploreButton.
                    _uiCtrl.ShowClickGuiderPage(TutorialStep.OccupyExploreButton, NormalWaitTm, ClickCallback);
                    break;
                case TutorialStep.OccupyExplorePageHintAgain:
                    PageAdapter.ShowFriendlyDialog(
                    () =>
                    {
                        CompleteStep(Step);
                    }, "tHint_AirForceBase_1", "tHint_AirForceBase_2");
                    break;
                case TutorialStep.BackToOccupyExploreButton:
                    // The guide waits until the map record has loaded and building taps are no
                    // longer blocked. CompleteStep leaves the finger tween running when this step
                    // ends.
                    MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                    {
                        _uiCtrl.ShowClickGuiderPage(TutorialStep.BackToOccupyExploreButton, NormalWaitTm, ClickCallback);
                    }
                        , () => UGUIMapBuildingMgr.LoadMapRecord && !MonoSingleton<UGUIMapController>.Inst.IsBlockBuildingTap(), DelayInvokeGroup);

                    break;
                case TutorialStep.ClickRebuildCenter:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.Wait4RebuildCenterTipOver:
                    // Completes once a Level2_Airbase singleton exists; no UI is shown while
                    // waiting.
                    MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                    {
                        CompleteStep(Step);
                    }
                        , () => MonoSingleton<Level2_Airbase>.Exist(), DelayInvokeGroup);
                break;
                case TutorialStep.RebuildCenterTip:
                    // When the center facility is already built, the reminder is skipped and the
                    // congratulation step runs instead. The return avoids a second SetSibling
                    // after the nested EnterStep.
                    if (ProfileMgr.AirbaseProfile.GetFacility(AirbaseFacilityType.center).IsBuild)
                    {
                        EnterStep(TutorialStep.CongratulationsRebuildCenter);
                        return;
                    }
                    else
                    {
                        PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_RebuildCenter");
                    }
                    
                    break;
                case TutorialStep.StartRebuildCenter:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.RebuildCenterFinish:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, s =>
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("CenterRebuilt_Tip"));
                        ClickCallback(s);
                    });
                    break;
                case TutorialStep.CongratulationsRebuildCenter:
                    // If Level10_Rebuild_AirBase is already complete, the step completes without a
                    // dialog. Otherwise completion sits inside the success callback of
                    // "TutorialLogic:GetAirbaseReward", so the flow moves on only after that
                    // request succeeds and the configured reward list has been shown.
                    if (ProfileMgr.TutorialProfile.IsComplete(TutorialStage.Level10_Rebuild_AirBase))
                    {
                        CompleteStep(TutorialStep.CongratulationsRebuildCenter);
                        return;
                    }
                    else
                    {
                        PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            Client.Request("TutorialLogic:GetAirbaseReward").OnRequestSuccess(
                                t =>
                                {
                                    var rewardList = CfgDataUtils.ParseRewardList(CfgDataCollection.GetMiscCfgData().AirbaseReward);
                                    PageHepler.Workflow_ShowRewardBalance(rewardList, () =>
                                    {
                                        CompleteStep(Step);
                                    });
                                });
                        }, "tHint_RebuildCenterFinish");
                    }
                    break;
                case TutorialStep.RemindStartRebuildingPower:
                    // If the meteorite facility is built or upgrading, completion is reported as
                    // WaitSpeedUpComplete. The flow then continues from the enum value after
                    // WaitSpeedUpComplete, skipping the building steps in between.
                    AirbaseFacilityData meteorite = ProfileMgr.AirbaseProfile.GetFacility(AirbaseFacilityType.meteorite);
                    if (meteorite.IsBuild)
                    {
                        CompleteStep(TutorialStep.WaitSpeedUpComplete);
                    }
                    else if(meteorite.IsUpgrading)
                    {
                        CompleteStep(TutorialStep.WaitSpeedUpComplete);
                    }
                    else
                    {
                        PageAdapter.ShowFriendlyDialog(
                            () =>
                            {
                                CompleteStep(Step);
                            }, "tHint_StartRebuilt");
                    }
                    break;
                case TutorialStep.ClickRebuildingPower:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.RemindStartRebuildingCrystal:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_CrystalFactoryGenerate");
                    break;
                case TutorialStep.ClickRebuildingCrystal:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.TipsClickRebuildingSpeedUp:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_ClickFinishBuild");
                    break;
                case TutorialStep.ClickRebuildingSpeedUp:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.WaitSpeedUpComplete:
                    // Ends the flow by entering None after 0.5 s instead of calling CompleteStep,
                    // so no analytics event or stage completion is sent from here for this step,
                    // and Stage keeps its value.
                    MonoSingletonAC<Invoker>.Inst.InvokeDelay(() =>
                    {
                        EnterStep(TutorialStep.None);
                    },0.5f, 0);

                    break;
                case TutorialStep.RazaShootsUnknownAttack:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_RadarRevealAirBase");
                    break;
                case TutorialStep.ClickRadarRevealAirBase:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.RazaCommandPower:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.RazaStoryDialog:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_CrystalFull");
                    break;
                case TutorialStep.ClickCrystalIcon:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.RazaDialogCrystalCollect:
                    {
                        // Assumes the build page is already open. It switches to the basic view
                        // and scrolls to the crystal factory, then shows the guide 0.3 s later;
                        // the delayed call reads Step at that time.
                        var page = PageMgr.GetExistedPage<PopPage_AirbaseBuild>();
                        page.ShowBasic();
                        page.MoveTo(AirbaseFacilityType.crystalFactory);
                        MonoSingletonAC<Invoker>.Inst.InvokeDelay(() =>
                        {
                            _uiCtrl.ShowClickGuiderPage(Step, 0.5f, ClickCallback);
                        },0.3f);
                    }
                    break;
                case TutorialStep.RazaStoryDialog2:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_BuildPowerStation");
                    break;
                case TutorialStep.OpenBuildPage:
                    // The build page is closed before the guide points at the button for this
                    // step.
                    PageMgr.Hide("PopPage_AirbaseBuild");
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.ClickBuildPower:
                    {
                        var page = PageMgr.GetExistedPage<PopPage_AirbaseBuild>();
                        page.ShowBasic();
                        page.MoveTo(AirbaseFacilityType.powerPlant);
                        MonoSingletonAC<Invoker>.Inst.InvokeDelay(() =>
                        {
                            _uiCtrl.ShowClickGuiderPage(Step, 0.5f, ClickCallback);
                        }, 0.3f);
                    }
                    break;
                case TutorialStep.RazaStoryDialog3:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_PowerStationBuildFinish");
                    break;
                case TutorialStep.OpenDefencePage:
                    // The tap first switches the open build page to its defence view and then
                    // completes the step.
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, s =>
                    {
                        PageMgr.GetExistedPage<PopPage_AirbaseBuild>().ShowDefence();
                        ClickCallback(s);
                    });
                    break;
                case TutorialStep.StoryDialogDefenceBuild:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_BuildDefenseHangar");
                    break;
                case TutorialStep.ClickBuildDefence:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.ClickDefenceBuild:
                    {
                        // Same pattern as the crystal and power steps: basic view, scroll to the
                        // defence base, then the guide after 0.3 s.
                        var page = PageMgr.GetExistedPage<PopPage_AirbaseBuild>();
                        page.ShowBasic();
                        page.MoveTo(AirbaseFacilityType.defenseBase);
                        MonoSingletonAC<Invoker>.Inst.InvokeDelay(() =>
                        {
                            _uiCtrl.ShowClickGuiderPage(Step, 0.5f, ClickCallback);
                        }, 0.3f);
                    }
                    break;
                case TutorialStep.RazaDialog3:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_AttackToRankUp", "tHint_RankRewardChest");
                    break;
                case TutorialStep.ClickAirbaseRank:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.RazaStoryDialog4:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_DestroyEnemyAirBase", "tHint_EnterTopPlayerRank");
                    break;
                case TutorialStep.ClickAirbaseInfoBubble:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.TipInfoBubble:
                    // After 0.4 s the open rank page shows its info bubble and the guide points at
                    // it.
                    MonoSingletonAC<Invoker>.Inst.InvokeDelay(() =>
                    {
                        PageMgr.GetExistedPage<PopPage_AirbaseRank>().ShowInfoBubble();
                        _uiCtrl.ShowClickGuiderPage(Step, 0.5f, ClickCallback);
                    },0.4f);
                    break;
                case TutorialStep.DialogResearchProject:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_ResearchProjectBonus", "tHint_TechPointsEffect");
                    break;
                case TutorialStep.ClickAirbaseTech:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;

                #region main_progress
                case TutorialStep.ClickTeam:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, NormalWaitTm,  "tHint_UnlockTeam", "tHint_TeamIntro");
                    break;
                case TutorialStep.ClickFriend:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, NormalWaitTm, "tHint_UnlockFriend", "tHint_FriendIntro");
                    break;
                case TutorialStep.ClickMultiplayer:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, NormalWaitTm, "tHint_UnlockGroupBattle", "tHint_GroupBattleIntro");
                    break;
                case TutorialStep.ClickTech:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_UnlockResearch");
                    break;
                case TutorialStep.ForceClickSkillLibrary:
                    // While Lv10_StartForgingEngine is waiting to complete, the tap reports
                    // Method2StartForgingEngine as done, so the flow resumes at the enum value
                    // after it without replaying the forging reward. Otherwise the tap completes
                    // this step normally.
                    if (ProfileMgr.TutorialProfile.IsWaitComplete(TutorialStage.Lv10_StartForgingEngine))
                    {
                        _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, x=>
                        {
                            CompleteStep(TutorialStep.Method2StartForgingEngine);
                        });
                    }
                    else
                    {
                        _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                    }
                    break;
                case TutorialStep.Method2StartLearnTech:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_PartsIntro", "tHint_CreateEngine");
                    break;
                case TutorialStep.Method2StartForgingEngine:
                    // Lv10_StartForgingEngine is marked with 0 before a fixed reward of 12 of one
                    // part item is shown; closing the reward completes the step.
                    ProfileMgr.TutorialProfile.CompleteStage(TutorialStage.Lv10_StartForgingEngine, 0);
                    {
                        var rewardList = new List<RewardContentItem>() { new RewardContentItem("LJ", "A1", 12, "") };
                        PageHepler.Workflow_ShowRewardBalance(rewardList, () =>
                        {
                            CompleteStep(Step);
                        });
                    }
                    break;
                case TutorialStep.Method2ChoosePartType:
                    _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                    break;
                case TutorialStep.Method2ChooseFirstEnginePart:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.Method2StartForging:
                    // Waits 3 s before pointing. OnPageDismissEvt can also complete this step when
                    // "PopPage_CreateEquipConfirmPage" closes while the lab is open.
                    _uiCtrl.ShowClickGuiderPage(step, 3, ClickCallback);
                    break;
                case TutorialStep.Method2ConfirmForging:
                    _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                    break;
                case TutorialStep.Method2TipsAboutEquipMyEngine:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_InstallEngine", "tHint_GetPartsTip");
                    break;
                case TutorialStep.Method2StartReplaceEngine:
                    _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                    break;
                case TutorialStep.Method2ConfirmReplaceEngine:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_InstaIlEngine");
                    break;
                #endregion

                case TutorialStep.ClickWorldWar:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, NormalWaitTm, "tHint_UnlockWorldWar", "tHint_WorldWarIntro");
                    break;
                case TutorialStep.JustReceivedBP:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_BlueprintItems");
                    break;
                case TutorialStep.SuggestOpenBPPage:
                    _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                    break;
                case TutorialStep.JustUsedBP:
                    {
                        var rewardList = new List<RewardContentItem>();
                        // Each configured cost becomes a reward string of the form "type:value".
                        // For a cost of type X and value 5 that is "X:5". The completion handler
                        // is passed to the chest balance page under the "handle" key.
                        foreach (var cost in CfgDataUtils.ParseResCostList(CfgDataCollection.GetMiscCfgData().InitBpProp))
                        {
                            rewardList.Add(new RewardContentItem(cost.CostType + ":" + cost.CostValue));
                        }
                        Action handle = () => { CompleteStep(Step); };
                        PageMgr.ShowTipPage("PopPage_ChestBalance", PageParam.Hash("rewardContent", rewardList, "handle", handle));
                    }
                    break;
                case TutorialStep.JustUsedIt:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_CheckBlueprintItems", "tHint_UseBlueprintItems");
                    break;
                case TutorialStep.SuggestOpenAlterationPage:
                    _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                    break;
                case TutorialStep.ClickSeasonGuide:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_UnlockSeasonGuide", "tHint_SeasonGuideIntro");
                    // ClickMakeSomethingNotice is saved as complete as soon as the dialog opens,
                    // not when it closes.
                    ProfileMgr.TutorialProfile.CompleteStage(TutorialStage.ClickMakeSomethingNotice, 1);
                    break;
                case TutorialStep.ClickPlane:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_SwitchPlane");
                    break;
                case TutorialStep.SuggestOpenPlanePage:
                case TutorialStep.OpenOrUpgradePlane:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.HintHowToEquipWeapon:
                    // The dialog is deferred by 1 s on the Invoker.
                    MonoSingletonAC<Invoker>.Inst.InvokeDelay(()=>
                    {
                        PageAdapter.ShowFriendlyDialog(
                        ()=>
                        {
                            CompleteStep(Step);
                        }, "tHint_WellDone", "tHint_SwitchToFirstPlane");
                    },1.0f);
                    break;
                case TutorialStep.ClickTheFirstPlane:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_Nice");
                    break;
                case TutorialStep.SuggestOpenPartsPopPage:
                case TutorialStep.OpenPartsPopPage:
                case TutorialStep.ClickEnginePart:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.HintReceiveOldMaterial:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_PilotAcademyTip");
                    break;
                case TutorialStep.EnterPilotAcademy:
                    // The guide is shown and the next stage is started at once through
                    // EnterNextStage, which clears Step and Stage. When the tap later arrives,
                    // CompleteStep only prepares the academy's ship view, and the return skips
                    // SetSibling.
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    EnterNextStage(Step);
                    return;
                case TutorialStep.ClickTheSecondPlane:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_Nice");
                    break;
                case TutorialStep.ClickSkillLibrary:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.HintNewWeapon:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_NewWeapon");
                    break;
                case TutorialStep.StartChangingAttribute:
                    // Without a missile this path skips to SuggestResetPartAttribute and records
                    // the newbie day for SwitchPlane.
                    if (!ProfileMgr.WeaponProfile.HasWeapon(WeaponType.missile))
                    {
                        EnterStep(TutorialStep.SuggestResetPartAttribute);
                        ProfileMgr.LocalUserProfile.TryRecordNewbieDay(TutorialStage.SwitchPlane);
                        return;
                    }
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.SuggestResetPartAttribute:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.SuggestDoTtheFirstResetAttribute:
                    _uiCtrl.ShowClickGuiderPage(step, 0.7f, ClickCallback);
                    break;
                case TutorialStep.StartChangingAttribute2:
                    // Without a machine gun the second attribute change is skipped and the
                    // finishing dialog runs.
                    if (!ProfileMgr.WeaponProfile.HasWeapon(WeaponType.machineGun))
                    {
                        EnterStep(TutorialStep.ViewTheModifiedAttribute);
                        return;
                    }
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.SuggestResetPartAttribute2:
                    _uiCtrl.ShowClickGuiderPage(step, 0.7f, ClickCallback);
                    break;
                case TutorialStep.SuggestDoTheSecondResetAttribute:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.ViewTheModifiedAttribute:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_WeaponFinish");
                    break;
                case TutorialStep.AceKnightUnlocked:
                    ProfileMgr.TutorialProfile.CompleteStage(TutorialStage.AceKnightUnlocked, 1);
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_AcePlane1", "tHint_AcePlane2", "tHint_AcePlane3");
                    break;

                case TutorialStep.StoryDialog_GetStartedBase:
                    ProfileMgr.TutorialProfile.CompleteStage(TutorialStage.Init_NewbeTipInHome, 1);
                    {
                        Action handle = () => { CompleteStep(Step); };
                        // Key 1 maps to the image shown with the custom story dialog;
                        // Init_NewbeTipInHome was saved as complete above before the dialog
                        // opened.
                        Dictionary<int, string> picDic = new Dictionary<int, string>();
                        picDic.Add(1, "StoryDialog_MapSourceBase");
                        PageAdapter.ShowCustomStoryDialog(handle, picDic, "tHint__GoldBase", "tHint__BaseTip", "tHint__ExploreMore");
                    }
                    break;

                case TutorialStep.NewPlayer_End:
                    // Completes at once. CompleteStep leaves map finger input as it is for this
                    // step and tries to finish NewPlayer_End.
                    CompleteStep(step);
                    break;
                    
                case TutorialStep.DailyMission:
                    {
                        // The dialog reports each page index through this event. The task
                        // collection prepares the matching task, and the mask's hot area moves
                        // onto its RectTransform, or onto null when no target comes back.
                        var indexEvent = new UnityEvent<int>();
                        indexEvent.AddListener((index) =>
                        {
                            var target = (PageMgr.GetExistedPage("DailyTask_TaskCollection") as DailyTask_TaskCollection).PrepareForTutorial(index);
                            var targetRect = target
                                ? target.GetComponent<RectTransform>()
                                : null;
                            hotAreaMask.ChangeHotArea(targetRect);
                        });
                     // extraInfo attaches a button sprite and label key to page 2; only closing
                     // the last page completes the step.
                     PageAdapter.ShowStoryDialog(() =>
                         {
                             CompleteStep(Step);
                         }, new[] { "tHint__DailyMission1", "tHint__DailyMission2", "tHint__DailyMission3" }, indexEvent, true, extraInfo: new Dictionary<int, string[]> { { 2, new[] { "Button_Change_Blue", "ChangeTaskButton" } } });
                }
                    break;

                case TutorialStep.FindEnemyBase:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_FindBase", "tHint_FindMoreBase");
                    break;
                case TutorialStep.StoryDialog_battle_arena:
                    // The story dialog is blocking with alpha 0.8 and shows one figure on each
                    // side.
                    var parames = PageParam.Hash("block", true, "alpha", 0.8f);
                    parames["leftFigure"] = FigureTextureEnum.Feyerman;
                    parames["rightFigure"] = FigureTextureEnum._11;
                    PageAdapter.ShowStoryDialog(parames, () =>
                    {
                        CompleteStep(Step);
                    }, "tHint_FeymermanChallenge");
                    break;
                case TutorialStep.HintBeforeStealResource:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_SeizeResources");
                    break;
                case TutorialStep.FindEnemyAirbase:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_FindEnemyAirbase");
                    break;
                case TutorialStep.SwitchToBattleScene:
                    // Same wait as BackToOccupyExploreButton: map record loaded and building taps
                    // not blocked before the guide appears.
                    MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                    {
                        _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                    }
                        , () => UGUIMapBuildingMgr.LoadMapRecord && !MonoSingleton<UGUIMapController>.Inst.IsBlockBuildingTap(), DelayInvokeGroup);

                    break;
                case TutorialStep.ClickEnemyAirbaseBubble:
                    _uiCtrl.ShowClickGuiderPage(step, 0.5f, ClickCallback);
                    break;
                case TutorialStep.HintBeforeRecon:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_InReconnaissanceMode");
                    break;
                case TutorialStep.OpenReconBubble:
                    _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                    // The guide and the reconnaissance bubble appear together; the bubble has no
                    // callback here, so only the guide tap completes the step.
                    TutorialBubble.Show(step, null);
                    break;
                case TutorialStep.CloseReconBubble:
                case TutorialStep.ClickScoutReport:
                case TutorialStep.SReportTip:
                    // The bubble's callback completes the step and hides the tutorial button on
                    // the enemy airbase page when that page exists.
                    TutorialBubble.Show(step, () =>
                    {
                        ClickCallback(step);
                        var page = PageMgr.GetExistedPage("AirbaseEnemyPage") as AirbaseEnemyPage;
                        if (page != null)
                            page.ShowTutorialBtn = false;
                    });
                    break;
                case TutorialStep.HintBattleChestFull:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_BattleChestFull");
                    break;
                case TutorialStep.TapBattleChestIcon:
                    _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                    break;
                case TutorialStep.ClosingStoryDialog:
                    // The closing dialog is deferred by 0.5 s.
                    MonoSingletonAC<Invoker>.Inst.InvokeDelay(()=>
                    {
                        PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_UnlockPlane");
                    },0.5f);
                    break;
                case TutorialStep.ClickGetKofference:
                    _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                break;
                case TutorialStep.MapLevelClear1:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_MapLevelClear1", "tHint_MapLevelClear2");
                    break;
                case TutorialStep.TapReconReport1:
                    _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                    break;
                case TutorialStep.TapReconReport2:
                    _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                    break;
                case TutorialStep.Tips4FlightSchool:
                    PageAdapter.ShowFriendlyDialog(
                        () =>
                        {
                            CompleteStep(Step);
                        }, "tHint_FlightEssentials");
                    break;
                case TutorialStep.ClickFlightSchool:
                    _uiCtrl.ShowClickGuiderPage(step, NormalWaitTm, ClickCallback);
                    break;
                default:
                    break;
            }
            // Reorders this object among its siblings once the step's UI has been requested.
            SetSibling();
        }
        #endregion
        /// <summary>
        /// Offline, the guider keeps its index unless "DisconnectPage" is active. In that case it
        /// takes that page's index: at 7 with DisconnectPage at 5, the guider moves to 5 and
        /// DisconnectPage to 6, drawn above it. Online, the guider goes last and an active
        /// "ConfirmPage" is then moved after it.
        /// </summary>
        public void SetSibling()
        {
            if (!Dravinix.Common.Utility.InternetReachabe)
            {
                int index = this.transform.GetSiblingIndex();
                if (PageMgr.IsPageActive("DisconnectPage"))
                {
                    index = PageMgr.GetExistedPage("DisconnectPage").transform.GetSiblingIndex();
                }
                this.transform.SetSiblingIndex(index);
            }
            else
            {
                this.transform.SetAsLastSibling();
                if (PageMgr.IsPageActive("ConfirmPage"))
                {
                    PageMgr.GetExistedPage("ConfirmPage").transform.SetAsLastSibling();
                }
            }
        }

        //UI的点击回调都会调用此函数，如果有逻辑属于UI组件，不要写在这里
        private void ClickCallback(TutorialStep step)
        {
            // Every tap callback ends here, so a tap counts exactly like a completion of the given
            // step.
            CompleteStep(step);
        }

        /// <summary>
        /// First clears shared UI state and logs the step. Then a chain of per-step cases either
        /// redirects to a chosen step and returns, or rewrites the local step before the generic
        /// advance. The generic part finds the step's stage and enters step+1 when that enum value
        /// exists; otherwise it finishes the stage and starts the next one.
        /// </summary>
        private void CompleteStep(TutorialStep step)
        {
            if (step != TutorialStep.BackToOccupyExploreButton)
            {
                // The finger tween keeps running when BackToOccupyExploreButton completes.
                _uiCtrl?.HideFingerTween();
            }
            SkipActive(false);
            // Map finger input is restored for every step except DailyMission and NewPlayer_End.
            if (step != TutorialStep.DailyMission && step != TutorialStep.NewPlayer_End)
            {
                UGUIMapController.IgnoreFinger(false);
            }

            // Analytics gets the step as passed in, before any of the rewrites below.
            GA.GameAnalysis.GA_TutorialStep(step);
            if (step == TutorialStep.ClickChest)
            {
                PageMgr.Hide("PopPage_Chest", true, true);
            }
            else if (step == TutorialStep.Hint4Alteration)
            {
                // Enum arithmetic. With "MapUIPage" active the step is unchanged and next is
                // Hint4Alteration+1. Otherwise step becomes Hint4Alteration+1 and next is
                // Hint4Alteration+2.
                step = TutorialStep.Hint4Alteration + (PageMgr.IsPageActive("MapUIPage") ? 0 : 1);
            }
            else if (step == TutorialStep.Method4SaveAlteration)
            {
                // The opposite test: with "PopPage_Alteration" active the next step becomes
                // Method4SaveAlteration+2, otherwise +1.
                step = TutorialStep.Method4SaveAlteration + (PageMgr.IsPageActive("PopPage_Alteration") ? 1 : 0);
            }
            else if (step == TutorialStep.PointHanBttnAter4Upgrade)
            {
                EnterStep(TutorialStep.Method4Upgrade);
                return;
            }
            else if (step == TutorialStep.ClickConfirm)
            {
                // The KVRepLite key is set with 3f as its third argument, and the flow then
                // continues into the generic advance.
                KVRepLite.SetKeyValue("BlockOpenChestRequest", true, 3f);
            }
            else if (step == TutorialStep.ReceivedMissionComplete)
            {
                KVRepLite.SetKeyValue("BlockLevelChallengeRequest", true, 3f);
            }
            else if (step == TutorialStep.SuggestOpenBPPage)
            {
                EnterStep(TutorialStep.JustUsedBP);
                return;
            }
            else if (step == TutorialStep.SuggestOpenPartsPopPage)
            {
                ((PopPage_PilotAcademy)MonoSingleton<PageCaches>.Inst.GetPage("PopPage_PilotAcademy")).PrepareForTutorial(PilotAcademyType.Weapon);
                // The academy page was prepared for the weapon view above. If its tutorial reward
                // is already received, OpenPlanePage is saved and the flow jumps to
                // ClickEnginePart; otherwise it goes to OpenPartsPopPage.
                if (ProfileMgr.PilotAcademyProfile.IsTutorialRewardReceived())
                {
                    ProfileMgr.TutorialProfile.CompleteStage(TutorialStage.OpenPlanePage, 1);
                    EnterStep(TutorialStep.ClickEnginePart);
                    return;
                }
                EnterStep(TutorialStep.OpenPartsPopPage);
                return;
            }
            else if (step == TutorialStep.OpenPartsPopPage)
            {
                if (!Dravinix.Common.Utility.InternetReachabe)
                {
                    // Offline, the step is entered again from its start instead of being saved.
                    EnterStep(TutorialStep.OpenPartsPopPage); //重头开始
                    return;
                }

                // Online, OpenPlanePage is saved and the method returns without entering another
                // step, so Step stays OpenPartsPopPage.
                ProfileMgr.TutorialProfile.CompleteStage(TutorialStage.OpenPlanePage, 1);
                return;
            }
            else if (step == TutorialStep.HintNewWeapon)
            {
                // With a missile the first attribute change is guided; without one the flow jumps
                // straight to the reset suggestion.
                EnterStep(ProfileMgr.WeaponProfile.HasWeapon(WeaponType.missile) ? TutorialStep.StartChangingAttribute : TutorialStep.SuggestResetPartAttribute);
                return;
            }
            else if (step == TutorialStep.StartChangingAttribute)
            {
                EnterStep(TutorialStep.SuggestDoTtheFirstResetAttribute);
                return;
            }
            else if (step == TutorialStep.SuggestResetPartAttribute)
            {
                EnterStep(TutorialStep.SuggestResetPartAttribute2);
                return;
            }
            else if (step == TutorialStep.SuggestDoTtheFirstResetAttribute || step == TutorialStep.SuggestResetPartAttribute2)
            {
                // Both steps try to finish SwitchPlane and then fall through to the generic
                // advance.
                ProfileMgr.TutorialProfile.TryCompleteStage(TutorialStage.SwitchPlane, false);
            }
            else if (step == TutorialStep.SuggestDoTheSecondResetAttribute)
            {
                // The last attribute step saves SwitchPlane and jumps to the flight school tips.
                ProfileMgr.TutorialProfile.CompleteStage(TutorialStage.SwitchPlane, 1);
                EnterStep(TutorialStep.Tips4FlightSchool);
                return;
            }
            else if (step == TutorialStep.ClickTheSecondPlane)
            {
                EnterStep(TutorialStep.ClickSkillLibrary);
                return;
            }
            else if (step == TutorialStep.ClickSkillLibrary)
            {
                ProfileMgr.TutorialProfile.CompleteStage(TutorialStage.ClickSkillLibrary, 1);
            }
            else if (step == TutorialStep.Tips4FlightSchool)
            {
                EnterStep(TutorialStep.ClickFlightSchool);
                return;
            }
            else if (step == TutorialStep.ClickFlightSchool)
            {
                // End of this chain: the stage is saved, Step is cleared, TutorialMgr is stopped,
                // and the auto-pop pages may open. Stage is left as it was.
                ProfileMgr.TutorialProfile.CompleteStage(TutorialStage.Level_FirstPlaneStage, 1);
                Step = TutorialStep.None;
                MonoSingletonAC<TutorialMgr>.Inst.StopWork();
                AutoPop();
                return;
            }
            else if (step == TutorialStep.EnterPilotAcademy)
            {
                ((PopPage_PilotAcademy)MonoSingleton<PageCaches>.Inst.GetPage("PopPage_PilotAcademy")).PrepareForTutorial(PilotAcademyType.Ship);
                // Only prepares the academy's ship view. The next stage was already started when
                // EnterPilotAcademy was entered.
                return;
            }
            else if (step == TutorialStep.NewPlayer_End)
            {
                ProfileMgr.TutorialProfile.TryCompleteStage(TutorialStage.NewPlayer_End, false);
            }
            else if (step == TutorialStep.OccupyExploreButton)
            {
                EnterStep(TutorialStep.BackToOccupyExploreButton);
                return;
            }
            else if (step == TutorialStep.ClickEnemyAirbaseBubble)
            {
                // Returns after cleanup and analytics without advancing, so Step stays
                // ClickEnemyAirbaseBubble.
                return;
            }
            else if (step == TutorialStep.HintBeforeRecon)
            {
                ProfileMgr.TutorialProfile.TryCompleteStage(TutorialStage.Airbase_Recon, false);
            }
            else if (step == TutorialStep.None)
            {
                // None has nothing to advance to; the UI cleanup above has still run.
                return;
            }


            TutorialStage curStage = TutorialUtils.GetStage(step);
            int nextStep = (int)step + 1;
            TutorialStep stageLastStep = TutorialUtils.GetCompleteStepToFinish(curStage);
            // Compares the stage's last step with the field Step, not the local step, so for
            // rewritten steps such as Hint4Alteration the check uses the step that was actually
            // shown.
            if (stageLastStep == Step)
            {
                ProfileMgr.TutorialProfile.TryCompleteStage(curStage, false);
            }

            // A next step exists only when the enum defines that exact number. A gap ends the
            // stage: if 106 is undefined, completing 105 finishes its stage.
            if (Enum.IsDefined(typeof(TutorialStep), nextStep))
            {
                EnterStep((TutorialStep)nextStep);
            }
            else
            {
                // Stages with no configured last step are finished here, at the end of their
                // numbered run.
                if (stageLastStep == TutorialStep.None)
                {
                    ProfileMgr.TutorialProfile.TryCompleteStage(curStage, false);
                }
                EnterNextStage(curStage);
            }
        }

        /// <summary>
        /// Maps a step to its stage and continues with the stage overload.
        /// </summary>
        private void EnterNextStage(TutorialStep step)
        {
            TutorialStage curStage = TutorialUtils.GetStage(step);
            EnterNextStage(curStage);
        }

        /// <summary>
        /// Clears both fields, then offers each later stage in enum order to TutorialMgr until one
        /// is accepted. Stages declared at or after TutorialStage.None are never tried. When none
        /// is accepted, Step stays None and the next poll looks again.
        /// </summary>
        private void EnterNextStage(TutorialStage curStage)
        {
            Step = TutorialStep.None;
            Stage = TutorialStage.None;
            for (var next = curStage + 1; next < TutorialStage.None; ++next)
            {
                if (MonoSingletonAC<TutorialMgr>.Inst.TryStartWork(next))
                {
                    break;
                }
            }
        }

        #region listener
        private void AddListener()
        {
            // Both messages are removed again in RemoveListener, which OnDestroy calls.
            Messenger<bool>.AddListener("TutorialMgrStopWork", OnTutorialMgrStopWork);
            Messenger<string>.AddListener("PageDismissEvt", OnPageDismissEvt);
        }

        private void RemoveListener()
        {
            Messenger<bool>.RemoveListener("TutorialMgrStopWork", OnTutorialMgrStopWork);
            Messenger<string>.RemoveListener("PageDismissEvt", OnPageDismissEvt);
        }

        private void OnPageDismissEvt(string pageName)
        {
            // _uiCtrl is readonly and set at construction, so this guard only matters if that
            // changes.
            if (_uiCtrl == null)
            {
                return;
            }

            bool complete = false;
            // Only a few steps react to pages closing; any other page or step leaves the state
            // unchanged.
            switch (Step)
            {
                case TutorialStep.ClickChest:
                case TutorialStep.ClickConfirm:
                case TutorialStep.Method2ChoosePartType:
                    if (pageName == "PopPage_ChestBalance")
                        complete = true;
                    break;
                case TutorialStep.ForceCloseAlterationPage:
                    // This case always returns. Only "PopPage_LevelUpPage" re-enters the step,
                    // which replays its dialog, and other pages are ignored.
                    if (pageName == "PopPage_LevelUpPage")
                        EnterStep(TutorialStep.ForceCloseAlterationPage);
                    return;
                case TutorialStep.Method2StartForging:
                    // Completes only when the confirm page closes and GameFuncMgr reports the lab
                    // as opened.
                    if(pageName == "PopPage_CreateEquipConfirmPage" && GameFuncMgr.IsLabOpened())
                        complete = true;
                    break;
                default:
                    break;
            }

            if (complete)
            {
                CompleteStep(Step);
            }
        }
        #endregion

        #region tutorial_start
        //全局监听、开始新手引导
        private void CheckTutorialStart()
        {
            // New stages are looked for only while idle, so a running step is never replaced by
            // polling.
            if (Step != TutorialStep.None)
            {
                return;
            }

            if (TutorialUtils.StopCheckTutorial)
            {
                return;
            }

            bool isAllComplete = true;
            // Every unfinished stage whose logic check passes gets a hint bubble. The first one
            // whose UI check also passes is started and ends the pass, so the cancel below runs
            // only after a full pass with nothing left unfinished.
            foreach (var stage in TutorialUtils.AllTutorialStages)
            {
                bool isStageComplete = ProfileMgr.TutorialProfile.IsComplete(stage);
                if (!isStageComplete)
                {
                    isAllComplete = false;
                }

                if (!isStageComplete && TutorialUtils.CheckLogic(stage))
                {
                    var canStart = TutorialUtils.CheckUI(stage);

                    StartTutorialTip(stage, canStart);
                    if (canStart)
                    {
                        MonoSingletonAC<TutorialMgr>.Inst.StartWork(stage);
                        return; //UI条件都满足了就引导，不然就尝试下个
                    }
                }
            }

            // Polling stops only after a pass that found every stage complete; the medal check
            // below still runs on that pass.
            if (isAllComplete)
            {
                CancelInvoke("CheckTutorialStart");
            }

            // While idle, and once Use_SearchMenu is complete, the medal bubble is requested again
            // on every poll that reaches here.
            if (ProfileMgr.TutorialProfile.IsComplete(TutorialStage.Use_SearchMenu))
            {
                if (MainPage == null)
                    return;

                MainPage.ShowMedalBubble();
            }
        }

        /// <summary>
        /// Works only while MainPage is active. A stage whose logic holds but whose UI is not ready
        /// gets an unlock bubble near its icon. A ready PilotAcademyClick stage gets a "JoinBattle"
        /// bubble on the map button.
        /// </summary>
        private void StartTutorialTip(TutorialStage stage, bool canStart)
        {
            if (MainPage == null || !PageMgr.IsPageActive("MainPage"))
                return;

            if (!canStart)
            {
                switch (stage)
                {
                    case TutorialStage.ClickTeamIcon:
                        BubbleUnit.ShowBubble(MainPage.socialTrans, PageParam.Hash("msg", LanguageManager.GetValue("NewFunctionUnlocked"), "bodySize", new Vector2(300, 100), "bodyPosOffset", 23f));
                        break;
                    case TutorialStage.ClickFriendIcon:
                        // The friend stage saves ClickTeamIcon as complete first; the duel stage
                        // below saves both earlier social stages. All three use the same social
                        // icon bubble.
                        if(!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.ClickTeamIcon))
                        {
                            ProfileMgr.TutorialProfile.CompleteStage(TutorialStage.ClickTeamIcon, 1);
                        }
                        BubbleUnit.ShowBubble(MainPage.socialTrans, PageParam.Hash("msg", LanguageManager.GetValue("NewFunctionUnlocked"), "bodySize", new Vector2(300, 100), "bodyPosOffset", 23f));
                        break;
                    case TutorialStage.ClickStandardDuel:
                        if (!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.ClickTeamIcon))
                        {
                            ProfileMgr.TutorialProfile.CompleteStage(TutorialStage.ClickTeamIcon, 1);
                        }
                        if (!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.ClickFriendIcon))
                        {
                            ProfileMgr.TutorialProfile.CompleteStage(TutorialStage.ClickFriendIcon, 1);
                        }
                        BubbleUnit.ShowBubble(MainPage.socialTrans, PageParam.Hash("msg", LanguageManager.GetValue("NewFunctionUnlocked"), "bodySize", new Vector2(300, 100), "bodyPosOffset", 23f));
                        break;
                    case TutorialStage.ClickWorldIcon:
                        BubbleUnit.ShowBubble(MainPage.worldTrans, PageParam.Hash("msg", LanguageManager.GetValue("NewFunctionUnlocked", LanguageManager.GetValue("Premium")), "bodySize", new Vector2(300, 100), "bodyPosOffset", 23f));
                        break;
                    case TutorialStage.ClickMissileIcon:
                        BubbleUnit.ShowBubble(MainPage.missileTrans, PageParam.Hash("msg", LanguageManager.GetValue("FunctionUnlocked", LanguageManager.GetValue("Premium")), "bodySize", new Vector2(300, 100), "bodyPosOffset", 23f));
                        break;
                }
                return;
            }

            switch (stage)
            {
                case TutorialStage.PilotAcademyClick:
                    BubbleUnit.ShowBubble(MainPage.mapTrans, PageParam.Hash("msg", LanguageManager.GetValue("JoinBattle"), "bodySize", new Vector2(300, 100), "bodyPosOffset", 23f));
                    break;
            }
        }
        #endregion

        #region start or finish point
        /// <summary>
        /// The default of true is what SkipTutorial uses; the messenger passes its own value. Step
        /// is cleared, the finger is hidden, and an open story dialog is closed.
        /// </summary>
        private void OnTutorialMgrStopWork(bool closeHotArea = true)
        {
            Step = TutorialStep.None;
            if (_uiCtrl != null)
            {
                _uiCtrl.HideFingerTween(closeHotArea);
            }
            if (PageMgr.IsPageActive("StoryDialog_UGUI"))
                PageMgr.Hide("StoryDialog_UGUI");
        }

        public void SkipTutorial()
        {
            // Nothing happens when the current step's stage cannot be skipped.
            TutorialStage[] skipStages = GetSkipStage(Step);
            if (skipStages == null) return;

            StopTutorial = true;
            SkipActive(false);
            // The chosen stages are saved as skipped before the UI is reset, and map control, map
            // finger input and per-frame bubble checks are turned back on where they exist.
            ProfileMgr.TutorialProfile.SkipTutorialStage(skipStages);
            OnTutorialMgrStopWork();
            if (MonoSingleton<UGUIMapController>.Exist())
            {
                MonoSingleton<UGUIMapController>.Inst.ForbiddenCtrl = false;
            }
            if (MonoSingleton<UGUIMapController>.Exist() && MonoSingleton<UGUIMapController>.Inst.InMap)
            {
                UGUIMapController.IgnoreFinger(false);
            }
            if(MonoSingletonAC<BubbleManager>.Exist() && MonoSingletonAC<BubbleManager>.Inst.DisableCheckEveryFrame)
            {
                MonoSingletonAC<BubbleManager>.Inst.DisableCheckEveryFrame = false;
            }
            // The auto-pop pages are offered only after the Init stage is complete.
            if (ProfileMgr.TutorialProfile.IsComplete(TutorialStage.Init))
            {
                AutoPop();
            }

        }

        /// <summary>
        /// Auto-pop pages open only when MainPage is active and not covered by another page.
        /// </summary>
        private void AutoPop()
        {
            if (PageHepler.IsMainPageActiveAndNoBeCover())
            {
                MonoSingletonAC<AutoPopPageManager>.Inst.AutoPop();
            }
        }
        #endregion

        /// <summary>
        /// Listed stages skip only themselves. A stage between Use_SearchMenu and SwitchPlane skips
        /// itself and every later stage through SwitchPlane, so Use_SearchMenu+2 yields that stage
        /// up to SwitchPlane. Any other stage returns null, which hides the skip button.
        /// </summary>
        private static TutorialStage[] GetSkipStage(TutorialStep step)
        {
            TutorialStage curStage = TutorialUtils.GetStage(step);
            switch (curStage)
            {
                case TutorialStage.Level10_GetBossChest:
                case TutorialStage.Lv10_StartForgingEngine:
                case TutorialStage.Level12_Decrypt:
                case TutorialStage.Level13_RevealByRadar:
                case TutorialStage.ClickAirbaseTech:
                case TutorialStage.Airbase_Recon:
                case TutorialStage.SeizeResources:
                case TutorialStage.Investigate_MonsterAirbase:
                case TutorialStage.Investigate_FindTreasure:
                    return new TutorialStage[] { curStage };
                default:
                    if (curStage >= TutorialStage.Use_SearchMenu && curStage <= TutorialStage.SwitchPlane)
                    {
                        var list = new List<TutorialStage>();
                        for (var stage = curStage; stage <= TutorialStage.SwitchPlane; ++stage)
                        {
                            list.Add(stage);
                        }
                        return list.ToArray();
                    }
                    return null;
            }
        }
    }
}
