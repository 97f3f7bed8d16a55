// The hangar's plane characters job the host plays by name: on the alteration page's tech tab, a character slot of the
// plane activated, a character researched for it and kept.
using System;
using System.Reflection;
using UnityEngine;
using VelviVo;

namespace Host
{
    public static partial class Program
    {
        static string CharSlots(PopPage_TechPage tech)
        {
            var slots = "";
            for (int i = 0; i < tech.StandardModel.PlaneCharList.Count; i++) slots += $" {i}:{(Dravinix.CharacterSlotState)tech.StandardModel.PlaneCharList.GetItem(i).CharState}";
            return slots;
        }

        // The alteration page's tech tab; the page opens on the tab it showed last, so the player taps the tech tab when
        // another shows.
        static int _techTabFrame = -100;
        static PopPage_TechPage TechTabShown()
        {
            if (ShownPage("VelviVo.PopPage_TechPage") is PopPage_TechPage tech) return tech;
            if (ShownPage("VelviVo.PopPage_Alteration") is PopPage_Alteration alter && EngineLoop.FrameCount - _techTabFrame > 30)
            {
                _techTabFrame = EngineLoop.FrameCount;
                Say("the player taps the tech tab on PopPage_Alteration");
                alter.StandardModel.ClickButton(1);
            }
            return null;
        }

        // The character page's item for the slot's character (0) or the one researched (1), as a line.
        static string CharItemLine(PopPage_PlaneCharDev dev, int index)
        {
            var item = (PlaneCharDevItem)typeof(PopPage_PlaneCharDev).GetField(index == 0 ? "CurCharItem" : "NewCharItem", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dev);
            return item.Active ? $"{item.CharFullTypeId} \"{item.CharName}\" level {item.Level} \"{item.CharAttrDes}\"" : "none";
        }

        // The plane characters: on the tech tab the player taps the first slot past the plane's own character, activates it
        // (its price paid), taps it again, researches a character for it and keeps the one found; then back to the main page.
        static int CharSlot => int.TryParse(TypedOr("slot", "1"), out var slot) ? slot : 1;
        static bool CharJob(Component main)
        {
            if (HangarStalled("char")) return true;
            var plane = Han.Inst.CurrentPlaneCode;
            switch (JobStep)
            {
                case 0 when main is MainPage page && PickPlane(page, OwnedPlane(page)):
                    Say(PlaneLine(page) + "; the player taps alteration");
                    Tap(main, "ShowAlterationPage");
                    break;
                case 1 when TechTabShown() is PopPage_TechPage tech && tech.StandardModel.PlaneCharList.Count > CharSlot:
                    Say($"PopPage_TechPage shows {plane}'s character slots{CharSlots(tech)}; the player taps slot {CharSlot}");
                    tech.StandardModel.PlaneCharList.GetItem(CharSlot).Click();
                    break;
                case 2 when ShownPage("VelviVo.PopPage_ActivatePlaneChar") is PopPage_ActivatePlaneChar activate:
                    Say($"PopPage_ActivatePlaneChar shows \"{activate.Title}\" for gold {activate.RequireCoin} (enough {activate.CoinEnough}), chips {activate.RequireChip}; the player taps activate");
                    Tap(activate, "OnTapActivate");
                    break;
                case 3 when ShownPage("VelviVo.PopPage_ActivatePlaneChar") == null && Dravinix.ProfileMgr.PlaneCharacterProfile.IsSloatActive(plane, CharSlot)
                            && ShownPage("VelviVo.PopPage_TechPage") is PopPage_TechPage tech && tech.StandardModel.PlaneCharList.GetItem(CharSlot).CharState == (int)Dravinix.CharacterSlotState.Activated:
                    Say($"slot {CharSlot} is open; PopPage_TechPage shows slots{CharSlots(tech)}, gold {Dravinix.ProfileMgr.GetResAmount("gold")}; the player taps slot {CharSlot}");
                    tech.StandardModel.PlaneCharList.GetItem(CharSlot).Click();
                    break;
                case 4 when ShownPage("VelviVo.PopPage_PlaneCharDev") is PopPage_PlaneCharDev dev:
                    Say($"PopPage_PlaneCharDev shows \"{dev.Title}\" holding {CharItemLine(dev, 0)}, \"{dev.Tips}\", {dev.ResearchBtnText} for gold {dev.CoinRequire}; the player taps it");
                    Tap(dev, "OnTapDevelopment");
                    break;
                case 5 when ShownPage("VelviVo.PopPage_PlaneCharDev") is PopPage_PlaneCharDev dev && Dravinix.ProfileMgr.PlaneCharacterProfile.GetPlaneNewSloatChar(plane, CharSlot) != null:
                    Say($"PopPage_PlaneCharDev shows the character found: {CharItemLine(dev, 1)} (replace {dev.CanReplace}), gold {Dravinix.ProfileMgr.GetResAmount("gold")}; the player taps replace");
                    Tap(dev, "OnTapReplace");
                    break;
                case 6 when ShownPage("VelviVo.PopPage_PlaneCharDev") is PopPage_PlaneCharDev dev && Dravinix.ProfileMgr.PlaneCharacterProfile.GetPlaneNewSloatChar(plane, CharSlot) == null
                            && Dravinix.ProfileMgr.PlaneCharacterProfile.GetPlaneSloatChar(plane, CharSlot)?.SlotState == Dravinix.CharacterSlotState.Developmented:
                    Say($"slot {CharSlot} holds {Dravinix.ProfileMgr.PlaneCharacterProfile.GetPlaneSloatChar(plane, CharSlot).CharFullTypeId}; PopPage_PlaneCharDev shows {CharItemLine(dev, 0)}, {dev.ResearchBtnText}; the player taps close");
                    Tap(dev, "OnTapClose");
                    break;
                case 7 when ShownPage("VelviVo.PopPage_PlaneCharDev") == null && ShownPage("VelviVo.PopPage_TechPage") is PopPage_TechPage tech && ShownPage("VelviVo.PopPage_Alteration") is PopPage_Alteration alter:
                    Say($"PopPage_TechPage shows slots{CharSlots(tech)}; the player taps close on PopPage_Alteration");
                    Tap((object)alter.StandardModel, "OnTapClose");
                    break;
                case 8 when main is MainPage page && ShownPage("VelviVo.PopPage_Alteration") == null:
                    Say("back on " + PlaneLine(page));
                    return true;
                default: return false;
            }
            JobStep++;
            return false;
        }
    }
}
