/*
 * Points a tap-hint item at one UI element for the current beginner task, and dims the rest of the
 * screen with a hot-area mask page. RedirectAndGuide first prepares state: it loads a plane, or
 * for uninstall tasks it records a plane and an equipment slot. It then redirects to a page, and
 * ShowClickGuide picks a target hierarchy path for the task id, deferring through the Invoker
 * until that page is active or done scrolling. ShowClickGuidePageByUIPath cancels pending deferred
 * work, hides the item, and after a real-time delay refreshes the hot area and shows the mask.
 * Shared static state holds the cached item, the current task id and the uninstall target. A
 * page-dismiss listener and the public Hide* methods hide the hint when their page or weapon
 * matches that task.
 */
using Dravinix;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

namespace VelviVo
{
    public static class NewbieTaskUtils
    {
        #region 变量
        /// <summary>
        /// Normalized anchor at the middle of the parent. The hot area's anchorMin and anchorMax
        /// are both reset to it before each new guide, so a target rect starts from a centred
        /// anchor.
        /// </summary>
        static readonly Vector2 CenterPos = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Group id shared by the deferred calls in this class. Because they share it, the one
        /// CancelInvokeEventByGroupId in ShowClickGuidePageByUIPath drops any wait still pending
        /// from an earlier guide step or task.
        /// </summary>
        const int DelayInvokeGroup = 20104;
        /// <summary>
        /// Real-time delay, in seconds, between hiding the old hint and placing the new one. Almost
        /// every guide passes it as delayTm.
        /// </summary>
        const float ShowFingerDelay = 0.1f;
        /// <summary>
        /// Plane chosen by the UninstallEquipment branch of RedirectAndGuide and read later by
        /// Guide_UninstallEquipment1. It is set to empty before the scan, so it stays empty when no
        /// owned plane has an active item, and the later guide then shows nothing.
        /// </summary>
        static string _planeCode = null;
        /// <summary>
        /// Slot index for the equipment type found in the uninstall scan (APU 0, Machine 1, Navi 2,
        /// Radar 3). It is handed to Equipment_Install.OnTapTopBtn so that slot's tab is selected
        /// before the uninstall button is pointed at.
        /// </summary>
        static int _equipIdx = 0;
        /// <summary>
        /// Tracks whether OnPageDismissEvt is subscribed, so that repeated AddListener or
        /// RemoveListener calls keep exactly one registration or none.
        /// </summary>
        static bool _isRegisterEvt = false;
        static NewbieTaskGuideClickItem _guideClickItem = null;
        /// <summary>
        /// Lazily creates the hint item: on first access, or after Release has cleared the field,
        /// it loads the prefab and instantiates it. Reading this property can therefore create the
        /// object. HideFingerTween reads the field instead, so hiding never instantiates anything.
        /// </summary>
        static NewbieTaskGuideClickItem GuideClickItem
        {
            get
            {
                if(_guideClickItem == null)
                {
                    GameObject goPrefab = Loader.UIPrefabLoader("NewbieTaskGuideClickItem");
                    _guideClickItem = GameObject.Instantiate(goPrefab).GetComponent<NewbieTaskGuideClickItem>();
                }
                return _guideClickItem;
            }
        }
        /// <summary>
        /// Returns 0 while the hint item's GameObject is inactive, and the stored task id
        /// otherwise. ShowClickGuidePageByUIPath deactivates the item first, so this reads 0 during
        /// the ShowFingerDelay gap. Reading it goes through GuideClickItem, so it instantiates the
        /// item if none exists yet.
        /// </summary>
        public static int CurGuideTaskId
        {
            get
            {
                if (!GuideClickItem.gameObject.activeSelf)
                    return 0;
                return _curGuideTaskId;
            }
        }
        /// <summary>
        /// Task id of the most recent guide, set at the end of ShowClickGuide. OnPageDismissEvt and
        /// the Hide* methods compare against this raw field, not CurGuideTaskId, so the match holds
        /// even while the item is inactive.
        /// </summary>
        static int _curGuideTaskId;
        #endregion
        /// <summary>
        /// Entry point for a task's "go" action. Step one prepares the hangar plane for plane and
        /// uninstall tasks. Step two redirects to page id ui when it is positive. Step three starts
        /// the hint. Returns true only when a redirect was requested; for example, ui 0 skips
        /// PageHepler.Redirect and returns false, but the hint is still attempted.
        /// </summary>
        public static bool RedirectAndGuide(int ui, NewbieTaskCfgItem taskCfgItem)
        {
            switch (taskCfgItem.TargetId)
            {
                // Plane tasks load the plane reported by GetMaxTechPlane, together with its
                // egg-plane data, so the tech page reached by the redirect shows that plane.
                case NewbieTaskID.UpgradePlane:
                case NewbieTaskID.DevelopPlaneChar2:
                case NewbieTaskID.AddPlaneCharSlot:
                    {
                        string planeCode = ProfileMgr.TechProfile.GetMaxTechPlane();
                        MonoSingleton<Han>.Inst.LoadPlane(planeCode, ProfileMgr.LocalUserProfile.GetEggPlane(planeCode));
                        break;
                    }
                case NewbieTaskID.UninstallEquipment:
                    {
                        // Walks each owned plane and, within it, the equipment types from Machine
                        // up to Navi in enum order, stopping at the first type with an active
                        // item. When one is found, that plane and slot are stored and the plane is
                        // loaded. Guide_UninstallEquipment1 later acts on the stored values.
                        List<string> pList = ProfileMgr.PlaneProfile.GetAllOwnedPlanes();
                        _planeCode = string.Empty;
                        for (int i = 0; i < pList.Count; i++)
                        {
                            for (EquipmentType e = EquipmentType.Machine; e <= EquipmentType.Navi; ++e)
                            {
                                if (ProfileMgr.EquipProfile.GetActiveEquipment(pList[i], e) != null)
                                {
                                    _planeCode = pList[i];
                                    // Maps the equipment type to the tab index used by
                                    // Equipment_Install; for example, an active Navi item gives
                                    // _equipIdx 2.
                                    int index = e switch
                                    {
                                        EquipmentType.APU => 0,
                                        EquipmentType.Machine => 1,
                                        EquipmentType.Navi => 2,
                                        EquipmentType.Radar => 3,
                                    };
                                    _equipIdx = index;
                                    MonoSingleton<Han>.Inst.LoadPlane(_planeCode, ProfileMgr.LocalUserProfile.GetEggPlane(_planeCode));
                                    break;
                                }
                            }
                        }
                        break;
                    }
            }
            
            // The return value reflects only whether a redirect was requested, not whether a hint
            // was actually shown.
            bool showPage = ui > 0;
            if (ui > 0)
                PageHepler.Redirect(ui);         //界面跳转
            // Runs after the redirect so the deferred predicates inside ShowClickGuide can see the
            // target page become active.
            ShowClickGuide(taskCfgItem);     //小手
            return showPage;
        }
        /// <summary>
        /// Subscribes OnPageDismissEvt to page-dismiss messages. The flag makes a second call a
        /// no-op, so one dismissal never triggers the handler twice.
        /// </summary>
        public static void AddListener()
        {
            if (_isRegisterEvt)
                return;
            Messenger<string>.AddListener(MessengerName.MSG_PageDismissEvt, OnPageDismissEvt);
            _isRegisterEvt = true;
        }
        /// <summary>
        /// Unsubscribes only if AddListener registered earlier, then clears the flag so a later
        /// AddListener can subscribe again.
        /// </summary>
        public static void RemoveListener()
        {
            if (_isRegisterEvt == false)
                return;
            Messenger<string>.RemoveListener(MessengerName.MSG_PageDismissEvt, OnPageDismissEvt);
            _isRegisterEvt = false;
        }
        /// <summary>
        /// Clears the cached reference after Destroy, so the next GuideClickItem access loads and
        /// instantiates a fresh item.
        /// </summary>
        public static void Release()
        {
            GameObject.Destroy(_guideClickItem);
            _guideClickItem = null;
        }
        /// <summary>
        /// Selects, per target task id, the page path, finger angle and follow-up steps for the
        /// hint. Most branches defer the work on the Invoker behind a predicate that checks the
        /// page is active, finished loading or finished scrolling. The task id is recorded only
        /// when the method gets past the hangar-tutorial check.
        /// </summary>
        static void ShowClickGuide(NewbieTaskCfgItem taskCfgItem)
        {
            // While a hangar tutorial exists at any step other than TroneDialog1, no hint is shown
            // and _curGuideTaskId is left unchanged. Dismiss handling then keeps following the
            // previous task.
            if (HangarGuider.Exist && HangarGuider.Inst.Step != TutorialStep.TroneDialog1)
            {
                return;
            }
            // The anchor reset happens here, before any deferred action, so RefreshHotArea always
            // starts from centred anchors.
            GuideClickItem.hotArea.anchorMin = CenterPos;
            GuideClickItem.hotArea.anchorMax = CenterPos;
            switch (taskCfgItem.TargetId)
            {
                case NewbieTaskID.UpgradePlane:
                case NewbieTaskID.AddPlaneCharSlot:
                    // Waits for the tech page, then asks it which tech item can be upgraded first.
                    // That index becomes the TechItem_{n} path segment; for example, 3 points at
                    // TechItem_3 with angle 135.
                    MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                    {
                        PopPage_TechPage page = PageMgr.GetExistedPage<PopPage_TechPage>();
                        int techIdx = page.GetFirstUpgradableTechItemIndex();
                        ShowClickGuidePageByUIPath($"BaseParent/PopPage_Alteration/SubPage/PopPage_TechPage/Scroll View/Viewport/Content/Tree/TechItem_{techIdx}", UIPage.PopPage_TechPage, 135, ShowFingerDelay, false);
                    }, () => PageMgr.IsPageActive(UIPage.PopPage_TechPage), DelayInvokeGroup);
                    break;
                // Picks the first missile code in config order that is not the active missile and
                // still has amount left, and guides switching to it. If no code qualifies, no hint
                // is scheduled.
                case NewbieTaskID.UnlockMissile:
                    {
                        List<string> missileCodes = CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponCodeList(WeaponType.Missile);
                        for (int i = 0; i < missileCodes.Count; i++)
                        {
                            string code = missileCodes[i];
                            if (code != ProfileMgr.WeaponProfile.ActiveMissile && ProfileMgr.WeaponProfile.GetAmountLeft(code) > 0)
                            {
                                Guide_SwitchMissile(code);
                                break;
                            }
                        }
                        break;
                    }
                case NewbieTaskID.WarnBossBuilding:
                    // Two-stage wait. The outer stage waits for the map page, then asks
                    // HangarGuiderUICtl for the warning building's path and finger angle. The
                    // inner stage waits until the map record is loaded, the camera is not moving
                    // to a focus, and the page's dialog check passes. The hint is skipped while a
                    // story dialog is active.
                    MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                    {
                        int angle;
                        bool building, downAngle;
                        string warnPath = HangarGuiderUICtl.WarnTapBuilding(out angle, out building, out downAngle);
                        MapUIPage page = PageMgr.GetExistedPage<MapUIPage>();
                        MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                        {
                            if (!PageMgr.IsPageActive(UIPage.StoryDialog_UGUI))
                            {
                                ShowClickGuidePageByUIPath(warnPath, UIPage.MapUIPage, angle, ShowFingerDelay);
                            }
                        }, () => UGUIMapBuildingMgr.LoadMapRecord && !MonoSingleton<UGUIMapController>.Inst.IsMovingToFocus && page.AfterDialogCheck, DelayInvokeGroup);
                    }, () => PageMgr.IsPageActive(UIPage.MapUIPage), DelayInvokeGroup);
                    break;
                case NewbieTaskID.RcvBindAliFreeChest:
                    // This hint only runs when the AceMenualGuide tutorial is complete or the
                    // player is still below the blueprint unlock level.
                    if (ProfileMgr.TutorialProfile.IsComplete(TutorialStage.AceMenualGuide) || Dravinix.Singleton<UserProfile>.Inst.Level < CfgDataCollection.GetFunctionUnlockCfgData().GetUnlockLevel(FunctionUnlockType.BluePrint))
                    {
                        MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                        {
                            // A negative index means no chest can be received, and nothing is
                            // shown. Otherwise the task collection scrolls to the free chests, and
                            // the hint waits for IsMoveEnd so the item's final position is used.
                            int chestIdx = ProfileMgr.FreeChestProfile.GetFirstReceivableChestIndex();
                            if (chestIdx >= 0)
                            {
                                string path = $"PopParent/PopPage_DailyTask/SubPage/DailyTask_TaskCollection/Scroll View/Viewport/Content/FreeChest/FreeChestItemGrid/DailyGiftItem_{chestIdx}";
                                var dt = PageMgr.GetExistedPage(UIPage.DailyTask_TaskCollection) as DailyTask_TaskCollection;
                                if (dt != null)
                                {
                                    dt.MoveToFreeChest();
                                    MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                                    {
                                        ShowClickGuidePageByUIPath(path, UIPage.DailyTask_TaskCollection, 0, ShowFingerDelay);
                                    }, () => dt.IsMoveEnd, DelayInvokeGroup);
                                }
                            }
                        }, () => PageMgr.IsPageActive(UIPage.DailyTask_TaskCollection), DelayInvokeGroup);
                    }
                    break;
                case NewbieTaskID.RcvLucky:
                    MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                    {
                        // isLucky chooses both the target child and the finger side: Rwd_2 at -90
                        // when true, Rwd_1 at 90 when false. The predicate also requires the page
                        // to be active in the hierarchy and done scrolling.
                        int idx = ProfileMgr.NewFundationProfile.GetFirstReceivableRwdIndex(out bool isLucky);
                        if (idx >= 0)
                        {
                            ShowClickGuidePageByUIPath($"PopParent/PopPage_OA/SubPage/OA_Activity/SubPage/Activity_NewFundation/List/Scroll View/Viewport/Content/NewFundationItem_{idx}/{(isLucky ? "Rwd_2" : "Rwd_1")}", UIPage.Activity_NewFundation, isLucky ? -90 : 90, ShowFingerDelay);
                        }
                    }, () =>
                    {
                        Activity_NewFundation page = PageMgr.GetExistedPage<Activity_NewFundation>();
                        return page != null && page.gameObject.activeInHierarchy && page.IsMoveEnd;
                    }, DelayInvokeGroup);
                    break;
                // The three battle-pass schemes map to activity tab indices 0, 1 and 2;
                // Guide_BattlePass waits until the page shows that tab.
                case NewbieTaskID.BtlPassLvScheme1:
                    Guide_BattlePass(0);
                    break;
                case NewbieTaskID.AceManualOpen:
                    MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                    {
                        // If the upgrade-plane popup is open when the blueprint list settles, this
                        // action returns without pointing at BlueprintItem_0.
                        if (PageMgr.IsPageActive(UIPage.PopPage_UpgradePlanePage))
                            return;
                        ShowClickGuidePageByUIPath("BaseParent/PopPage_Alteration/SubPage/Alteration_BlueprintPage/SubPage/Blueprint_BlueprintPage/Scroll View/Viewport/Content/OwnedPlane/BlueprintItem_0", UIPage.Blueprint_BlueprintPage, 115, ShowFingerDelay);
                    }, () =>
                    {
                        Blueprint_BlueprintPage page = PageMgr.GetExistedPage<Blueprint_BlueprintPage>();
                        return page != null && page.gameObject.activeInHierarchy && page.IsMoveEnd;
                    }, DelayInvokeGroup);
                    break;
                case NewbieTaskID.ApplyFightBase2:
                case NewbieTaskID.ApplyFightBase3:
                case NewbieTaskID.ApplyFightBase4:
                {
                    // Focuses the map camera on building b1, then waits for the focus move to
                    // finish before pointing at that building's bubble. The focus is skipped while
                    // a story dialog is active.
                    MapUIPage mapUiPath = PageMgr.GetExistedPage<MapUIPage>();
                    MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                    {
                        if (PageMgr.IsPageActive(UIPage.StoryDialog_UGUI))
                            return;
                        MonoSingleton<UGUIMapController>.Inst.FocusMissionBuilding("b1", 10.0f, Vector3.zero);
                        MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                        {
                            ShowClickGuidePageByUIPath("MapUI/UIMapBuildingMgr/b1/TapTweenLayer/ForBubble", UIPage.MapUIPage, -90, ShowFingerDelay, false);
                        }, () => PageMgr.IsPageActive(UIPage.MapUIPage) && UGUIMapBuildingMgr.LoadMapRecord && !MonoSingleton<UGUIMapController>.Inst.IsMovingToFocus, DelayInvokeGroup);
                    }, () =>
                    {
                        // The predicate re-fetches MapUIPage on each evaluation through the
                        // assignment inside the condition. The AfterDialogCheck test therefore
                        // uses the current page instance, not the one captured when the case ran.
                        return PageMgr.IsPageActive(UIPage.MapUIPage) && UGUIMapBuildingMgr.LoadMapRecord && !MonoSingleton<UGUIMapController>.Inst.IsMovingToFocus && (mapUiPath = PageMgr.GetExistedPage<MapUIPage>()) != null && mapUiPath.AfterDialogCheck;
                    }, DelayInvokeGroup);
                    break;
                }
                case NewbieTaskID.DrGhost2:
                    MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                    {
                        ShowClickGuidePageByUIPath("PopParent/PopPage_DrGhost/Btn_Fight", UIPage.PopPage_DrGhost, -90, ShowFingerDelay);
                    }, () => PageMgr.IsPageActive(UIPage.PopPage_DrGhost), DelayInvokeGroup);
                    break;
                case NewbieTaskID.EvilBase2:
                {
                    // Points at the key bonus box icon once the map page is active, the map record
                    // is loaded and the dialog check passes. The hint is suppressed while a story
                    // dialog is up.
                    MapUIPage mapUiPath = PageMgr.GetExistedPage<MapUIPage>();
                    MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                    {
                        if (!PageMgr.IsPageActive(UIPage.StoryDialog_UGUI))
                        {
                            ShowClickGuidePageByUIPath("BaseParent/MapUIPage/KeyBonus/Box/BoxIcon/Icon", UIPage.MapUIPage, -135, ShowFingerDelay);
                        }
                    }, () => PageMgr.IsPageActive(UIPage.MapUIPage) && UGUIMapBuildingMgr.LoadMapRecord && (mapUiPath = PageMgr.GetExistedPage<MapUIPage>()) != null && mapUiPath.AfterDialogCheck, DelayInvokeGroup);
                    break;
                }
                case NewbieTaskID.ApplyFightBase:
                {
                    // The first locked cloud also reports the position id it belongs to, and
                    // Guide_Cloud focuses the camera there. A negative index means no locked
                    // cloud, and no hint is shown.
                    int cloudIdx = MapCloudMgr.Inst.GetFirstLockedCloudIndex(out string posId);
                    if(cloudIdx >= 0)
                    {
                        Guide_Cloud(cloudIdx, posId);
                    }
                    break;
                }
                case NewbieTaskID.OpenBattleBox:
                {
                    // Guides tapping the first openable battle chest; with no openable chest
                    // (negative index), nothing is shown.
                    int chestIdx = ProfileMgr.BattleChestProfile.GetFirstOpenableChestIndex();
                    if(chestIdx >= 0)
                    {
                        Guide_OpenBattleBox(chestIdx);
                    }
                    break;
                }
                case NewbieTaskID.SearchTeam:
                    Guide_SearchTeam1();
                    break;
                case NewbieTaskID.SearchFightBaseBoss:
                {
                    int cloudIdx = MapCloudMgr.Inst.GetBossCloudIndex();
                    if(cloudIdx >= 0)
                    {
                        Guide_Cloud(cloudIdx, "b1");
                    }
                    break;
                }

                // PVP task ids are mapped to the Pvp{n} child used on the choose page: PVP1 and
                // PVP3 both use Pvp2, PVP2 uses Pvp1, and PVP5 uses Pvp4.
                case NewbieTaskID.PVP1:
                case NewbieTaskID.PVP3:
                    Guide_PVP(2);
                    break;
                case NewbieTaskID.UnlockBattleBox:
                {
                    // Same chest hint as OpenBattleBox, but with Guide_OpenBattleBoxUseKey as the
                    // follow-up step, so the unlock popup's open-by-key button is pointed at next.
                    int chestIdx = ProfileMgr.BattleChestProfile.GetFirstOpenableChestIndex();
                    if(chestIdx >= 0)
                    {
                        Guide_OpenBattleBox(chestIdx, Guide_OpenBattleBoxUseKey);
                    }
                    break;
                }
                case NewbieTaskID.BtlPassLvScheme2:
                    Guide_BattlePass(1);
                    break;
                case NewbieTaskID.AddFriend1:
                    Guide_AddFriend1();
                    break;
                case NewbieTaskID.BtlPassLvScheme3:
                    Guide_BattlePass(2);
                    break;
                case NewbieTaskID.PVP2:
                    Guide_PVP(1);
                    break;
                case NewbieTaskID.FreeNucleToPlaneEgg:
                {
                    // This task does not use the hint item. On the main page it triggers the
                    // experience tip directly. On the map page it selects the level image and
                    // shows the ExpBubble above it. On any other page it does nothing.
                    if (PageMgr.IsPageActive(UIPage.MainPage))
                    {
                        PageMgr.GetExistedPage<MainPage>().OnTapExpTip();
                    }
                    else if (PageMgr.IsPageActive(UIPage.MapUIPage))
                    {
                        Transform levelImage = GameObject.Find("BaseParent/MapUIPage/Level/Image").transform;
                        EventSystem.current.SetSelectedGameObject(levelImage.gameObject);
                        MonoSingletonAC<BubbleManager>.Inst.Show("ExpBubble", BubbleDirection.Down, null);
                    }
                    break;
                }
                case NewbieTaskID.LeaQuick:
                    {
                        // The first stage with a medal reward also yields the reward index inside
                        // that stage. Both indices fill the path; for example, stage 1 and reward
                        // 2 give MyRankItem_1/.../LeagueMedalStageRewardItem_2/Reward.
                        int stageIdx = ProfileMgr.MedalProfile.GetFirstMedalRewardIndex(out int rwdIdx);
                        if (stageIdx >= 0)
                        {
                            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                            {
                                ShowClickGuidePageByUIPath(string.Format("PopParent/PopPage_LeaderboardPage/BackgroundTabBtns/SubPage/Leaderboard_MyRank/Scroll View/Viewport/Content/RankList/MyRankItem_{0}/StageReward/Rewards/LeagueMedalStageRewardItem_{1}/Reward", stageIdx, rwdIdx), UIPage.Leaderboard_MyRank, 135, ShowFingerDelay, false);
                            }, () => PageMgr.IsPageActive(UIPage.Leaderboard_MyRank), DelayInvokeGroup);
                        }
                        break;
                    }
                case NewbieTaskID.PVP5:
                    Guide_PVP(4);
                    break;
                case NewbieTaskID.EquipMissile:
                    Guide_SwitchMissile("M5");
                    break;
                case NewbieTaskID.ProfileRwd:
                    Guide_ProfileRwd();
                    break;
                case NewbieTaskID.CreateGroup:
                    Guide_CreateRoom(null);
                    break;
                case NewbieTaskID.InviteGroup:
                    Guide_CreateRoom(Guide_SendGroupInvite);
                    break;
                case NewbieTaskID.EquipCannon:
                    Guide_SwitchCannon("C5");
                    break;
                case NewbieTaskID.RcvRecruitAllAct:
                {
                    int idx = ProfileMgr.RecruitsActProfile.GetFirstReceivableRwdIndex();
                    if (idx >= 0)
                    {
                        MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                        {
                            ShowClickGuidePageByUIPath($"PopParent/PopPage_RecruitsAct/TaskList/Viewport/Content/RecruitsActTaskItem_{idx}/Btn", UIPage.PopPage_RecruitsAct, 0, ShowFingerDelay, false);
                        }, () =>
                        {
                            return PageMgr.IsPageActive(UIPage.PopPage_RecruitsAct);
                        }, DelayInvokeGroup);
                    }
                    break;
                }
                case NewbieTaskID.ExchangeAceMenualProp:
                {
                    int idx = -1;
                    // Scans the resource codes in array order and keeps the first index whose
                    // amount is above zero. For example, if the first has 0 and the second has 3,
                    // idx is 1 and BlueprintPropItem_1 is targeted. With none owned, idx stays -1
                    // and no hint is shown.
                    string[] arr = new string[] { "LTZHK_C", "LTZHK_B", "LTZHK_A", "LTZHK_S" };
                    for (int i = 0; i < arr.Length; ++i)
                    {
                        if (ProfileMgr.MiscResProfile.GetResAmount(arr[i]) > 0)
                        {
                            idx = i;
                            break;
                        }
                    }
                    if (idx >= 0)
                    {
                        MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                        {
                            ShowClickGuidePageByUIPath($"BaseParent/PopPage_Alteration/SubPage/Alteration_BlueprintPage/SubPage/Blueprint_ExchangePage/Unlock/Scroll View/Viewport/Content/BlueprintPropItem_{idx}", UIPage.Blueprint_ExchangePage, 135, ShowFingerDelay, false);
                        }, () =>
                        {
                            return PageMgr.IsPageActive(UIPage.Blueprint_ExchangePage);
                        }, DelayInvokeGroup);
                    }
                    break;
                }
                case NewbieTaskID.SeasonManualRwd:
                    // Gated the same way as the free-chest hint: the SeasonManual tutorial must be
                    // complete, or the player must be below that feature's unlock level.
                    if (ProfileMgr.TutorialProfile.IsComplete(TutorialStage.SeasonManual) || Dravinix.Singleton<UserProfile>.Inst.Level < CfgDataCollection.GetFunctionUnlockCfgData().GetUnlockLevel(FunctionUnlockType.SeasonManual))
                    {
                        MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                        {
                            var page = PageMgr.GetExistedPage<SeasonManualPage>();
                            if (page != null)
                            {
                                // isComplete selects the RareIcon child at -90 or the Common child
                                // at 90 for the first receivable reward item.
                                int index = page.GetFirstReceivableRwd(out bool isComplete);
                                ShowClickGuidePageByUIPath($"BaseParent/SeasonManualPage/Rewards/Scroll View/Viewport/Content/Rewards/SeasonManualRewardItem_{index}/{(isComplete ? "RareIcon" : "Common")}", UIPage.SeasonManualPage, isComplete ? -90 : 90, ShowFingerDelay);
                            }
                        }, () =>
                        {
                            var page = PageMgr.GetExistedPage<SeasonManualPage>();
                            return page != null && page.gameObject.activeInHierarchy && page.IsMoveEnd;
                        }, DelayInvokeGroup);
                    }
                    break;
                case NewbieTaskID.BuyPlane1:
                    Guide_BuyPlane1();
                    break;
                case NewbieTaskID.CreateEquipment:
                    // Basic creation points at CreateEquipmentItem_0; the other creation-type
                    // tasks below pass 1 and so target CreateEquipmentItem_1.
                    Guide_CreateEquipment1(0);
                    break;
                case NewbieTaskID.InstallEquipment:
                    Guide_InstallEquipment1();
                    break;
                case NewbieTaskID.UpgradeGear:
                    Guide_UpgradeGear1();
                    break;
                case NewbieTaskID.EquipMissile_M6:
                    Guide_SwitchMissile("M6");
                    break;
                case NewbieTaskID.UninstallEquipment:
                    // Relies on _planeCode and _equipIdx set by the uninstall scan in
                    // RedirectAndGuide, which always runs before this method.
                    Guide_UninstallEquipment1();
                    break;
                case NewbieTaskID.CreateEquipment_ApuStabilizer:
                    Guide_CreateEquipment1(1);
                    break;
                case NewbieTaskID.EquipCannon_C6:
                    Guide_SwitchCannon("C6");
                    break;
                case NewbieTaskID.EquipRadarChart:
                    Guide_CreateEquipment1(1);
                    break;
                case NewbieTaskID.EquipMissile_M7:
                    Guide_SwitchMissile("M7");
                    break;
                case NewbieTaskID.CreateEquipment_NaviChip:
                    Guide_CreateEquipment1(1);
                    break;
                case NewbieTaskID.AceManualOpen3:
                    Guide_AcePlane1();
                    break;
                case NewbieTaskID.EquipCannon_C7:
                    Guide_SwitchCannon("C7");
                    break;
                case NewbieTaskID.CreateEquipment_Center:
                    Guide_CreateEquipment1(1);
                    break;
                case NewbieTaskID.DevelopPlaneChar2:
                    Guide_DevelopPlaneChar1();
                    break;
            }
            // Reached for every task id that passed the tutorial check, including ids with no
            // case. Those still replace the current id, which can stop an older hint from matching
            // dismiss events.
            _curGuideTaskId = taskCfgItem.TargetId;
        }
        /// <summary>
        /// Called for each dismissed page once AddListener has subscribed it. Each page name maps
        /// to the task ids whose hint lives on that page, and the finger and mask are hidden only
        /// when the current task is one of them. Several cases delegate to the public Hide*
        /// helpers, which apply the same kind of task check.
        /// </summary>
        static void OnPageDismissEvt(string pageName)
        {
            // Reads the raw field, so a hint that is still in its delay, or that skipped showing,
            // is treated as current.
            int taskId = _curGuideTaskId;
            switch (pageName)
            {
                case UIPage.PopPage_TechPage:
                    if(taskId == NewbieTaskID.UpgradePlane || taskId == NewbieTaskID.DevelopPlaneChar2 || taskId == NewbieTaskID.AddPlaneCharSlot)
                    {
                        NewbieTaskUtils.HideFingerTween();
                    }
                    break;
                case UIPage.PopPage_PlaneCharDev:
                    if(taskId == NewbieTaskID.DevelopPlaneChar2)
                    {
                        NewbieTaskUtils.HideFingerTween();
                    }
                    break;
                case UIPage.Weapon_Missile:
                    if(taskId == NewbieTaskID.UnlockMissile || taskId == NewbieTaskID.EquipMissile || taskId == NewbieTaskID.EquipMissile_M6 || taskId == NewbieTaskID.EquipMissile_M7)
                    {
                        NewbieTaskUtils.HideFingerTween();
                    }
                    break;
                case UIPage.Weapon_Cannon:
                    if(taskId == NewbieTaskID.EquipCannon || taskId == NewbieTaskID.EquipCannon_C7 || taskId == NewbieTaskID.EquipCannon_C6)
                    {
                        NewbieTaskUtils.HideFingerTween();
                    }
                    break;
                case UIPage.MapUIPage:
                    if(taskId == NewbieTaskID.WarnBossBuilding || taskId == NewbieTaskID.ApplyFightBase || taskId == NewbieTaskID.SearchFightBaseBoss
                        || taskId == NewbieTaskID.ApplyFightBase2 || taskId == NewbieTaskID.ApplyFightBase3 || taskId == NewbieTaskID.ApplyFightBase4
                        || taskId == NewbieTaskID.EvilBase2)
                    {
                        NewbieTaskUtils.HideFingerTween();
                    }
                    break;
                // Uses the same task test as callers elsewhere that hide the battle-pass hint when
                // a reward is received.
                case UIPage.Activity_BattlePass:
                    HideBattlePassGuide();
                    break;

                case UIPage.DailyTask_TaskCollection:
                    if(taskId == NewbieTaskID.RcvBindAliFreeChest)
                    {
                        NewbieTaskUtils.HideFingerTween();
                    }
                    break;
                case UIPage.Activity_NewFundation:
                    HideNewFundationGuide();
                    break;
                case UIPage.PopPage_Chest:
                case UIPage.PopPage_UnlockChest:
                    if(taskId == NewbieTaskID.OpenBattleBox || taskId == NewbieTaskID.UnlockBattleBox)
                    {
                        NewbieTaskUtils.HideFingerTween();
                    }
                    break;
                case UIPage.Social_NoTeam:
                case UIPage.Team_Search:
                    if(taskId == NewbieTaskID.SearchTeam)
                    {
                        NewbieTaskUtils.HideFingerTween();
                    }
                    break;
                case UIPage.Blueprint_BlueprintPage:
                    if(taskId == NewbieTaskID.AceManualOpen || taskId == NewbieTaskID.AceManualOpen3)
                    {
                        NewbieTaskUtils.HideFingerTween();
                    }
                    break;
                case UIPage.PopPage_AcePlaneOpen:
                    if(taskId == NewbieTaskID.AceManualOpen3)
                    {
                        NewbieTaskUtils.HideFingerTween();
                    }
                    break;
                case UIPage.PopPage_ChoosePvpPage:
                    if(taskId == NewbieTaskID.PVP3 || taskId == NewbieTaskID.PVP2 || taskId == NewbieTaskID.PVP5 || taskId == NewbieTaskID.PVP1)
                    {
                        NewbieTaskUtils.HideFingerTween();
                    }
                    break;
                case UIPage.Friend_MyFriend:
                case UIPage.Friend_AddFriend:
                    HideAddFriendGuide();
                    break;
                case UIPage.PopPage_DrGhost:
                    if(taskId == NewbieTaskID.DrGhost2)
                    {
                        NewbieTaskUtils.HideFingerTween();
                    }
                    break;
                case UIPage.Leaderboard_MyRank:
                    if(taskId == NewbieTaskID.LeaQuick)
                    {
                        NewbieTaskUtils.HideFingerTween();
                    }
                    break;
                case UIPage.Profile_LevelReward:
                    if (taskId == NewbieTaskID.ProfileRwd)
                    {
                        NewbieTaskUtils.HideFingerTween();
                    }
                    break;
                case UIPage.Social_Group:
                    if(taskId == NewbieTaskID.CreateGroup || taskId == NewbieTaskID.InviteGroup)
                    {
                        NewbieTaskUtils.HideFingerTween();
                    }
                    break;
                case UIPage.PopPage_RecruitsAct:
                    HideRecruitActGuide();
                    break;
                case UIPage.Blueprint_ExchangePage:
                    if (taskId == NewbieTaskID.ExchangeAceMenualProp)
                    {
                        NewbieTaskUtils.HideFingerTween();
                    }
                    break;
                case UIPage.SeasonManualPage:
                    if (taskId == NewbieTaskID.SeasonManualRwd)
                    {
                        NewbieTaskUtils.HideFingerTween();
                    }
                    break;
                // Leaving either the main page or the plane-info popup ends the two-step buy-plane
                // hint, because each step lives on one of those pages.
                case UIPage.MainPage:
                case UIPage.PopPage_PlaneInfo:
                    HideBuyPlaneGuide();
                    break;
                case UIPage.Equipment_Create:
                case UIPage.PopPage_BatchCreateEquipConfirmPage:
                    HideEquipmentCreateGuide();
                    break;
                case UIPage.Equipment_Install:
                case UIPage.PayConfirmPage:
                    HideEquipmentInstallGuide();
                    break;
                case UIPage.PopPage_EquipmentPage:
                case UIPage.PartsBubble:
                case UIPage.PopPage_Exchange:
                    if (taskId == NewbieTaskID.UpgradeGear)
                    {
                        NewbieTaskUtils.HideFingerTween();
                    }
                    break;
            }
        }
        #region Guide
        /// <summary>
        /// No hint is shown if the player is already in a team or has not completed the EnterMap
        /// tutorial. Otherwise the search button gets the finger, with Guide_SearchTeam2 as the
        /// follow-up step.
        /// </summary>
        static void Guide_SearchTeam1()
        {
            if (Dravinix.Singleton<UserProfile>.Inst.InTeam)    //已有队伍的情况
                return;
            if (ProfileMgr.TutorialProfile.IsComplete(TutorialStage.EnterMap))
            {
                MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                {
                    ShowClickGuidePageByUIPath("BaseParent/SocialPage/SubPage/Social_NoTeam/Btns/Btn_Search", UIPage.Social_NoTeam, 135, ShowFingerDelay, true, null, Guide_SearchTeam2);
                }, () => PageMgr.IsPageActive(UIPage.Social_NoTeam), DelayInvokeGroup);
            }
        }
        /// <summary>
        /// Second step: points at the first search result once the team search page is active.
        /// </summary>
        static void Guide_SearchTeam2()
        {
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath("PopParent/PopPage_Team/BackgroundTabBtns/SubPage/Team_Search/Scroll View/Viewport/Content/TeamSearchItem_0", UIPage.Team_Search, 0, ShowFingerDelay);
            }, () => PageMgr.IsPageActive(UIPage.Team_Search), DelayInvokeGroup);
        }
        /// <summary>
        /// Two-stage map hint. Once the map is loaded, the camera is still and the dialog check
        /// passes, the camera focuses on posId. The cloud's price is pointed at only after that
        /// focus move ends. A story dialog being active skips the focus and the hint.
        /// </summary>
        static void Guide_Cloud(int idx, string posId)
        {
            MapUIPage page = PageMgr.GetExistedPage<MapUIPage>();
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                if (!PageMgr.IsPageActive(UIPage.StoryDialog_UGUI))
                {
                    MonoSingleton<UGUIMapController>.Inst.FocusMissionBuilding(posId, 10.0f, Vector3.zero);
                    MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                    {
                        ShowClickGuidePageByUIPath($"MapUI/MapCloudMgr/ItemList/MapCloudItem_{idx}/CloudInfo/Price", UIPage.MapUIPage, 135, ShowFingerDelay, false);
                    }, () => PageMgr.IsPageActive(UIPage.MapUIPage) && UGUIMapBuildingMgr.LoadMapRecord && !MonoSingleton<UGUIMapController>.Inst.IsMovingToFocus, DelayInvokeGroup);
                }
            }, () => PageMgr.IsPageActive(UIPage.MapUIPage) && UGUIMapBuildingMgr.LoadMapRecord && !MonoSingleton<UGUIMapController>.Inst.IsMovingToFocus && (page = PageMgr.GetExistedPage<MapUIPage>()) != null && page.AfterDialogCheck, DelayInvokeGroup);
        }
        /// <summary>
        /// num selects the Pvp{num} child of the choose page. Guide_SearchTeam2 is passed as the
        /// follow-up step, pointing next at the first team search item.
        /// </summary>
        static void Guide_PVP(int num)
        {
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath($"PopParent/PopPage_ChoosePvpPage/Pvp{num}", UIPage.PopPage_ChoosePvpPage, 110, ShowFingerDelay, false, null, Guide_SearchTeam2);
            }, () => PageMgr.IsPageActive(UIPage.PopPage_ChoosePvpPage), DelayInvokeGroup);
        }
        /// <summary>
        /// idx is the BattleChestItem_{idx} slot. action is an optional follow-up step, stored as
        /// the item's completeStep.
        /// </summary>
        static void Guide_OpenBattleBox(int idx, Action action = null)
        {
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath($"PopParent/PopPage_Chest/Grid/BattleChestItem_{idx}", UIPage.PopPage_Chest, 135, ShowFingerDelay, true, null, action);
            }, () => PageMgr.IsPageActive(UIPage.PopPage_Chest), DelayInvokeGroup);
        }
        /// <summary>
        /// Follow-up for UnlockBattleBox: points at the open-by-key button in the unlock-chest
        /// popup.
        /// </summary>
        static void Guide_OpenBattleBoxUseKey()
        {
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath("PopParent/PopPage_UnlockChest/Background/BKG/LockingState/Lock/Btn_OpenByKey", UIPage.PopPage_UnlockChest, 135, ShowFingerDelay);
            }, () => PageMgr.IsPageActive(UIPage.PopPage_UnlockChest), DelayInvokeGroup);

        }
        /// <summary>
        /// Chooses the first receivable reward for tab actIdx; isAdv selects the ExtBg or NormalBg
        /// row containing the receive button. The predicate waits until the battle-pass page is on
        /// tab actIdx and has finished scrolling. A negative index means nothing is receivable, and
        /// no hint is shown.
        /// </summary>
        static void Guide_BattlePass(int actIdx)
        {
            int idx = ProfileMgr.BattlePassProfile.GetFirstReceivableIndex(actIdx, out bool isAdv);
            if (idx >= 0)
            {
                MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                {
                    ShowClickGuidePageByUIPath($"PopParent/PopPage_OA/SubPage/OA_Activity/SubPage/Activity_BattlePass/Scroll View/Viewport/TaskList/BattlePassItem_{idx}/{(isAdv ? "ExtBg" : "NormalBg")}/Btn_RcvNormal", UIPage.Activity_BattlePass, -90, ShowFingerDelay);
                }, () =>
                {
                    var page = PageMgr.GetExistedPage<Activity_BattlePass>();
                    return page != null && page.BtnIndex == actIdx && page.IsMoveEnd;
                }, DelayInvokeGroup);
            }
        }
        /// <summary>
        /// First step of the add-friend hint: the Add button, with Guide_AddFriend2 as the
        /// follow-up that points at the first suggested friend's add button.
        /// </summary>
        static void Guide_AddFriend1()
        {
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath("BaseParent/SocialPage/SubPage/Social_Friend/TopBtns/Btn_Add", UIPage.Friend_MyFriend, 135, ShowFingerDelay, true, null, Guide_AddFriend2);
            }, () => PageMgr.IsPageActive(UIPage.Friend_MyFriend), DelayInvokeGroup);
        }
        static void Guide_AddFriend2()
        {
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath("BaseParent/SocialPage/SubPage/Social_Friend/Parent/Friend_AddFriend/Scroll View/Viewport/Content/AddFriendItem_0/AddFriend", UIPage.Friend_AddFriend, 0, ShowFingerDelay);
            }, () => PageMgr.IsPageActive(UIPage.Friend_AddFriend), DelayInvokeGroup);
        }
        /// <summary>
        /// Scrolls the missile page to weaponCode and builds the button path from the returned item
        /// index and the owned amount. The finger is placed only after the scroll ends (IsMoveEnd),
        /// so it lands on the settled button.
        /// </summary>
        static void Guide_SwitchMissile(string weaponCode)
        {
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                var page = PageMgr.GetExistedPage<Weapon_Missile>();
                // MoveTo starts the scroll and returns the list index used in WeaponItem_{n}.
                // Indices above 4 take the InMarket branch.
                int itemIdx = page.MoveTo(weaponCode);
                string type = "Own/Button_Active";
                // With no amount left, a non-market item (index 0 to 4) targets its Buy button
                // instead of Active. A market item with none left gets no hint.
                if (ProfileMgr.WeaponProfile.GetAmountLeft(weaponCode) == 0)
                {
                    if (itemIdx > 4)  //商店购买的理论上不可能
                    {
                        return;
                    }
                    else
                    {
                        type = "Buy/Button_Buy";
                    }
                }
                string path = "";
                // Example: itemIdx 2 with 0 left gives
                // .../WeaponItem_2/NotInMarket/NotFree/Buy/Button_Buy. itemIdx 6 with some left
                // gives .../WeaponItem_6/InMarket/Button_Active.
                if (itemIdx > 4)//商店物品
                {
                    path = $"BaseParent/Main_Weapon/SubPage/Weapon_Missile/Scroll View/Viewport/Content/WeaponItem_{itemIdx}/InMarket/Button_Active";
                }
                else
                {
                    path = $"BaseParent/Main_Weapon/SubPage/Weapon_Missile/Scroll View/Viewport/Content/WeaponItem_{itemIdx}/NotInMarket/NotFree/{type}";
                }
                // Nested wait on the same page instance captured above; the hint is placed once
                // its scroll has stopped.
                MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                {
                    ShowClickGuidePageByUIPath(path, UIPage.Weapon_Missile, -90, ShowFingerDelay);
                }, () => page.IsMoveEnd, DelayInvokeGroup);
            }, () => PageMgr.IsPageActive(UIPage.Weapon_Missile), DelayInvokeGroup);
        }
        /// <summary>
        /// Same path rules as Guide_SwitchMissile, applied to the cannon page and its list.
        /// </summary>
        static void Guide_SwitchCannon(string weaponCode)
        {
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                var page = PageMgr.GetExistedPage<Weapon_Cannon>();
                int itemIdx = page.MoveTo(weaponCode);
                string type = "Own/Button_Active";
                if (ProfileMgr.WeaponProfile.GetAmountLeft(weaponCode) == 0)
                {
                    if (itemIdx > 4)  //商店购买的理论上不可能
                    {
                        return;
                    }
                    else
                    {
                        type = "Buy/Button_Buy";
                    }
                }
                string path = "";
                if (itemIdx > 4)//商店物品
                {
                    path = $"BaseParent/Main_Weapon/SubPage/Weapon_Cannon/Scroll View/Viewport/Content/WeaponItem_{itemIdx}/InMarket/Button_Active";
                }
                else
                {
                    path = $"BaseParent/Main_Weapon/SubPage/Weapon_Cannon/Scroll View/Viewport/Content/WeaponItem_{itemIdx}/NotInMarket/NotFree/{type}";
                }
                MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                {
                    ShowClickGuidePageByUIPath(path, UIPage.Weapon_Cannon, -90, ShowFingerDelay);
                }, () => page.IsMoveEnd, DelayInvokeGroup);
            }, () => PageMgr.IsPageActive(UIPage.Weapon_Cannon), DelayInvokeGroup);
        }
        /// <summary>
        /// Counts level-reward entries in the dictionary's enumeration order until the first
        /// Receivable one, and uses that count as the item index. For example, two non-receivable
        /// entries followed by a receivable one give LevelRewardItem_2.
        /// </summary>
        static void Guide_ProfileRwd()
        {
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                int idx = 0;
                Dictionary<int, List<RewardContentItem>> expRwdInfos = CfgDataCollection.GetExpCfgData().GetExpReward();
                // GetRewardStatus receives both the dictionary key and the running position idx.
                foreach (var kv in expRwdInfos)
                {
                    RewardTaskState status = Profile_LevelReward.GetRewardStatus(kv.Key, idx);
                    if (status == RewardTaskState.Receivable)
                        break;
                    ++idx;
                }

                ShowClickGuidePageByUIPath($"PopParent/PopPage_Profile/SubPage/Profile_LevelReward/Scroll View/Viewport/Content/LevelRewardItem_{idx}/RewardStatus/BtnReceive", UIPage.Profile_LevelReward, -90, ShowFingerDelay, false);
            }, () => PageMgr.IsPageActive(UIPage.Profile_LevelReward), DelayInvokeGroup);
        }
        /// <summary>
        /// Points at the create-room button. action is the follow-up step: null for CreateGroup, or
        /// Guide_SendGroupInvite for InviteGroup so the invite button is pointed at next.
        /// </summary>
        static void Guide_CreateRoom(Action action)
        {
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath("BaseParent/SocialPage/SubPage/Social_Group/BottomBar/CreatRoom/OnTapCreat", UIPage.Social_Group, -90, ShowFingerDelay, true, null, action);
            }, () => PageMgr.IsPageActive(UIPage.Social_Group), DelayInvokeGroup);
        }
        static void Guide_SendGroupInvite()
        {
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath("BaseParent/SocialPage/SubPage/Social_Group/BottomBar/HasRoom/OnTapInvite", UIPage.Social_Group, -90, ShowFingerDelay);
            }, () => PageMgr.IsPageActive(UIPage.Social_Group), DelayInvokeGroup);
        }
        /// <summary>
        /// Once the main page is active, switches the hangar to the first purchasable plane before
        /// pointing at Buy. Guide_BuyPlane2 follows on the plane-info popup's buy button.
        /// </summary>
        static void Guide_BuyPlane1()
        {
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                // Must run before the hint so that the Buy button belongs to a plane that can
                // actually be bought.
                MonoSingleton<Han>.Inst.Switch2FirstPurchasablePlane();
                ShowClickGuidePageByUIPath("BaseParent/MainPage/Bottom/Btns/BuyOrFight/Buy", UIPage.MainPage, -90, ShowFingerDelay, true, null, Guide_BuyPlane2);
            }, () => PageMgr.IsPageActive(UIPage.MainPage), DelayInvokeGroup);
        }
        static void Guide_BuyPlane2()
        {
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath("PopParent/PopPage_PlaneInfo/Scroll View/Viewport/Content/Plane/NotView/BtnBuy", UIPage.PopPage_PlaneInfo, 135, ShowFingerDelay);
            }, () => PageMgr.IsPageActive(UIPage.PopPage_PlaneInfo), DelayInvokeGroup);
        }
        /// <summary>
        /// idx picks CreateEquipmentItem_{idx}. The follow-up step points at the cost button of the
        /// batch-create confirmation popup.
        /// </summary>
        static void Guide_CreateEquipment1(int idx)
        {
            // 点击创造按钮后推荐指引视线，点击新装备
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath($"BaseParent/PopPage_Alteration/SubPage/PopPage_EquipmentPage/SubPage/Equipment_Create/ItemList/CreateEquipmentItem_{idx}", UIPage.Equipment_Create, 135, ShowFingerDelay, true, null, Guide_CreateEquipment2);
            }, () => PageMgr.IsPageActive(UIPage.Equipment_Create), DelayInvokeGroup);
        }
        static void Guide_CreateEquipment2()
        {
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath($"PopParent/PopPage_BatchCreateEquipConfirmPage/EquipAnimation/Cost", UIPage.PopPage_BatchCreateEquipConfirmPage, 135, ShowFingerDelay);
            }, () => PageMgr.IsPageActive(UIPage.PopPage_BatchCreateEquipConfirmPage), DelayInvokeGroup);
        }
        /// <summary>
        /// Skips the hint when there is no spare APU. Otherwise it targets the first install item,
        /// then the confirm popup's right button as the follow-up.
        /// </summary>
        static void Guide_InstallEquipment1()
        {
            if (ProfileMgr.EquipProfile.GetSpareEquipList(EquipmentType.APU).Count == 0)
                return;
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                // 位置写死，理论上一定有个APU
                ShowClickGuidePageByUIPath($"BaseParent/PopPage_Alteration/SubPage/PopPage_EquipmentPage/SubPage/Equipment_Install/ItemList/InstallArea/Items/Viewport/Content/InstallEquipmentItem_0", UIPage.Equipment_Install, 135, ShowFingerDelay, true, null, Guide_InstallEquipment2);
            }, () => PageMgr.IsPageActive(UIPage.Equipment_Install), DelayInvokeGroup);
        }
        /// <summary>
        /// Second step shared in form with uninstall: the confirm popup's right button.
        /// </summary>
        static void Guide_InstallEquipment2()
        {
            //点击安装按钮
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath($"PopParent/PayConfirmPage/RightBtn", UIPage.PayConfirmPage, 135, ShowFingerDelay);
            }, () => PageMgr.IsPageActive(UIPage.PayConfirmPage), DelayInvokeGroup);
        }
        /// <summary>
        /// Three-step chain: the first parts item's cost icon, then the parts bubble's button, then
        /// the exchange popup's centre button. Each step is stored as the previous step's
        /// completeStep.
        /// </summary>
        static void Guide_UpgradeGear1()
        {
            // Material 点击零件
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath("BaseParent/PopPage_Alteration/SubPage/PopPage_EquipmentPage/Material /PartsCollect/PartsItem_0/Sprite_costIcon", UIPage.PopPage_EquipmentPage, 135, ShowFingerDelay, true, null, Guide_UpgradeGear2);
            }, () => PageMgr.IsPageActive(UIPage.PopPage_EquipmentPage), DelayInvokeGroup);
        }
        static void Guide_UpgradeGear2()
        {
            //强化
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath("PopParent/PartsBubble/Image_BubbleBKG/Button", UIPage.PartsBubble, 135, ShowFingerDelay, true, null, Guide_UpgradeGear3);
            }, () => PageMgr.IsPageActive(UIPage.PartsBubble), DelayInvokeGroup);
        }
        static void Guide_UpgradeGear3()
        {
            // 确认
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath("PopParent/PopPage_Exchange/CenterBtn", UIPage.PopPage_Exchange, 135, ShowFingerDelay);
            }, () => PageMgr.IsPageActive(UIPage.PopPage_Exchange), DelayInvokeGroup);
        }
        /// <summary>
        /// Acts only when the uninstall scan stored a plane. It selects the stored equipment slot's
        /// tab first, then points at the uninstall button, with the confirm popup as the follow-up
        /// step.
        /// </summary>
        static void Guide_UninstallEquipment1()
        {
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                if (!string.IsNullOrEmpty(_planeCode))
                {
                    // OnTapTopBtn takes its argument as an object array; the first element is the
                    // slot index from the scan.
                    PageMgr.GetExistedPage<Equipment_Install>().OnTapTopBtn(new object[] { _equipIdx });

                    ShowClickGuidePageByUIPath($"BaseParent/PopPage_Alteration/SubPage/PopPage_EquipmentPage/SubPage/Equipment_Install/ItemList/InstallArea/Installed/BtnUninstall", UIPage.Equipment_Install, 90, ShowFingerDelay, true, null, Guide_UninstallEquipment2);
                }
            }, () => PageMgr.IsPageActive(UIPage.Equipment_Install), DelayInvokeGroup);
        }
        static void Guide_UninstallEquipment2()
        {
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath($"PopParent/PayConfirmPage/RightBtn", UIPage.PayConfirmPage, 135, ShowFingerDelay);
            }, () => PageMgr.IsPageActive(UIPage.PayConfirmPage), DelayInvokeGroup);
        }
        /// <summary>
        /// Points at the first owned blueprint item, then at the ace-plane-open popup's bottom
        /// control as the follow-up.
        /// </summary>
        static void Guide_AcePlane1()
        {
            //矩阵选择
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath("BaseParent/PopPage_Alteration/SubPage/Alteration_BlueprintPage/SubPage/Blueprint_BlueprintPage/Scroll View/Viewport/Content/OwnedPlane/BlueprintItem_0", UIPage.Blueprint_BlueprintPage, 135, ShowFingerDelay, true, null, Guide_AcePlane2);
            }, () => PageMgr.IsPageActive(UIPage.Blueprint_BlueprintPage), DelayInvokeGroup);
        }
        static void Guide_AcePlane2()
        {
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath("PopParent/PopPage_AcePlaneOpen/Bot", UIPage.PopPage_AcePlaneOpen, 135, ShowFingerDelay);
            }, () => PageMgr.IsPageActive(UIPage.PopPage_AcePlaneOpen), DelayInvokeGroup);
        }
        /// <summary>
        /// Points at the first plane-char slot on the tech page, then at the development button of
        /// the plane-char popup.
        /// </summary>
        static void Guide_DevelopPlaneChar1()
        {
            //界面保持开启状态
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath("BaseParent/PopPage_Alteration/SubPage/PopPage_TechPage/PlaneCharArea/PlaneCharList/PlaneCharSloatItem_0/Bg", UIPage.PopPage_TechPage, -90, ShowFingerDelay, true, null, Guide_DevelopPlaneChar2);
            }, () => PageMgr.IsPageActive(UIPage.PopPage_TechPage), DelayInvokeGroup);
        }
        static void Guide_DevelopPlaneChar2()
        {
            MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
            {
                ShowClickGuidePageByUIPath("PopParent/PopPage_PlaneCharDev/Normal/GameObject/development", UIPage.PopPage_PlaneCharDev, 135, ShowFingerDelay);
            }, () => PageMgr.IsPageActive(UIPage.PopPage_PlaneCharDev), DelayInvokeGroup);
        }
        #endregion
        #region Hide 当前任务完成时调用
        /// <summary>
        /// Public hiders for callers elsewhere. Each one hides the finger and mask only when the
        /// current task is the one its guide belongs to, so an unrelated task's hint survives.
        /// </summary>
        public static void HideNewFundationGuide()
        {
            if (_curGuideTaskId == NewbieTaskID.RcvLucky)
            {
                HideFingerTween();
            }
        }
        /// <summary>
        /// Each of the three battle-pass scheme tasks counts as a match.
        /// </summary>
        public static void HideBattlePassGuide()
        {
            int taskID = _curGuideTaskId;
            if (taskID == NewbieTaskID.BtlPassLvScheme1 || taskID == NewbieTaskID.BtlPassLvScheme2 || taskID == NewbieTaskID.BtlPassLvScheme3)
            {
                HideFingerTween();
            }
        }
        public static void HideAddFriendGuide()
        {
            if (_curGuideTaskId == NewbieTaskID.AddFriend1)
            {
                HideFingerTween();
            }
        }
        public static void HideRecruitActGuide()
        {
            if (_curGuideTaskId == NewbieTaskID.RcvRecruitAllAct)
            {
                HideFingerTween();
            }
        }
        /// <summary>
        /// Install and uninstall both end on the same confirm popup, so either task matches here.
        /// </summary>
        public static void HideEquipmentInstallGuide()
        {
            if (_curGuideTaskId == NewbieTaskID.InstallEquipment || _curGuideTaskId == NewbieTaskID.UninstallEquipment)
            {
                HideFingerTween();
            }
        }
        /// <summary>
        /// Every task that routes to Guide_CreateEquipment1 is listed here, so any of them ends on
        /// this hide.
        /// </summary>
        public static void HideEquipmentCreateGuide()
        {
            int taskId = _curGuideTaskId;
            if (taskId == NewbieTaskID.CreateEquipment || taskId == NewbieTaskID.CreateEquipment_ApuStabilizer || taskId == NewbieTaskID.EquipRadarChart ||
                taskId == NewbieTaskID.CreateEquipment_NaviChip || taskId == NewbieTaskID.CreateEquipment_Center)
            {
                HideFingerTween();
            }
        }
        public static void HideBuyPlaneGuide()
        {
            if (_curGuideTaskId == NewbieTaskID.BuyPlane1)
            {
                HideFingerTween();
            }
        }
        public static void HideLeaderboardGuide()
        {
            if (_curGuideTaskId == NewbieTaskID.LeaQuick)
            {
                HideFingerTween();
            }
        }
        /// <summary>
        /// weaponCode is the missile just acted on. UnlockMissile hides for any code. Each equip
        /// task hides only for its own code; for example, EquipMissile_M6 with "M5" keeps the hint.
        /// </summary>
        public static void HideMissileGuide(string weaponCode)
        {
            //解锁、发射记录界面有装备
            int taskId = _curGuideTaskId;
            if (taskId == NewbieTaskID.UnlockMissile)
            {
                HideFingerTween();
            }
            if ((taskId == NewbieTaskID.EquipMissile && weaponCode == "M5") || (taskId == NewbieTaskID.EquipMissile_M6 && weaponCode == "M6") || (taskId == NewbieTaskID.EquipMissile_M7 && weaponCode == "M7"))
            {
                HideFingerTween();
            }
        }
        /// <summary>
        /// Each cannon task hides only when weaponCode matches the code its guide targeted; for
        /// example, EquipCannon_C7 with "C6" keeps the hint.
        /// </summary>
        public static void HideCannonGuide(string weaponCode)
        {
            if ((_curGuideTaskId == NewbieTaskID.EquipCannon && weaponCode == "C5") || 
                (_curGuideTaskId == NewbieTaskID.EquipCannon_C7 && weaponCode == "C7") || 
                (_curGuideTaskId == NewbieTaskID.EquipCannon_C6 && weaponCode == "C6"))
            {
                HideFingerTween();
            }
        }
        /// <summary>
        /// Uses the field, not the property, so hiding never instantiates the item. With
        /// closeHotArea false, the mask page is left as it is.
        /// </summary>
        public static void HideFingerTween(bool closeHotArea = true)
        {
            if (_guideClickItem != null)
            {
                _guideClickItem.HideClickItem();
            }
            if (closeHotArea)
            {
                PageMgr.Hide(UIPage.PopPage_HotAreaMask);
            }
        }
        #endregion
        #region Show
        /// <summary>
        /// Shows the hint on the object at targetUiPath, but only if triggerPageName is still
        /// active when the delay ends. An empty or null name skips that check. angle, isHang and
        /// otherTriggerPath are passed through to the item's RefreshHotArea; callback becomes the
        /// step that follows.
        /// </summary>
        public static void ShowClickGuidePageByUIPath(string targetUiPath, string triggerPageName, int angle, float delayTm, bool isHang = true, string otherTriggerPath = null, Action callback = null)
        {
            NewbieTaskGuideClickItem item = GuideClickItem;
            if (item != null)
            {
                // Cancelling the group first means a newer hint supersedes any pending delayed
                // show or page wait from an earlier call.
                MonoSingletonAC<Invoker>.Inst.CancelInvokeEventByGroupId(DelayInvokeGroup);
                // The item stays hidden during the delay; CurGuideTaskId reads 0 for that time.
                item.gameObject.SetActive(false);
                MonoSingletonAC<Invoker>.Inst.InvokeDelayRealTime(() =>
                {
                    // The mask is hidden even when the page check below fails, so a stale mask
                    // does not stay over a page that has moved on.
                    PageMgr.Hide(UIPage.PopPage_HotAreaMask);
                    // If the trigger page is no longer active, the show is abandoned and the item
                    // stays inactive.
                    if (!string.IsNullOrEmpty(triggerPageName) && !PageMgr.IsPageActive(triggerPageName))    //空字符串则忽略
                        return;
                    // Set before the hot area is refreshed; this stored action is what chains
                    // multi-step guides.
                    item.completeStep = callback;
                    // RefreshHotArea returns the rect that the mask page receives as targetRect.
                    RectTransform hotRect = item.RefreshHotArea(targetUiPath, angle, isHang, otherTriggerPath);
                    // The mask page receives the target rect and hideMask true through a hashed
                    // parameter set.
                    PageMgr.ShowTipPage(UIPage.PopPage_HotAreaMask, PageParam.Hash("targetRect", hotRect, "hideMask", true));
                }, delayTm, DelayInvokeGroup);
            }
        }
        #endregion
    }
}
