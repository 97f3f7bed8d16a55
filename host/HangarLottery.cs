// The hangar's equipment lottery job the host plays by name: from the main page's activities, the equipment lottery drawn
// once and its piece shown.
using System;
using UnityEngine;
using VelviVo;

namespace Host
{
    public static partial class Program
    {
        // The equipment lottery: the player opens the activities, taps the equipment lottery, draws once (going on without
        // a wish when asked), sees the piece drawn and its reward page, and closes back to the main page.
        static int _lotteryTap;
        static bool LotteryJob(Component main)
        {
            if (HangarStalled("lottery")) return true;
            switch (JobStep)
            {
                case 0 when main is MainPage page:
                    Say($"MainPage shows {Economy(page)}, {EquipLine()}; the player taps the activities");
                    Tap(main, "OnTapOA");
                    break;
                case 1 when ShownPage("VelviVo.OA_Activity") is OA_Activity tab && tab.BtnList.Count > 0:
                    ActivityBtnModel lottery = null;
                    var list = "";
                    foreach (var act in tab.BtnList.Items)
                    {
                        list += $" {act.actType}";
                        // If several entries are EquipLottery, the last one listed is the one
                        // tapped.
                        if (act.actType == Dravinix.ActivityType.EquipLottery) lottery = act;
                    }
                    Say($"OA_Activity lists{list}; the player taps {(lottery == null ? "no equipment lottery (none listed)" : $"EquipLottery \"{lottery.Title}\"")}");
                    // With no lottery listed, the job goes straight to closing the activities
                    // (step 8).
                    if (lottery == null) { JobStep = 8; return false; }
                    Tap((object)lottery, "ClickItem");
                    break;
                case 2 when ShownPage("VelviVo.Activity_EquipLottery") is Activity_EquipLottery draw:
                    Say($"Activity_EquipLottery shows \"{draw.Time}\", once for {draw.OnceCost} diamond(s), five for {draw.MoreCost}, wish {draw.HasWish}, progress {draw.ProgressNum}; the player taps draw once");
                    Tap(draw, "OnTapOnce");
                    break;
                case 3 when ShownPage("VelviVo.DialogPage") is Component dialog:
                    Say($"DialogPage shows \"{Value(dialog, "Message")}\"; the player taps go on");
                    Tap(dialog, "OnTapRightBtn");
                    break;
                case 4 when ShownPage("VelviVo.PopPage_BatchCreateEquipConfirmPage") is PopPage_BatchCreateEquipConfirmPage made && !made.IsBuy && !string.IsNullOrEmpty(made.Name):
                    var attr = made.AttrItemList.Count > 0 ? made.AttrItemList.GetItem(0) : null;
                    Say($"PopPage_BatchCreateEquipConfirmPage shows the piece drawn: \"{made.Name}\" icon {made.Icon}, {Value(attr, "Name")} {Value(attr, "Value")}; {EquipLine()}, diamond {Dravinix.ProfileMgr.GetResAmount("diamond")}; the player taps close");
                    Tap(made, "OnTapClose");
                    break;
                // The reward page takes a tap once it has shown its rewards: the player taps again a second later.
                case 5 when ShownPage("VelviVo.PopPage_BatchCreateEquipConfirmPage") == null && ShownPage("VelviVo.PopPage_ChestBalance") is PopPage_ChestBalance balance
                            && EngineLoop.FrameCount - _lotteryTap >= 30:
                    Say($"PopPage_ChestBalance shows {balance.BalanceList.Count} reward(s); the player taps close");
                    // Close is tapped again every 30 frames until the reward page is gone.
                    _lotteryTap = EngineLoop.FrameCount;
                    Tap(balance, "OnTapClose");
                    return false;
                // With both pages gone, step 6 runs in this same call rather than waiting a call.
                case 5 when ShownPage("VelviVo.PopPage_BatchCreateEquipConfirmPage") == null && ShownPage("VelviVo.PopPage_ChestBalance") == null:
                    JobStep++;
                    return LotteryJob(main);
                case 6 when ShownPage("VelviVo.PopPage_ChestBalance") == null && ShownPage("VelviVo.Activity_EquipLottery") is Activity_EquipLottery draw:
                    Say($"Activity_EquipLottery shows once for {draw.OnceCost}, the lottery's record holds {Dravinix.ProfileMgr.EquipLotteryProfile.recordList.Count} draw(s); the player closes the activities");
                    // Step 8 comes next; there is no step 7.
                    JobStep = 8;
                    return false;
                case 8 when ShownPage("VelviVo.PopPage_OA") is Component oa:
                    Tap(oa, "OnTapClose");
                    break;
                case 9 when main is MainPage page && ShownPage("VelviVo.PopPage_OA") == null:
                    Say($"back on MainPage, {Economy(page)}");
                    return true;
                default: return false;
            }
            JobStep++;
            return false;
        }
    }
}
