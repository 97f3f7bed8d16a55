/*
 * Drives the on-screen click guide for hangar, map and airbase tutorial steps. ShowClickGuiderPage
 * turns a TutorialStep into a UI hierarchy path and an angle, then ShowClickGuidePageByUIPath
 * hands both to a lazily created Tutorial_ClickItem after a delay. Most paths come straight from
 * the guiderUIPath table. Steps whose target depends on live state (chest slots, the weapon list,
 * the build menu, the rank page layout, map buildings) get their path worked out in the switch.
 * The three Warn steps look up a map building, focus the map camera on it and point at it. All
 * delayed shows share one Invoker group, and the hot-area mask page is shown or hidden alongside
 * the pointer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VelviVo;


namespace Dravinix
{
    #region T3 guider ui

    /// <summary>
    /// Holds one Tutorial_ClickItem and reuses it for every step; both the show method and
    /// HideFingerTween reach it through ClickGuiderPage.
    /// </summary>
    public class HangarGuiderUICtl
    {
        /// <summary>
        /// Invoker group shared by every delayed show. ShowClickGuidePageByUIPath cancels this
        /// group first, so if a second step is requested before the first one's delay ends, only
        /// the later one is shown.
        /// </summary>
        private const int ClickGuidePageInvokeGroup = 10101;

        /// <summary>
        /// Maps a step to a hierarchy path and the angle passed to RefreshHotArea. An empty path
        /// means the switch in ShowClickGuiderPage supplies it at runtime, and paths ending in an
        /// underscore get a slot index appended by ChestSlotPath. Several steps share one path, for
        /// example every step that taps the Alteration button. A step missing from this table is
        /// ignored unless it is one of the three Warn steps.
        /// </summary>
        private Dictionary<TutorialStep, KeyValuePair<string,int>> guiderUIPath = new Dictionary<TutorialStep, KeyValuePair<string, int>>()
        {                                                                                                             
            { TutorialStep.TapMap,                       new KeyValuePair<string, int>("BaseParent/MainPage/Bottom/Btns/Map",-90)},
            { TutorialStep.GoingBattle,                  new KeyValuePair<string, int>("BaseParent/MainPage/Bottom/Btns/Map",-90)},
            { TutorialStep.ConfirmGotoBattle,            new KeyValuePair<string, int>("PopParent/MapDialog_Common/BKG/Btn",-90)},
            { TutorialStep.OpenChest,                    new KeyValuePair<string, int>("BaseParent/MapUIPage/Right/Chest",0)},
            { TutorialStep.TapChest,                     new KeyValuePair<string, int>("PopParent/PopPage_Chest/Grid/BattleChestItem_",115)},
            { TutorialStep.ConfirmOpenChest,             new KeyValuePair<string, int>("PopParent/PopPage_UnlockChest/Background/BKG/LockingState/Lock/Btn_OpenByKey",115)},
            { TutorialStep.GoToHangarByMap,              new KeyValuePair<string, int>("BaseParent/MapUIPage/BackButton",0)},

            { TutorialStep.TapAlteration,                new KeyValuePair<string, int>("BaseParent/MainPage/Bottom/Btns/Alteration",-90)},
            { TutorialStep.TapPlaneBlueprint,            new KeyValuePair<string, int>("BaseParent/PopPage_Alteration/SubPage/Alteration_BlueprintPage/SubPage/Blueprint_BlueprintPage/Scroll View/Viewport/Content/OwnedPlane/BlueprintItem_0",115)},
            { TutorialStep.UpgradePlane,                 new KeyValuePair<string, int>("PopParent/PopPage_UpgradePlanePage/CenterButton_Green",115)}, // 强化目标飞机

            { TutorialStep.TapAlterationForTech,         new KeyValuePair<string, int>("BaseParent/MainPage/Bottom/Btns/Alteration",-90)},
            { TutorialStep.OpenTechPage,                 new KeyValuePair<string, int>("BaseParent/PopPage_Alteration/ButtonGroup/BKG1",-90)}, // 打开科技界面
                                                                                                                                                              
            { TutorialStep.TapCommonTechList,            new KeyValuePair<string, int>("BaseParent/PopPage_Alteration/SubPage/PopPage_TechPage/Scroll View/Viewport/Content/Tree/TechItem_0",115)}, // 选中攻击科技
            { TutorialStep.UpgradeCommonTech,            new KeyValuePair<string, int>("PopParent/PopPage_TechUpgrade/NotFull/CenterButton",115)}, // 强化科技按钮
                                                                                                                                                              
            { TutorialStep.CloseTechPage,                new KeyValuePair<string, int>("PopParent/PopPage_TechUpgrade/BackgroundNoTab/Close",115)}, // 关闭科技

            { TutorialStep.TapAlterationForCharTech,     new KeyValuePair<string, int>("BaseParent/MainPage/Bottom/Btns/Alteration",-90)},
            { TutorialStep.OpenCharTechPage,                 new KeyValuePair<string, int>("BaseParent/PopPage_Alteration/SubPage/PopPage_TechPage/PlaneCharArea/PlaneCharList/PlaneCharSloatItem_0/Bg",115)}, // 打开天赋
                                                                                                                                                              
            { TutorialStep.CloseCharTechPage,                new KeyValuePair<string, int>("BaseParent/PopPage_Alteration/FullScreenTop/BackButton",115)}, // 关闭天赋
                                                                                                                                                              
            { TutorialStep.GoToHangarByMap2,             new KeyValuePair<string, int>("BaseParent/MapUIPage/Right/Chest",0)},
            { TutorialStep.ConfirmOpenChest2,            new KeyValuePair<string, int>("PopParent/PopPage_Chest/Grid/BattleChestItem_",115)},
            { TutorialStep.UnlockChest2 ,                new KeyValuePair<string, int>("PopParent/PopPage_UnlockChest/Background/BKG/LockingState/Lock/Btn_OpenByKey",115)},
            { TutorialStep.TapEquipment ,                new KeyValuePair<string, int>("BaseParent/MainPage/Bottom/Btns/Alteration",-90)},
            { TutorialStep.AssembleEquipment ,           new KeyValuePair<string, int>("BaseParent/PopPage_Alteration/SubPage/PopPage_EquipmentPage/SubPage/Equipment_Create/ItemList/CreateEquipmentItem_0",115)},
            { TutorialStep.EquipOneConfirm ,             new KeyValuePair<string, int>("PopParent/PopPage_BatchCreateEquipConfirmPage/EquipAnimation/Cost",115)},
            { TutorialStep.OkBatchCreateEquip ,          new KeyValuePair<string, int>("PopParent/PopPage_BatchCreateEquipConfirmPage/Equipment/OKButton",115)},
            { TutorialStep.OpenMaterialsPage ,           new KeyValuePair<string, int>("BaseParent/PopPage_Alteration/SubPage/PopPage_EquipmentPage/ButtonGroup/BKG3",180)},
            { TutorialStep.CloseMaterialsPage ,          new KeyValuePair<string, int>("BaseParent/PopPage_Alteration/SubPage/PopPage_EquipmentPage/ButtonGroup/BKG2",180)},
           
            { TutorialStep.TapPlaneHangarPage ,          new KeyValuePair<string, int>("BaseParent/MainPage/Bottom/Btns/Alteration",-90)},
            { TutorialStep.SelectPlaneToExchange ,       new KeyValuePair<string, int>("BaseParent/PopPage_Alteration/SubPage/Alteration_BlueprintPage/SubPage/Blueprint_ExchangePage/Unlock/Scroll View/Viewport/Content/BlueprintPropItem_0",115)},

            { TutorialStep.TapNextPlane,                 new KeyValuePair<string, int>("BaseParent/MainPage/Btn_NextPlane",0)},
            { TutorialStep.TapPrePlane ,                 new KeyValuePair<string, int>("BaseParent/MainPage/Btn_PrePlane",180)},
            { TutorialStep.TapPilotPage ,                new KeyValuePair<string, int>("BaseParent/MainPage/Right/Btns/PilotAcademy/Bg",0)},
            { TutorialStep.SelectPilotToIncrease,        new KeyValuePair<string, int>("PopParent/PopPage_PilotAcademy/Scroll View/Viewport/Content/PilotAcademyItem_0/Btn",115)},
            { TutorialStep.FryPilot ,                    new KeyValuePair<string, int>("PopParent/PopPage_PilotAcademy/TitleInfoBg/CloseBtn",115)},
            { TutorialStep.TapWeapon ,                   new KeyValuePair<string, int>("BaseParent/MainPage/Bottom/Weapon/Missile",45)},
            { TutorialStep.TapCannon ,                   new KeyValuePair<string, int>("BaseParent/MainPage/Bottom/Weapon/Cannon",45)},
            { TutorialStep.SelectMissile ,               new KeyValuePair<string, int>("",115)},
            { TutorialStep.TapCannonWeapon ,             new KeyValuePair<string, int>("BaseParent/Main_Weapon/BottomBtns/Button_Cannon",-90)},
            { TutorialStep.SelectCannon ,                new KeyValuePair<string, int>("",115)},

            { TutorialStep.CloseEquip ,                  new KeyValuePair<string, int>("BaseParent/Main_Weapon/Top/BackButton",115)},
            { TutorialStep.TapPilotPage2,                new KeyValuePair<string, int>("BaseParent/MainPage/Right/Btns/PilotAcademy/Bg",0)},

            { TutorialStep.SelectBomb ,               new KeyValuePair<string, int>("BaseParent/Main_Weapon/BottomBtns/Button_Bomb",-90)},
            
            { TutorialStep.TapAbandonButton ,            new KeyValuePair<string, int>("PopParent/MapDialog_Common/BKG/Btn",-90)}, // 点击确定放弃

            { TutorialStep.TapUnlockAirbaseButton ,      new KeyValuePair<string, int>("BaseParent/AirbasePage/TutorialBtn",-90)}, // 点击解锁空军基地

            { TutorialStep.TapUnlockAirbaseButtonForEnemy ,      new KeyValuePair<string, int>("BaseParent/AirbaseEnemyPage/TutorialBtn",-90)}, // 点击攻击空军基地


            { TutorialStep.ConfirmCreateAirbase ,        new KeyValuePair<string, int>("PopParent/AirBaseRebuildBubble/Body/BtnRebuild",-90)}, // 确定重建空军基地

            { TutorialStep.TapBuildCommandTower ,        new KeyValuePair<string, int>("BaseParent/AirbasePage/BottomLeft/BtnBuild",-90)}, // 选中建造指挥塔

            { TutorialStep.SelectCreateCommandTower ,    new KeyValuePair<string, int>("",115)},

            { TutorialStep.ConfirmCreateCommandTower ,       new KeyValuePair<string, int>("BaseParent/FacilityBuildMenu_10601/Bottom/Offset/Menus/Btn_Confirm",115)}, 

            { TutorialStep.TapBuildRadar ,               new KeyValuePair<string, int>("BaseParent/AirbasePage/BottomLeft/BtnBuild",-90)}, // 选中建造雷达站

            { TutorialStep.FinishCreateRadar ,           new KeyValuePair<string, int>("",115)}, 

            { TutorialStep.TapBuildBarrack ,             new KeyValuePair<string, int>("BaseParent/AirbasePage/BottomLeft/BtnBuild",-90)}, // 选中建造兵营

            { TutorialStep.FinishCreateBarrack ,         new KeyValuePair<string, int>("",115)}, 

            { TutorialStep.TapBuildMoneyProducer ,       new KeyValuePair<string, int>("BaseParent/AirbasePage/BottomLeft/BtnBuild",-90)}, // 选中建造资源生成器

            { TutorialStep.FinishCreateMoneyProducer ,   new KeyValuePair<string, int>("",115)}, 

            { TutorialStep.TapBuildFacility ,            new KeyValuePair<string, int>("BaseParent/AirbasePage/BottomLeft/BtnBuild",-90)},

            { TutorialStep.TapBuildAircraftFactory ,     new KeyValuePair<string, int>("BaseParent/AirbasePage/BottomLeft/BtnBuild",-90)}, // 选中建造航母车间

            { TutorialStep.FinishCreateAircraftFactory ,       new KeyValuePair<string, int>("",115)}, 

            { TutorialStep.TapStarManualPage ,        new KeyValuePair<string, int>("BaseParent/AirBaseStarManualPage/Rewards/Scroll View/Viewport/Content/Rewards/AirBaseStarManualRewardItem_0/Common",115)}, // 选中领取奖励

            { TutorialStep.TapUpgradeTech ,        new KeyValuePair<string, int>("BaseParent/AirbaseTechPage/TechList/Viewport/Content/AirbaseTechItem_0/NodeList/AirbaseTechNodeItem_1/BG/BG",115)},  // 选中并强化科技

            { TutorialStep.TapOpenAirbaseRank ,        new KeyValuePair<string, int>("BaseParent/MapUIPage/Left/BtnAirbaseRank/Bg",115)},  // 显示赛季页面

            { TutorialStep.TapInfoButton ,               new KeyValuePair<string, int>("",115)}, // 选中赛季信息

            { TutorialStep.TapViewEnemyAirBase ,     new KeyValuePair<string, int>("PopParent/AirbaseEnemyBubble/Body/Btns/BtnView",-90)},  // 先点击对手

            { TutorialStep.ShowAirbaseRankPage ,     new KeyValuePair<string, int>("",45)},

            { TutorialStep.TapUnlockAirBasePlaneButton ,               new KeyValuePair<string, int>("PopParent/PopPage_UnlockPlane/BtnCheck",115)}, // 基地解锁卡点击领取

            { TutorialStep.BackHangarFromMap ,           new KeyValuePair<string, int>("BaseParent/MapUIPage/BackButton",-90)}, 

            { TutorialStep.BackHangarFromMap2 ,            new KeyValuePair<string, int>("BaseParent/MainPage/Bottom/Btns/BuyOrFight/Fight",-90)}, 

            //新手攻坚点击部分
            {TutorialStep.ClickIndicatePlaneOnTheAttackList,  new KeyValuePair<string, int>("BaseParent/MainPage/Bottom/Weapon/Missile", 115) },
            {TutorialStep.EndAssultStep1,                     new KeyValuePair<string, int>("BaseParent/MainPage/Bottom/NewbieTask", -90) },
            {TutorialStep.StartAssultStep2,                   new KeyValuePair<string, int>("BaseParent/MainPage/Bottom/NewbieTask", -90) },
        };

        /// <summary>
        /// Null until ClickGuiderPage is first read; it is public, so assigning it changes the item
        /// used by every later step.
        /// </summary>
        public Tutorial_ClickItem guiderPage = null;
        /// <summary>
        /// Returns without showing anything if the step has no table entry and is not a Warn step,
        /// or if the resolved path ends up null or empty. delayTm becomes the Invoker delay, and
        /// callback is stored on the click item when the delayed show runs.
        /// </summary>
        public void ShowClickGuiderPage(TutorialStep step, float delayTm, Action<TutorialStep> callback)
        {
            if (!guiderUIPath.ContainsKey(step) 
                && step != TutorialStep.WarnTapBuilding
                && step != TutorialStep.WarnTapAirBase
                && step != TutorialStep.WarnTapEnemyAirBase
                )
            {
                return;
            }

            // Only non-Warn steps lock map dragging; the Warn helpers move the camera themselves
            // with FocusMissionBuilding. The lock is set before the empty-path check further down,
            // so it stays set even when that check returns.
            if (step != TutorialStep.WarnTapAirBase && step != TutorialStep.WarnTapBuilding && step !=TutorialStep.WarnTapEnemyAirBase)
            {
                UGUIMapController.IgnoreFinger(true); //此段引导不响应拖动屏幕,因为当前镜头位置不受游戏跳转
            }
            // For Warn steps these start as null and 0 and are replaced by the Warn helpers' out
            // values. The defaults of hideMask false and hangHotAreaPage true apply to every other
            // step except TapPilotPage2.
            string targetUiPath = guiderUIPath.ContainsKey(step) ? guiderUIPath[step].Key : null;
            int angle = guiderUIPath.ContainsKey(step) ? guiderUIPath[step].Value : 0;
            bool hideMask = false;
            bool hangHotAreaPage = true;
            // Steps with no case here keep the table path and angle unchanged.
            switch (step)
            {
                case TutorialStep.WarnTapBuilding:
                    targetUiPath = WarnTapBuilding(out angle, out hideMask, out hangHotAreaPage);
                    break;
                case TutorialStep.WarnTapAirBase:
                    targetUiPath = WarnTapAirBase(out angle, out hideMask, out hangHotAreaPage);
                    break;
                case TutorialStep.WarnTapEnemyAirBase:
                    targetUiPath = WarnTapEnemyAirBase(out angle, out hideMask, out hangHotAreaPage);
                    break;
                case TutorialStep.OpenChest:
                case TutorialStep.GoToHangarByMap2:
                    // The chest button sits on the map page when that page is active; otherwise
                    // the main page's right-hand button is used.
                    targetUiPath = (PageMgr.IsPageActive("MapUIPage")) ? guiderUIPath[step].Key
                                                                           : "BaseParent/MainPage/Right/Btns/Chest";
                    break;
                case TutorialStep.TapChest:
                case TutorialStep.ConfirmOpenChest2:
                    // Chest slots vary, so the table path is only a prefix. ChestSlotPath returns
                    // null when no slot matches, and that ends the method at the empty-path check.
                    targetUiPath = ChestSlotPath(step);
                    break;
                case TutorialStep.TapPilotPage2:
                    // With hideMask true and hangHotAreaPage still true, the delayed show first
                    // hides the mask page and then shows it again with hideMask true in its args.
                    hideMask = true;
                    break;
                case TutorialStep.SelectMissile:
                case TutorialStep.SelectCannon:
                    // The weapon page decides which list item to point at. It is fetched with
                    // GetExistedPage, so Main_Weapon must already exist for both weapon-select
                    // steps.
                    var page = (PageMgr.GetExistedPage("Main_Weapon") as Main_Weapon);
                    targetUiPath = page.GetTutorialItemPath();
                    break;

                case TutorialStep.SelectCreateCommandTower:
                case TutorialStep.FinishCreateRadar:
                case TutorialStep.FinishCreateBarrack:
                case TutorialStep.FinishCreateAircraftFactory:
                case TutorialStep.FinishCreateMoneyProducer:

                    {
                        // Build-menu item paths come from the build page, which must already
                        // exist.
                        var buildPage = PageMgr.GetExistedPage<PopPage_AirbaseBuild>();
                        AirbaseFacilityType airbaseFacilityType;
                        AirbaseFacilityType type;
                        // Maps each build step to its facility type; SelectCreateCommandTower
                        // falls through to the default and uses Command.
                        switch (step)
                        {
                            case TutorialStep.FinishCreateRadar:
                                type = AirbaseFacilityType.Radar;
                                break;
                            case TutorialStep.FinishCreateBarrack:
                                type = AirbaseFacilityType.Barrack;
                                break;
                            case TutorialStep.FinishCreateMoneyProducer:
                                type = AirbaseFacilityType.Factory;
                                break;
                            case TutorialStep.FinishCreateAircraftFactory:
                                type = AirbaseFacilityType.Ship;
                                break;
                            default:
                                type = AirbaseFacilityType.Command;
                                break;
                        }

                        airbaseFacilityType = type;
                        targetUiPath = buildPage.GetTutorialItemPath(airbaseFacilityType);
                    }
                    break;
                case TutorialStep.ConfirmCreateCommandTower:
                    var demoType = AirbaseFacilityType.Command;
                    // Overrides the table entry with a Hud path whose menu name carries the
                    // integer value of the Command facility type.
                    targetUiPath = string.Format("Canvas/Hud/{0}_{1}/Bottom/Offset/Menus/Btn_Confirm", "FacilityBuildMenu",(int) demoType);
                    break;
                case TutorialStep.TapInfoButton:

                    // Defaults to the first-season header. When the rank page reports ShowRight,
                    // the button under the HasForwardSeasonRank header is used instead. The rank
                    // page must already exist.
                    targetUiPath = "PopParent/PopPage_AirbaseRank/ShowTitle/FirstSeason/BtnInfo";
                    var rankPage = PageMgr.GetExistedPage<PopPage_AirbaseRank>();
                    if (rankPage.ShowRight)
                    {
                        targetUiPath = "PopParent/PopPage_AirbaseRank/ShowTitle/HasForwardSeasonRank/BtnInfo";
                    }


                    break;
                case TutorialStep.ShowAirbaseRankPage:
                    // The table holds an empty path for this step. The code points at the chest
                    // button on the main page if that page is active, and otherwise at the one on
                    // the map page.
                    if (PageMgr.IsPageActive("MainPage"))
                    {
                        targetUiPath = "BaseParent/MainPage/Right/Btns/Chest";
                    }
                    else
                    {
                        targetUiPath = "BaseParent/MapUIPage/Right/Chest";
                    }
                    
                    break;

            }
            // Catches several cases here: a table entry left empty, a failed Warn lookup (null or
            // empty), and a chest search with no match.
            if (string.IsNullOrEmpty(targetUiPath))
            {
                return;
            }
            ShowClickGuidePageByUIPath(targetUiPath, angle, step, delayTm, hideMask, hangHotAreaPage, callback);
        }
        /// <summary>
        /// Static, unlike the other two Warn helpers. Returns null when the profile has no tutorial
        /// building and string.Empty when that building's bubble object is not in the scene; either
        /// result makes ShowClickGuiderPage return. For example, a building with PosId 7 gives
        /// MapUI/UIMapBuildingMgr/7/TapTweenLayer/ForBubble.
        /// </summary>
        public static string WarnTapBuilding(out int angle, out bool hideMask, out bool hangHotAreaPage)
        {
            angle = -90;
            // With both flags false, the delayed show puts up the mask page only when
            // RefreshHotArea returns a hot area.
            hangHotAreaPage = hideMask = false;
            var building = ProfileMgr.MapBuildingProfile.GetTutorialGuideBuilding();
            if (building == null)
            {
                Debugger.LogError("没有找到教程建筑!");
                return null;
            }
            var uiPath = "MapUI/UIMapBuildingMgr/" + building.PosId + "/TapTweenLayer/ForBubble";
            if (GameObject.Find(uiPath) == null)
            {
                Debugger.LogError("没有找到元素:" + uiPath);
                return string.Empty;
            }
            else
            {
                // The camera moves only on success, and it does so while the path is being
                // resolved, before the show delay starts.
                UGUIMapController.Inst.FocusMissionBuilding(building.PosId, 10f, Vector3.zero, 0f);            
            }
            
            return uiPath;
        }


        /// <summary>
        /// Same flow as WarnTapBuilding, but takes the player's airbase building from the profile.
        /// </summary>
        public string WarnTapAirBase(out int angle, out bool hideMask, out bool hangHotAreaPage)
        {
            angle = -90;
            hangHotAreaPage = hideMask = false;
            var building = ProfileMgr.MapBuildingProfile.GetTutorialAirBaseBuilding();
            if (building == null)
            {
                Debugger.LogError("没有找到教程建筑!");
                return null;
            }
            var uiPath = "MapUI/UIMapBuildingMgr/" + building.PosId + "/TapTweenLayer/ForBubble";
            if (GameObject.Find(uiPath) == null)
            {
                Debugger.LogError("没有找到元素:" + uiPath);
                return string.Empty;
            }
            else
            {
                UGUIMapController.Inst.FocusMissionBuilding(building.PosId, 10f, Vector3.zero, 0f);
            }

            return uiPath;
        }



        /// <summary>
        /// Takes the enemy airbase from UGUIMapBuildingMgr rather than from the profile. It targets
        /// the building sprite under Enemy/Center instead of the bubble layer. Null and empty
        /// results mean the same as in WarnTapBuilding.
        /// </summary>
        public string WarnTapEnemyAirBase(out int angle, out bool hideMask, out bool hangHotAreaPage)
        {
            angle = -90;
            hangHotAreaPage = hideMask = false;
            var building = UGUIMapBuildingMgr.Inst.AirBaseEnemyForTutorial;
            if (building == null)
            {
                Debugger.LogError("没有找到教程建筑!");
                return null;
            }
            var uiPath = "MapUI/UIMapBuildingMgr/" + building.PosId + "/Enemy/Center/Sprite_Building";
            if (GameObject.Find(uiPath) == null)
            {
                Debugger.LogError("没有找到元素:" + uiPath);
                return string.Empty;
            }
            else
            {
                UGUIMapController.Inst.FocusMissionBuilding(building.PosId, 10f, Vector3.zero, 0f);
            }

            return uiPath;
        }

        /// <summary>
        /// Scans slots s1 to sN, where N is the profile's slot count, and returns the table prefix
        /// plus the zero-based index of the first matching slot. For example, a match in slot s3
        /// turns .../Grid/BattleChestItem_ into .../Grid/BattleChestItem_2. Empty slots are
        /// skipped, and no match returns null. Only TapChest and ConfirmOpenChest2 can ever match.
        /// </summary>
        public string ChestSlotPath(TutorialStep state)
        {

            // Slot names are 1-based, while the UI item suffixes are 0-based, which is why the
            // index is reduced by one below.
            int chestSlotCount = ProfileMgr.BattleChestProfile.SlotCount;


            MiscCfgData miscCfgData = CfgDataCollection.GetMiscCfgData();
            for (int battleChestIdx = 1; battleChestIdx <= chestSlotCount; ++battleChestIdx)
            {
                string slot = "s" + battleChestIdx.ToString();
                BattleChest battleChest = ProfileMgr.BattleChestProfile.GetBattleChest(slot);

                if (battleChest != null)
                {
                    int chestID = battleChest.chestId;

                    // && binds before ||. TapChest matches the chest whose id is FirstChestId.
                    // ConfirmOpenChest2 matches a chest in the Got state whose id is neither
                    // FirstChestId nor Level1ChestId.
                    if (state == TutorialStep.TapChest && chestID == miscCfgData.FirstChestId || state == TutorialStep.ConfirmOpenChest2 && battleChest.RealtimeState == BattleChestState.Got && chestID != miscCfgData.FirstChestId && chestID != miscCfgData.Level1ChestId)
                    {
                        return guiderUIPath[state].Key + (battleChestIdx - 1).ToString();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Hides the item at once and cancels any show still waiting in ClickGuidePageInvokeGroup,
        /// then runs the show after delayTm. otherTriggerPath goes to RefreshHotArea unchanged.
        /// </summary>
        public void ShowClickGuidePageByUIPath(string targetUiPath, int angle, TutorialStep state, float delayTm, bool hideMask, bool hangHotAreaPage, Action<TutorialStep> clickCallback, string otherTriggerPath = null)
        {
            var page = ClickGuiderPage;
            if (page != null)
            {

                MonoSingletonAC<Invoker>.Inst.CancelInvokeEventByGroupId(ClickGuidePageInvokeGroup);
                page.gameObject.SetActive(false);
                MonoSingletonAC<Invoker>.Inst.InvokeDelay(() =>
                {
                    // Checked when the delay ends, not when the request is made, so stopping the
                    // tutorial during the delay still cancels the show and clears the finger and
                    // mask.
                    if (HangarGuider.Inst.StopTutorial)
                    {
                        HideFingerTween();
                        return;
                    }
                    if (hideMask)
                    {
                        PageMgr.Hide("PopPage_HotAreaMask");
                    }
                    // The callback is attached only at show time, replacing whatever the previous
                    // step left on the shared item.
                    page.completeStep = clickCallback;
                    var hotArea = page.RefreshHotArea(targetUiPath, angle, state, hangHotAreaPage, otherTriggerPath);
                    // The mask page is shown in two cases: a hot area was found while the mask is
                    // not being hidden, or hangHotAreaPage is set. It receives the hot area and
                    // the hideMask flag.
                    if ((!hideMask && hotArea) || hangHotAreaPage)
                    {
                        var args = PageParam.Hash("targetRect", hotArea, "hideMask", hideMask);
                        PageMgr.ShowTipPage("PopPage_HotAreaMask", args);
                    }

                    // Runs after the mask page may have been shown, so the sibling order is set
                    // with that page in place.
                    HangarGuider.Inst.SetSibling();

                }, delayTm, ClickGuidePageInvokeGroup);
            }
        }

        /// <summary>
        /// Reads ClickGuiderPage, so calling this before any step creates the click item. Pass
        /// false to leave the mask page up.
        /// </summary>
        public void HideFingerTween(bool closeHotArea = true)
        {
            ClickGuiderPage.HideClickItem();
            if (closeHotArea)
            {
                PageMgr.Hide("PopPage_HotAreaMask");
            }
        }

        /// <summary>
        /// Loads and instantiates the Tutorial_ClickItem prefab on first use. Unity's null check
        /// also treats a destroyed component as null, so a destroyed item is recreated on the next
        /// read.
        /// </summary>
        public Tutorial_ClickItem ClickGuiderPage
        {
            get
            {
                if (guiderPage == null)
                {
                    var clickItemPrefab = Loader.UIPrefabLoader("Tutorial_ClickItem");
                    guiderPage = GameObject.Instantiate(clickItemPrefab).GetComponent<Tutorial_ClickItem>();
                }
                return guiderPage;
            }
        }
    }
    #endregion
}
