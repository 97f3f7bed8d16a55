// The hangar's rented planes the host plays by name: the special-plane event's plane rented on the alteration page's
// tech tab, for the blueprints the event's draw gives.
using System;
using UnityEngine;
using VelviVo;

namespace Host
{
    public static partial class Program
    {
        // The active event's plane (its code) and the plane it is a variant of; null when no event runs.
        static (string egg, string plane)? EventPlane()
        {
            var act = Dravinix.CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            var add = act == null ? null : Dravinix.CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneAttrAdd(act.EggPlaneCode);
            return add == null ? null : (act.EggPlaneCode, add.SuitPlaneCode);
        }

        static string RentLine(string egg) =>
            $"blueprints {Dravinix.ProfileMgr.EggPlaneProfile.BlueprintNum}, renting {egg} {Dravinix.ProfileMgr.EggPlaneProfile.IsRentingEggPlane(egg)} ({Dravinix.ProfileMgr.EggPlaneProfile.GetRentingEggPlaneLeftTime(egg):0} s left), diamond {Dravinix.ProfileMgr.GetResAmount("diamond")}";

        static string EggTabLine(PopPage_TechPage tech) =>
            $"\"{tech.StandardModel.PlaneName}\" score {tech.StandardModel.PlaneScore}, \"{tech.StandardModel.EggActName}\" {tech.StandardModel.EggActTime}, rent state {tech.StandardModel.EggPlaneState}, owner {tech.StandardModel.IsOwner}, \"{tech.StandardModel.EggPlaneTime}\"";

        // The first steps of both jobs: the event's plane picked on the main page, the alteration page's tech tab, its
        // variant's tab, the rent button. Returns true once the rent button is tapped.
        static bool TapRentOnTechTab(Component main)
        {
            var plane = EventPlane();
            switch (JobStep)
            {
                case 0 when main is MainPage page && plane == null:
                    Say("no special-plane event runs; nothing to rent");
                    JobStep = 99;
                    return false;
                case 0 when main is MainPage page && PickPlane(page, plane.Value.plane):
                    Say(PlaneLine(page) + $", {RentLine(plane.Value.egg)}; the player taps alteration");
                    Tap(main, "ShowAlterationPage");
                    break;
                case 1 when TechTabShown() is PopPage_TechPage tech && tech.StandardModel.IsEggPlane:
                    if (tech.StandardModel.EggIndex == 1) { JobStep++; return TapRentOnTechTab(main); }
                    Say($"PopPage_TechPage shows {tech.StandardModel.PlaneName} with its variant's tab, \"{tech.StandardModel.Tip}\"; the player taps the variant's tab");
                    try { tech.StandardModel.OnTapEggPlaneSwitch(1); }
                    catch (Exception e) { Debug.LogException(e); }
                    break;
                case 2 when TechTabShown() is PopPage_TechPage tech && tech.StandardModel.EggIndex == 1:
                    Say($"PopPage_TechPage shows {EggTabLine(tech)}; the player taps rent");
                    Tap((object)tech.StandardModel, "OnTapRentEggPlane");
                    JobStep++;
                    return true;
                default: return false;
            }
            JobStep++;
            return false;
        }

        // Renting the event's plane: on the tech tab the player taps rent; with no blueprint the game offers the event's
        // draw, where the player draws once (its price in diamonds), sees the blueprint drawn and taps to view the plane;
        // back on the tech tab the player rents it for a day (a blueprint) and goes back to the main page, which shows the
        // rented plane and its time left.
        static int _rentTap;
        static bool RentJob(Component main)
        {
            if (HangarStalled("rent") || JobStep == 99) return true;
            if (JobStep < 3) { TapRentOnTechTab(main); return false; }
            var plane = EventPlane().Value;
            switch (JobStep)
            {
                case 3 when ShownPage("VelviVo.DialogPage") is Component dialog:
                    var title = Value(dialog, "Title");
                    if (Dravinix.ProfileMgr.EggPlaneProfile.BlueprintNum > 0)
                    {
                        Say($"DialogPage shows \"{title}\" \"{Value(dialog, "Message")}\"; the player taps confirm");
                        Tap(dialog, "OnTapRightBtn");
                        JobStep = 9;
                        return false;
                    }
                    Say($"DialogPage shows \"{title}\" \"{Value(dialog, "Message")}\" ({RentLine(plane.egg)}); nothing is sent; the player taps go now");
                    Tap(dialog, "OnTapRightBtn");
                    break;
                case 4 when ShownPage("VelviVo.EggPlane_Draw") is EggPlane_Draw draw:
                    Say($"EggPlanePage shows EggPlane_Draw for \"{draw.PlaneName}\" \"{draw.Time}\", blueprints {draw.CreateNum}, {draw.RewardList.Count} reward(s), once for {draw.OnePrice} diamond(s) (enough {draw.OneEnough}), ten for {draw.TenPrice}; the player taps draw once");
                    _rentTap = 0;
                    Tap(draw, "OnTapOne");
                    break;
                // The reward page takes a tap once it has shown its rewards: the player taps again a second later.
                case 5 when ShownPage("VelviVo.PopPage_ChestBalance") is PopPage_ChestBalance balance && EngineLoop.FrameCount - _rentTap >= 30:
                    Say($"PopPage_ChestBalance shows {balance.BalanceList.Count} reward(s); {RentLine(plane.egg)}; the player taps close");
                    _rentTap = EngineLoop.FrameCount;
                    Tap(balance, "OnTapClose");
                    return false;
                case 5 when _rentTap > 0 && ShownPage("VelviVo.PopPage_ChestBalance") == null:
                    break;
                case 6 when ShownPage("VelviVo.EggPlane_Draw") is EggPlane_Draw draw && draw.BlueprintNum > 0:
                    Say($"EggPlane_Draw shows blueprints {draw.CreateNum}; the player taps to view the plane");
                    Tap(draw, "OnTapViewPlane");
                    break;
                case 7 when TechTabShown() is PopPage_TechPage tech && tech.StandardModel.EggIndex == 1 && ShownPage("VelviVo.EggPlanePage") == null:
                    Say($"PopPage_TechPage shows {EggTabLine(tech)}; the player taps rent");
                    Tap((object)tech.StandardModel, "OnTapRentEggPlane");
                    break;
                case 8 when ShownPage("VelviVo.DialogPage") is Component dialog:
                    Say($"DialogPage shows \"{Value(dialog, "Title")}\" \"{Value(dialog, "Message")}\"; the player taps confirm");
                    Tap(dialog, "OnTapRightBtn");
                    break;
                // The tech tab counts the rental's time down each second.
                case 9 when Dravinix.ProfileMgr.EggPlaneProfile.IsRentingEggPlane(plane.egg) && ShownPage("VelviVo.DialogPage") == null
                            && ShownPage("VelviVo.PopPage_TechPage") is PopPage_TechPage tech && !string.IsNullOrEmpty(tech.StandardModel.EggPlaneTime)
                            && ShownPage("VelviVo.PopPage_Alteration") is PopPage_Alteration alter:
                    Say($"{plane.egg} is rented: {RentLine(plane.egg)}; PopPage_TechPage shows {EggTabLine(tech)}; the player taps close on PopPage_Alteration");
                    _rentTap = EngineLoop.FrameCount;
                    Tap((object)alter.StandardModel, "OnTapClose");
                    break;
                // Each page closed goes back to the one shown before it: the event's page, then the alteration page again.
                case 10 when main is MainPage page:
                    Say($"back on {PlaneLine(page)}, variant {page.CurrentEggPlane} \"{page.EggActName}\" \"{page.EggPlaneLeftTime}\"");
                    return true;
                case 10 when EngineLoop.FrameCount - _rentTap >= 30 && ShownPage("VelviVo.EggPlanePage") is EggPlanePage eventPage:
                    Say("EggPlanePage shows again; the player taps close");
                    _rentTap = EngineLoop.FrameCount;
                    Tap(eventPage, "OnTapClose");
                    return false;
                case 10 when EngineLoop.FrameCount - _rentTap >= 30 && ShownPage("VelviVo.PopPage_Alteration") is PopPage_Alteration alter:
                    Say("PopPage_Alteration shows again; the player taps close");
                    _rentTap = EngineLoop.FrameCount;
                    Tap((object)alter.StandardModel, "OnTapClose");
                    return false;
                default: return false;
            }
            JobStep++;
            return false;
        }

        // Renting with no blueprint: the game says the blueprints are missing and offers the event's draw; the player
        // cancels, nothing is sent, and goes back to the main page on the plane's own tab, then to the plane they fly.
        // After rent the plane is rented already: its rent offers to prolong the rental, which the player closes and goes back.
        static bool RentPoorJob(Component main)
        {
            if (HangarStalled("rentpoor") || JobStep == 99) return true;
            if (JobStep == 0 && main is MainPage shown) _homePlane ??= shown.CurrentPlane;
            if (JobStep < 3) { TapRentOnTechTab(main); return false; }
            var plane = EventPlane().Value;
            switch (JobStep)
            {
                case 3 when ShownPage("VelviVo.DialogPage") is Component dialog:
                    Say($"DialogPage shows \"{Value(dialog, "Title")}\" \"{Value(dialog, "Message")}\"; the player taps cancel");
                    Tap(dialog, "OnTapLeftBtn");
                    break;
                // A plane rented already (after rent): the tab's rent offers to prolong the rental.
                case 3 when ShownPage("VelviVo.PopPage_RenewEggPlane") is PopPage_RenewEggPlane renew:
                    Say($"{plane.egg} is already rented ({RentLine(plane.egg)}): PopPage_RenewEggPlane offers to prolong it {renew.Time} (can renew {renew.CanRenew}); nothing is sent; the player taps close");
                    Tap(renew, "OnTapClose");
                    break;
                case 4 when ShownPage("VelviVo.DialogPage") == null && ShownPage("VelviVo.PopPage_RenewEggPlane") == null && ShownPage("VelviVo.PopPage_TechPage") is PopPage_TechPage tech:
                    Say($"{RentLine(plane.egg)}; PopPage_TechPage shows {EggTabLine(tech)}; the player taps the plane's own tab");
                    try { tech.StandardModel.OnTapEggPlaneSwitch(0); }
                    catch (Exception e) { Debug.LogException(e); }
                    break;
                case 5 when ShownPage("VelviVo.PopPage_TechPage") is PopPage_TechPage tech && tech.StandardModel.EggIndex == 0 && ShownPage("VelviVo.PopPage_Alteration") is PopPage_Alteration alter:
                    Say($"PopPage_TechPage shows {tech.StandardModel.PlaneName}, \"{tech.StandardModel.Tip}\"; the player taps close on PopPage_Alteration");
                    Tap((object)alter.StandardModel, "OnTapClose");
                    break;
                case 6 when main is MainPage page && ShownPage("VelviVo.PopPage_Alteration") == null:
                    Say("back on " + PlaneLine(page));
                    break;
                case 7 when main is MainPage page && PickPlane(page, _homePlane):
                    _homePlane = null;
                    return true;
                default: return false;
            }
            JobStep++;
            return false;
        }
    }
}
