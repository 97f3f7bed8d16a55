// The hangar's jobs from the main page (plane info, alteration, weapons, characters, lotteries, rented planes) the host plays by name.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using VelviVo;

namespace Host
{
    public static partial class Program
    {
        static Job HangarJobs(string name) => name switch
        {
            "tips" => TipsJob,
            "locked" => LockedJob,
            "plane" => PlaneJob,
            "buypoor" => BuyPoorJob,
            "alter" => AlterJob,
            "weapon" => WeaponJob,
            "equip" => EquipJob,
            "char" => CharJob,
            "lottery" => LotteryJob,
            "rent" => RentJob,
            "rentpoor" => RentPoorJob,
            _ => null,
        };

        // The hangar camera rig's orbit parameters as the garage scene serializes them: Unity's serializer gives each list
        // field an empty list where the scene sets no values, so ViewControl's offsets and distances take the code's defaults.
        static object CameraOrbitParams()
        {
            var type = GameAssembly.GetType("CameraOrbitParams");
            var orbit = Activator.CreateInstance(type);
            foreach (var field in type.GetFields())
                if (field.FieldType == typeof(System.Collections.Generic.List<float>)) field.SetValue(orbit, new System.Collections.Generic.List<float>());
            return orbit;
        }

        // What the garage scene holds for the hangar's pages: the UI root carries the screen helper with its reference
        // size, as the battle's does (the main page lays out the plane dots by it); the status manager the weapon pages'
        // switch tween reads is built with the activities' scene parts. The main page's scroll tip of the special-plane
        // event is a prefab named apart from its class (the tip's model).
        static void AddHangarSceneParts(Transform uiRoot)
        {
            SetField(AddGameComponent(uiRoot.gameObject, "ScreenHelper"), "UISize", new Vector2(1920, 1080));
            YooAsset.AssetProvider.Register("ui_prefab_MainPage_ScrollTip_EGP", YooAsset.YooAssets.LoadAssetSync<GameObject>("ui_prefab_MainPage_ScrollTip_Model").AssetObject);
        }

        // What the hangar's page prefabs hold beyond their serialized fields: the plane info's scrolled content sizes
        // itself to its rows (the page turns its ContentSizeFitter off and on to lay them out again); the plane score
        // tip rolls its score up in a text bound to "Score"; the special-plane draw's wheel steps slower toward its
        // result and its landing twinkles, by the curves the prefab serializes.
        static void CompleteHangarPrefab(string location, GameObject prefab)
        {
            if (location == "ui_prefab_PopPage_PlaneInfo")
                foreach (var scroll in prefab.GetComponentsInChildren<UnityEngine.UI.ScrollRect>(true)) scroll.content.gameObject.AddComponent<UnityEngine.UI.ContentSizeFitter>();
            if (location == "ui_prefab_EggPlane_Draw")
                foreach (var curve in new[] { "curve", "twinkleCurve" }) SetField(prefab.GetComponent<EggPlane_Draw>(), curve, AnimationCurve.Linear(0, 0, 1, 1));
            if (location == "ui_prefab_PlaneScoreUpdateTip")
            {
                var roll = Child(prefab.transform, "ScoreRoll");
                roll.SetActive(false);
                roll.AddComponent<UnityEngine.UI.Text>();
                ((UIBindingExtend.UGUIRollTextBinding)roll.AddComponent(typeof(UIBindingExtend.UGUIRollTextBinding))).Path = "Score";
                roll.SetActive(true);
            }
        }


        // A job's step waits at most this many frames for what it waits for; then the job gives up, says so, and the run
        // ends (StoppedAfterFrames) in place of waiting for the frame limit on a page the job can't leave.
        const int HangarStepFrames = 600;
        static int _hangarStep = -1, _hangarStepFrame;
        static bool HangarStalled(string job)
        {
            if (_hangarStep != JobStep) { _hangarStep = JobStep; _hangarStepFrame = EngineLoop.FrameCount; return false; }
            if (EngineLoop.FrameCount - _hangarStepFrame < HangarStepFrames || PendingTaps.Count > 0) return false;
            Say(JobGaveUp = $"job {job} waited {HangarStepFrames} frames at step {JobStep} and gives up");
            _hangarStep = -1;
            return true;
        }

        // The player's finger lifted off a blank part of the screen: the event system drops its selection, and a shown
        // bubble closes (BubbleManager watches the touches).
        static readonly System.Collections.Generic.Queue<Action> HangarFinger = new System.Collections.Generic.Queue<Action>();
        static void TapBlank()
        {
            EventSystem.current.SetSelectedGameObject(null);
            var at = new Vector2(40, 40);
            Input.SetTouches(new Touch { fingerId = 3, position = at, phase = TouchPhase.Began });
            HangarFinger.Enqueue(() => Input.SetTouches(new Touch { fingerId = 3, position = at, phase = TouchPhase.Ended }));
            HangarFinger.Enqueue(() => Input.SetTouches());
        }

        // The main page's tips: the experience bar's, the medal's and the maintenance notice's bubbles, each closed by a
        // tap on a blank part of the screen.
        static bool TipsJob(Component main)
        {
            if (HangarFinger.Count > 0) { HangarFinger.Dequeue()(); return false; }
            if (HangarStalled("tips")) return true;
            switch (JobStep)
            {
                case 0 when main != null:
                    Say("the player taps the experience tip on MainPage");
                    Tap(main, "OnTapExpTip");
                    break;
                case 1 when ShownPage("VelviVo.ExpBubble") is ExpBubble exp:
                    Say($"ExpBubble shows \"{exp.Title}\" \"{exp.Msg}\" with {exp.ItemList.Count} row(s); the player taps the medal tip on MainPage");
                    Tap(main, "OnTapTipMedal");
                    break;
                case 2 when ShownPage("VelviVo.GeneralBubble") is Component general:
                    Say($"GeneralBubble shows \"{Value(general, "Title")}\" \"{Value(general, "Msg")}\"; the player taps the maintenance tip on MainPage");
                    Tap(main, "OnTapMaintain");
                    break;
                case 3 when ShownPage("VelviVo.MaintainBubble") is MaintainBubble maintain:
                    Say($"MaintainBubble shows \"{maintain.Msg}\"; the player taps a blank part of the screen");
                    TapBlank();
                    break;
                case 4 when main != null && BubbleManager.Inst.CurrentBubble == null:
                    Say("the bubble is closed; back on MainPage");
                    return true;
                default: return false;
            }
            JobStep++;
            return false;
        }

        // The plane on the main page picked by its dot in its category (the category's tab tapped first); true once shown.
        static int _pickFrame = -100;
        static bool PickPlane(MainPage main, string plane)
        {
            if (main.CurrentPlane == plane) return true;
            if (EngineLoop.FrameCount - _pickFrame < 30) return false;
            _pickFrame = EngineLoop.FrameCount;
            var category = Dravinix.CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(plane);
            if (main.CurCategoryIndex != (int)category)
            {
                for (int i = 0; i < main.PlaneCategoryList.Count; i++)
                    if (main.PlaneCategoryList.GetItem(i).category == category)
                    {
                        Say($"the player taps the {category} tab on MainPage");
                        main.PlaneCategoryList.GetItem(i).Click();
                        return false;
                    }
                Say($"MainPage has no {category} tab");
                return false;
            }
            var index = main.CurrentCategoryPlanes.IndexOf(plane);
            if (index < 0 || index >= main.PageIdxDots.Count) return false;
            Say($"the player taps dot {index + 1} of {main.PageIdxDots.Count} on MainPage for {plane}");
            main.PageIdxDots.GetItem(index).Click();
            return false;
        }

        static string PlaneLine(MainPage main) =>
            $"MainPage shows {main.CurrentPlane} \"{main.CurrentPlaneName}\" {main.CurPlaneClass} {main.CurPlaneScore} state {(PlaneState)main.CurPlaneState} cost {main.CostVal} {Economy(main)}";

        // A plane of the player's own: the one shown, or else the base plane.
        static string OwnedPlane(MainPage page) =>
            Dravinix.ProfileMgr.PlaneProfile.IsPlaneOwned(page.CurrentPlane) ? page.CurrentPlane : Dravinix.PlaneProfile.BasePlaneName;

        // The plane the player flies, turned back to after a job that shows another.
        static string _homePlane;

        // A locked plane's notice: the player picks the plane the medals have not unlocked yet and taps its lock.
        static bool LockedJob(Component main)
        {
            if (HangarStalled("locked")) return true;
            var page = main as MainPage;
            var plane = TypedOr("plane", "C03");
            switch (JobStep)
            {
                case 0 when page != null && (_homePlane ??= page.CurrentPlane) != null && PickPlane(page, plane):
                    Say(PlaneLine(page) + $", \"{page.PlaneLockCondition}\"; the player taps the lock");
                    Tap(main, "ShowPlaneLockedPage");
                    break;
                // The notice has one button, the centre one (the right one, hidden, keeps the last two-button dialog's action).
                case 1 when ShownPage("VelviVo.DialogPage") is Component dialog:
                    Say("the player taps OK on DialogPage");
                    Tap(dialog, "OnTapCenterBtn");
                    break;
                case 2 when page != null && ShownPage("VelviVo.DialogPage") == null && PickPlane(page, _homePlane):
                    _homePlane = null;
                    Say("back on MainPage, on " + page.CurrentPlane);
                    return true;
                default: return false;
            }
            JobStep++;
            return false;
        }

        // Plane info, then buying a plane the player does not own: the info page of the current plane, closed; the
        // plane picked on the main page, its buy button (the info page), the price paid, the plane owned after.
        static bool PlaneJob(Component main)
        {
            if (HangarStalled("plane")) return true;
            var page = main as MainPage;
            var plane = TypedOr("plane", "C02");
            switch (JobStep)
            {
                case 0 when page != null:
                    Say(PlaneLine(page) + "; the player taps the plane's info");
                    Tap(main, "OnTapPlaneInfo");
                    break;
                case 1 when ShownPage("VelviVo.PopPage_PlaneInfo") is PopPage_PlaneInfo info:
                    Say($"PopPage_PlaneInfo shows {info.PlaneName} state {(PlaneState)info.CurPlaneState} score {info.PlaneScore}, {info.AttrList.Count} attribute row(s), {info.AttrList6.Count} character row(s); the player taps close");
                    Tap(info, "OnTapClose");
                    break;
                case 2 when page != null && ShownPage("VelviVo.PopPage_PlaneInfo") == null && PickPlane(page, plane):
                    Say(PlaneLine(page) + "; the player taps buy");
                    Tap(main, "ShowBuyPlanePage");
                    break;
                case 3 when ShownPage("VelviVo.PopPage_PlaneInfo") is PopPage_PlaneInfo info:
                    Say($"PopPage_PlaneInfo shows {info.PlaneName} state {(PlaneState)info.CurPlaneState} for {info.CostVal} (enough {info.MoneyEnough}); the player taps buy");
                    Tap(info, "OnTapBuy");
                    break;
                case 4 when page != null && ShownPage("VelviVo.PopPage_PlaneInfo") == null:
                    Say($"the plane {plane} is owned: {Dravinix.ProfileMgr.PlaneProfile.IsPlaneOwned(plane)}; " + PlaneLine(page));
                    return true;
                default: return false;
            }
            JobStep++;
            return false;
        }

        // Buying a plane with too little gold: the game shows what is missing and the player closes it; nothing is sent.
        static bool BuyPoorJob(Component main)
        {
            if (HangarStalled("buypoor")) return true;
            var page = main as MainPage;
            var plane = TypedOr("plane", "B02");
            switch (JobStep)
            {
                case 0 when page != null && (_homePlane ??= page.CurrentPlane) != null && PickPlane(page, plane):
                    Say(PlaneLine(page) + "; the player taps buy");
                    Tap(main, "ShowBuyPlanePage");
                    break;
                case 1 when ShownPage("VelviVo.PopPage_PlaneInfo") is PopPage_PlaneInfo info:
                    Say($"PopPage_PlaneInfo shows {info.PlaneName} for {info.CostVal} (enough {info.MoneyEnough}); the player taps buy");
                    Tap(info, "OnTapBuy");
                    break;
                case 2 when ShownPage("VelviVo.PopPage_NeedMoreMoney") is PopPage_NeedMoreMoney more:
                    var lack = "";
                    foreach (var item in more.LackList.Items) lack += $" {item.ResId}:{item.Val}";
                    Say($"PopPage_NeedMoreMoney shows the missing{lack} for {more.NeedDiamond} diamond(s) (the player has {Dravinix.ProfileMgr.GetResAmount("diamond")}); the player taps close");
                    Tap(more, "OnTapClose");
                    break;
                case 3 when ShownPage("VelviVo.PopPage_NeedMoreMoney") == null && ShownPage("VelviVo.PopPage_PlaneInfo") is PopPage_PlaneInfo info:
                    Say($"the plane {plane} is owned: {Dravinix.ProfileMgr.PlaneProfile.IsPlaneOwned(plane)}; the player taps close on PopPage_PlaneInfo");
                    Tap(info, "OnTapClose");
                    break;
                case 4 when page != null && ShownPage("VelviVo.PopPage_PlaneInfo") == null && PickPlane(page, _homePlane):
                    _homePlane = null;
                    Say(PlaneLine(page));
                    return true;
                default: return false;
            }
            JobStep++;
            return false;
        }

        // The alteration page's techs: the current plane's first tech opened and researched one level (the price paid
        // from gold), then the pages closed back to the main page.
        static int _techLevel;
        static bool AlterJob(Component main)
        {
            if (HangarStalled("alter")) return true;
            var plane = Han.Inst.CurrentPlaneCode;
            switch (JobStep)
            {
                // The player researches a plane of their own.
                case 0 when main is MainPage page && PickPlane(page, OwnedPlane(page)):
                    Say(PlaneLine(page) + "; the player taps alteration");
                    Tap(main, "ShowAlterationPage");
                    break;
                case 1 when TechTabShown() is PopPage_TechPage tech && tech.StandardModel.TechItemList.Count > 0:
                    var first = tech.StandardModel.TechItemList.GetItem(0);
                    _techLevel = Dravinix.ProfileMgr.TechProfile.GetTechLevel(plane, 1);
                    Say($"PopPage_TechPage shows {tech.StandardModel.TechItemList.Count} techs of {plane}, the first open {first.IsOpen} at {first.Progress} (can upgrade {first.CanUpgrade}); the player taps it");
                    first.Click();
                    break;
                case 2 when ShownPage("VelviVo.PopPage_TechUpgrade") is PopPage_TechUpgrade upgrade:
                    var cost = "";
                    foreach (var item in upgrade.CostList.Items) cost += $" {item.Icon} {item.Val}";
                    Say($"PopPage_TechUpgrade shows \"{upgrade.Title}\" level {upgrade.LevStatus}, next {upgrade.TechAttr} for{cost}; the player taps upgrade");
                    Tap(upgrade, "OnTapUpgrade");
                    break;
                case 3 when Dravinix.ProfileMgr.TechProfile.GetTechLevel(plane, 1) > _techLevel && ShownPage("VelviVo.PopPage_TechUpgrade") is PopPage_TechUpgrade upgrade:
                    Say($"the tech is at level {Dravinix.ProfileMgr.TechProfile.GetTechLevel(plane, 1)}; PopPage_TechUpgrade shows {upgrade.LevStatus}, gold {Dravinix.ProfileMgr.GetResAmount("gold")}; the player taps close");
                    Tap(upgrade, "OnTapClose");
                    break;
                case 4 when ShownPage("VelviVo.PopPage_TechUpgrade") == null && ShownPage("VelviVo.PopPage_TechPage") is PopPage_TechPage tech && ShownPage("VelviVo.PopPage_Alteration") is PopPage_Alteration alter:
                    var item1 = tech.StandardModel.TechItemList.GetItem(0);
                    Say($"PopPage_TechPage shows the first tech at {item1.Progress}, progress \"{tech.StandardModel.ProgressLabel}\"; the player taps close on PopPage_Alteration");
                    Tap((object)alter.StandardModel, "OnTapClose");
                    break;
                case 5 when main is MainPage page && ShownPage("VelviVo.PopPage_Alteration") == null:
                    Say("back on " + PlaneLine(page));
                    return true;
                default: return false;
            }
            JobStep++;
            return false;
        }

        // The weapons page: the missile tab's weapons listed; the player picks one not active (or the one typed as
        // missile=), buys its ammo on PopPage_BuyWeapon when none is left (the purchase makes it active), else makes it
        // active, and goes back to the main page, which shows the weapon chosen.
        static string _weaponPick;
        static bool WeaponJob(Component main)
        {
            if (HangarStalled("weapon")) return true;
            var weapons = Dravinix.ProfileMgr.WeaponProfile;
            switch (JobStep)
            {
                case 0 when main is MainPage page:
                    Say($"MainPage shows missile {weapons.ActiveMissile}; the player taps the missile");
                    // The button passes the tab's index; as in the engine, an exception in the handler is logged.
                    try { page.ClickWeapon(new object[] { 1 }); }
                    catch (Exception e) { Debug.LogException(e); }
                    break;
                case 1 when ShownPage("VelviVo.Weapon_Missile") is Weapon_Missile missiles && missiles.WeaponList.Count > 0:
                    var list = "";
                    UGUIWeaponItemModel pick = null;
                    var wanted = TypedOr("missile", null);
                    foreach (var item in missiles.WeaponList.Items)
                    {
                        list += $" {item.weaponCode}(ammo {item.Amount}, active {item.IsActive})";
                        if (pick == null && (wanted != null ? item.weaponCode == wanted : !item.IsActive)) pick = item;
                    }
                    _weaponPick = pick?.weaponCode;
                    if (pick == null)
                    {
                        Say($"Main_Weapon shows Weapon_Missile with{list}; the player picks none (no such missile)");
                        JobStep = 5;
                        return false;
                    }
                    if (pick.Amount <= 0 && pick.weaponCode != Dravinix.WeaponPropertyCfgData.FreeMissile)
                    {
                        Say($"Main_Weapon shows Weapon_Missile with{list}; {pick.weaponCode} has no ammo: the player taps buy on it");
                        pick.OnTapBuy();
                        break;
                    }
                    Say($"Main_Weapon shows Weapon_Missile with{list}; the player makes {pick.weaponCode} active");
                    pick.OnTapActiveWeapon();
                    JobStep = 5;
                    return false;
                case 2 when ShownPage("VelviVo.PopPage_BuyWeapon") is PopPage_BuyWeapon buy:
                    Say($"PopPage_BuyWeapon shows \"{buy.Title}\" holding {buy.CurrentAmount}, {buy.PurchaseAmount} for {buy.CostIcon} {buy.CostVal} (enough {buy.MoneyEnough}); the player taps buy");
                    Tap(buy, "OnTapPurchase");
                    break;
                case 3 when ShownPage("VelviVo.PopPage_BuyWeapon") is PopPage_BuyWeapon buy && weapons.GetAmountLeft(_weaponPick) > 0:
                    Say($"{_weaponPick} has {weapons.GetAmountLeft(_weaponPick)} missile(s), the active missile is {weapons.ActiveMissile}, gold {Dravinix.ProfileMgr.GetResAmount("gold")}; PopPage_BuyWeapon shows holding {buy.CurrentAmount}; the player taps close");
                    Tap(buy, "OnTapClose");
                    break;
                case 4 when ShownPage("VelviVo.PopPage_BuyWeapon") == null && ShownPage("VelviVo.Weapon_Missile") is Weapon_Missile missiles:
                    var after = "";
                    foreach (var item in missiles.WeaponList.Items) after += $" {item.weaponCode}(ammo {item.Amount}, active {item.IsActive})";
                    Say($"Weapon_Missile shows{after}");
                    break;
                case 5 when ShownPage("VelviVo.Main_Weapon") is Main_Weapon weapon:
                    Say($"the active missile is {weapons.ActiveMissile}; the player taps back");
                    Tap(weapon, "OnTapBack");
                    break;
                case 6 when main is MainPage page && ShownPage("VelviVo.Main_Weapon") == null:
                    Say($"back on MainPage, missile {weapons.ActiveMissile}");
                    return true;
                default: return false;
            }
            JobStep++;
            return false;
        }
    }
}
