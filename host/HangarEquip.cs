// The hangar's equipment job the host plays by name: on the alteration page's lab, a piece created, installed on the
// plane and strengthened.
using System;
using UnityEngine;
using VelviVo;

namespace Host
{
    public static partial class Program
    {
        /// <summary>
        /// The spare count, the current plane's active equipment and the gold, as one line for the
        /// job's reports.
        /// </summary>
        static string EquipLine() =>
            $"spare {Dravinix.ProfileMgr.EquipProfile.GetSpareEquipmentNum()}, on {Han.Inst.CurrentPlaneCode} [{string.Join(",", Dravinix.ProfileMgr.EquipProfile.GetAllActiveEquipments(Han.Inst.CurrentPlaneCode))}], gold {Dravinix.ProfileMgr.GetResAmount("gold")}";

        // The lab of the alteration page: the armour tab's first piece created (its price paid), the install tab's spare
        // piece installed on the plane shown (or the next of the player's planes it fits), then strengthened; the pages
        // closed back to the main page.
        static string _equipFirstPlane;
        /// <summary>
        /// This is the frame of the last tab or plane switch. The fallback case 6 waits 15 frames
        /// after it before judging the install list.
        /// </summary>
        static int _equipSwitchFrame;
        static bool EquipJob(Component main)
        {
            if (HangarStalled("equip")) return true;
            // A case runs only when its page shows. Otherwise default returns false and JobStep
            // stays, while a break moves it on by one.
            switch (JobStep)
            {
                // The player's own plane: the one shown, or else the base plane.
                case 0 when main is MainPage page && PickPlane(page, Dravinix.ProfileMgr.PlaneProfile.IsPlaneOwned(page.CurrentPlane) ? page.CurrentPlane : Dravinix.PlaneProfile.BasePlaneName):
                    Say(PlaneLine(page) + $", {EquipLine()}; the player taps alteration");
                    Tap(main, "ShowAlterationPage");
                    break;
                case 1 when ShownPage("VelviVo.PopPage_Alteration") is PopPage_Alteration alter && ShownPage("VelviVo.PopPage_TechPage") != null:
                    Say("the player taps the lab tab on PopPage_Alteration");
                    alter.StandardModel.ClickButton(3);
                    break;
                case 2 when ShownPage("VelviVo.Equipment_Create") is Equipment_Create create && create.ItemList.Count > 0:
                    var list = "";
                    foreach (var item in create.ItemList.Items) list += $" \"{item.EquipmentLevel}\" {item.equipmentType} {item.equipmentRarity} for {item.EquipmentPriceIcon} {item.EquipmentPriceValue};";
                    Say($"Equipment_Create shows{list} the player taps the first");
                    create.ItemList.GetItem(0).OnTapCreateEquipItem();
                    break;
                // The same page serves two steps: IsBuy true is the create confirmation, and false
                // is the piece made.
                case 3 when ShownPage("VelviVo.PopPage_BatchCreateEquipConfirmPage") is PopPage_BatchCreateEquipConfirmPage confirm && confirm.IsBuy:
                    Say($"PopPage_BatchCreateEquipConfirmPage shows \"{confirm.Title}\" x{confirm.ChuckNum} for {confirm.CostIcon} {confirm.CostValue} (enough {confirm.IsEnough}); the player taps create");
                    Tap(confirm, "OnTapPurchase");
                    break;
                case 4 when ShownPage("VelviVo.PopPage_BatchCreateEquipConfirmPage") is PopPage_BatchCreateEquipConfirmPage made && !made.IsBuy:
                    var attr = made.AttrItemList.Count > 0 ? made.AttrItemList.GetItem(0) : null;
                    Say($"PopPage_BatchCreateEquipConfirmPage shows the piece made: \"{made.Name}\" icon {made.Icon}, {Value(attr, "Name")} {Value(attr, "Value")}; {EquipLine()}; the player taps close");
                    Tap(made, "OnTapClose");
                    break;
                case 5 when ShownPage("VelviVo.PopPage_BatchCreateEquipConfirmPage") == null && ShownPage("VelviVo.PopPage_EquipmentPage") is PopPage_EquipmentPage lab:
                    Say("the player taps the install tab on PopPage_EquipmentPage");
                    // The plane loop is reset so that case 6 records its first plane afresh.
                    _equipFirstPlane = null;
                    _equipSwitchFrame = EngineLoop.FrameCount;
                    lab.StandardModel.ClickButton(2);
                    break;
                // Case labels are tried in order, so a non-empty list installs before the
                // switch-plane case below is considered.
                case 6 when ShownPage("VelviVo.Equipment_Install") is Equipment_Install install && install.ItemList.Count > 0:
                    var spare = install.ItemList.GetItem(0);
                    Say($"Equipment_Install shows {install.PlaneName}: installed \"{install.EquipIdx}\", {install.ItemList.Count} spare piece(s) that fit, the first {spare.EquipIdx}; the player taps install on it");
                    spare.OnTapInstall();
                    break;
                // The install tab lists only the pieces whose nature matches the plane: the player steps through its own
                // planes with the page's arrow until one fits, or, back at the first, closes the pages.
                case 6 when ShownPage("VelviVo.Equipment_Install") is Equipment_Install install && EngineLoop.FrameCount - _equipSwitchFrame >= 15:
                    // Back at the first plane seen means every plane was tried. JobStep 11 skips
                    // install, pay and strengthen, and the return skips the increment.
                    if (_equipFirstPlane == Han.Inst.CurrentPlaneCode)
                    {
                        Say($"no plane of the player's fits the piece: Equipment_Install shows \"{install.ItemType}\" on each; the player taps close on PopPage_Alteration");
                        Tap((object)((PopPage_Alteration)ShownPage("VelviVo.PopPage_Alteration")).StandardModel, "OnTapClose");
                        JobStep = 11;
                        return false;
                    }
                    // Only the first plane is recorded, so the loop ends when the arrow comes back
                    // to it.
                    _equipFirstPlane ??= Han.Inst.CurrentPlaneCode;
                    _equipSwitchFrame = EngineLoop.FrameCount;
                    Say($"Equipment_Install shows {install.PlaneName}: \"{install.ItemType}\"; the player switches to its next plane");
                    // The 15-frame wait is reset above, so the next plane's list can load before
                    // this case judges it again.
                    TapWithArgument(install, "SwitchPlane", 1);
                    return false;
                case 7 when ShownPage("VelviVo.PayConfirmPage") is PayConfirmPage pay:
                    Say($"PayConfirmPage shows \"{pay.Title}\" \"{pay.Message}\" for {pay.CostIcon} {pay.CostValue}; the player taps confirm");
                    Tap(pay, "OnTapRightBtn");
                    break;
                // A non-empty EquipIdx means a piece is now installed.
                case 8 when ShownPage("VelviVo.PayConfirmPage") == null && ShownPage("VelviVo.Equipment_Install") is Equipment_Install install && !string.IsNullOrEmpty(install.EquipIdx):
                    Say($"Equipment_Install shows installed \"{install.EquipmentName}\" {install.EquipAttr}, score {install.PlaneScore}, \"{install.StrengthenStatus}\"; {EquipLine()}; the player taps strengthen");
                    Tap(install, "OnTapStrengthen");
                    break;
                case 9 when ShownPage("VelviVo.PopPage_Strengthen") is PopPage_Strengthen strengthen:
                    Say($"PopPage_Strengthen shows \"{strengthen.Title}\" \"{strengthen.Msg}\" for {strengthen.CostIcon} {strengthen.CostVal} (enough {strengthen.MoneyEnough}); the player taps OK");
                    Tap(strengthen, "OnTapOk");
                    break;
                case 10 when ShownPage("VelviVo.PopPage_Strengthen") == null && ShownPage("VelviVo.Equipment_Install") is Equipment_Install install && install.IsStrengthening
                             && ShownPage("VelviVo.PopPage_Alteration") is PopPage_Alteration alter:
                    Say($"Equipment_Install shows \"{install.StrengthenStatus}\" {install.StrengthenTimLeftHint} {install.StrengthenTimLeftValue}, {install.EquipAttr}; gold {Dravinix.ProfileMgr.GetResAmount("gold")}; the player taps close on PopPage_Alteration");
                    Tap((object)alter.StandardModel, "OnTapClose");
                    break;
                case 11 when main is MainPage page && ShownPage("VelviVo.PopPage_Alteration") == null:
                    Say("back on " + PlaneLine(page) + ", " + EquipLine());
                    return true;
                default: return false;
            }
            // Only a case that breaks reaches this point. Jumps to 11 and the switch-plane case
            // return early instead.
            JobStep++;
            return false;
        }
    }
}
