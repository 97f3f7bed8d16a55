/*
 * Turns server reward payloads into RewardContentItem lists and picks the page that shows them.
 * LoadEtcRwd parses JSON and dispatches on its "tag" value to one of several display paths.
 * Unknown tags go to the mail path, which can chain several chest pages one after another.
 * ExtractGeneralRewardItems is the common decoder: it maps each reward key to a type code and item
 * id and drops entries whose amount is below 1. Chest parsing also sends an analytics event chosen
 * by tag. Two static members, _tempChestContent and TempExtraRewards, are overwritten before each
 * chest page opens and exposed to other code through public accessors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VelviVo;
using GA;
using System.Linq;

namespace Dravinix
{
    public static class RewardResponseHandler
    {
        /// <summary>
        /// Set to the extra rewards for one box in the mail flow and reset to null when the last
        /// chained chest page closes.
        /// </summary>
        public static List<RewardContentItem> TempExtraRewards { get; set; }

        /// <summary>
        /// LoadTempChestContent refills this list in place, but the mail flow swaps in a new list.
        /// A reference taken earlier from GetTempChestContent therefore stops tracking it.
        /// </summary>
        private static List<RewardContentItem> _tempChestContent = new List<RewardContentItem>();

        /// <summary>
        /// Clears the shared list first, so a payload that is not a JSON object leaves it empty.
        /// </summary>
        public static void LoadTempChestContent(string jsonContent)
        {
            ParseChestContent(jsonContent, _tempChestContent);
        }

        public static List<RewardContentItem> GetTempChestContent()
        {
            return _tempChestContent;
        }

        /// <summary>
        /// A non-object payload is ignored with nothing shown. A missing or unrecognized tag falls
        /// through to the mail display.
        /// </summary>
        public static void LoadEtcRwd(string jsonContent)
        {
            var dict = MiniJSON.Json.Deserialize(jsonContent) as Dictionary<string, object>;
            if (dict == null)
            {
                return;
            }
            string tag = DataUtil.TryGetString(dict, "tag", "");
            switch (tag)
            {
                case "stg":
                    ReceiveOAStageEtcRwd(dict);
                    break;
                case "fCharge":
                    ReceiveFirstChargeEtcRwd(dict);
                    break;
                case "dailyGift":
                    ReceiveDailyGiftEtcRwd(dict);
                    break;
                case "Champions":
                    DisplayChampionsRwd(dict);
                    break;
                case "LevelRwd":
                    DisplayResponseRwd(dict, "LevelRwd");
                    break;
                default:
                    DisplayMailResponseRwd(dict);
                    break;
            }
        }

        private static void ParseChestContent(string content, List<RewardContentItem> chestContent)
        {
            var dict = MiniJSON.Json.Deserialize(content) as Dictionary<string, object>;
            ParseChestContentWithDic(dict, chestContent);
        }

        private static void ParseChestContentWithDic(Dictionary<string, object> dict, List<RewardContentItem> chestContent)
        {
            chestContent.Clear();
            if (dict != null)
            {
                List<RewardContentItem> items = ExtractGeneralRewardItems(dict);
                chestContent.AddRange(items);

                string tag = DataUtil.TryGetString(dict, "tag", String.Empty);
                string mTag = DataUtil.TryGetString(dict, "@m", String.Empty);
                switch (tag)
                {
                    case "team":
                        GameAnalysis.GA_OpenChest(chestContent, "战队宝箱");
                        break;
                    case "free":
                        GameAnalysis.GA_OpenChest(chestContent, "每日礼物");
                        break;
                    case "score":
                        GameAnalysis.GA_OpenChest(chestContent, "日常任务补给箱");
                        break;
                    case "fight":
                        GameAnalysis.GA_OpenChest(chestContent, "战斗补给箱");
                        break;
                    case "iap":
                        GameAnalysis.GA_OpenChest(chestContent, "商店补给箱");
                        break;
                    case "act":
                        GameAnalysis.GA_OpenChest(chestContent, mTag == "DrGhost" ? "幽灵宝箱" : "赛事宝箱");
                        break;
                    case "sznman":
                        GameAnalysis.GA_SeasonManualReceiveMail();
                        break;
                }
            }
        }

        private static void DisplayMailResponseRwd(Dictionary<string, object> rewardDic)
        {
            if (rewardDic.ContainsKey("@BX"))
            {
                List<RewardContentItem> tempExtraRewards = new List<RewardContentItem>();
                ParseChestContentWithDic(rewardDic, tempExtraRewards);
                // Chest entries are removed from the extras because each box is shown on its own
                // page below.
                tempExtraRewards.RemoveAll(
                    reward => { return reward.k1 == "BX" || reward.k1 == "chest"; });
                Action onCloseAll = null;
                var boxList = (List<object>)rewardDic["@BX"];
                // Reverses the payload's own list in place. Closures are built from the last box
                // backwards, so the final closure opens the first box. Each one runs the
                // previously built closure on close, which makes the pages appear in the original
                // order: for boxes A, B and C, A then B then C.
                boxList.Reverse();
                bool isFirstBox = true;
                // Each element is cast to a string-keyed dictionary, and any other element type
                // throws here.
                foreach (Dictionary<string, object> item in boxList)
                {
                    int id = Convert.ToInt32(item["id"]);
                    var content = item["content"] as Dictionary<string, object>;
                    var tempChestContent = new List<RewardContentItem>();
                    List<RewardContentItem> containedRewards = null;
                    // After reversal the first box handled is the original last one, so the extras
                    // appear together with the final chest page.
                    if (isFirstBox)
                    {
                        isFirstBox = false;
                        containedRewards = tempExtraRewards;
                    }
                    ParseChestContentWithDic(content, tempChestContent);
                    Action onClose = onCloseAll;
                    onCloseAll = () =>
                    {
                        // These statics are assigned right before each chest page opens, so each
                        // page sees its own contents and extras rather than those of the box
                        // before.
                        _tempChestContent = tempChestContent;
                        TempExtraRewards = containedRewards;
                        PageHepler.Workflow_OpenChestReward(id, null, () =>
                        {
                            if (onClose != null)
                            {
                                onClose();
                            }
                            else
                            {
                                // Only the innermost close callback has no successor, so the
                                // extras reference is cleared once every box has been shown.
                                TempExtraRewards = null;
                            }
                        });
                        Messenger.Broadcast("UserProfileUpdate",
                            MessengerMode.REQUIRE_LISTENER);
                    };
                }
                // Starts the chain; nothing opens before this call.
                onCloseAll();
            }
            else
            {
                GeneralDisplayRewardResponse(rewardDic);
            }
        }

        private static void DisplayResponseRwd(Dictionary<string, object> rewardDic, string tag)
        {
            var tempChestContent = new List<RewardContentItem>();
            ParseChestContentWithDic(rewardDic, tempChestContent);
            var mergedContents = new Dictionary<string, RewardContentItem>();
            List<RewardContentItem> extraRewards = new List<RewardContentItem>();
            foreach (RewardContentItem item in tempChestContent)
            {
                // Top-level chest entries are skipped because their contents are added from "@BX"
                // below. Chest entries found inside a box are not skipped.
                if (item.k1 == "chest") continue;
                if (!string.IsNullOrEmpty(item.extraTag))
                {
                    extraRewards.Add(item);
                }
                else
                {
                    string code = item.k1 + "-" + item.k2;
                    if (mergedContents.ContainsKey(code))
                    {
                        mergedContents[code].amount += item.amount;
                    }
                    else
                    {
                        mergedContents.Add(code, item);
                    }
                }
            }
            if (rewardDic.ContainsKey("@BX"))
            {
                foreach (var boxData in (List<object>)rewardDic["@BX"])
                {
                    var data = (Dictionary<string, object>)boxData;
                    var content = data["content"] as Dictionary<string, object>;
                    var chestContent = new List<RewardContentItem>();
                    ParseChestContentWithDic(content, chestContent);
                    foreach (RewardContentItem item in chestContent)
                    {
                        if (!string.IsNullOrEmpty(item.extraTag))
                        {
                            extraRewards.Add(item);
                        }
                        else
                        {
                            string code = item.k1 + "-" + item.k2;
                            if (mergedContents.ContainsKey(code))
                            {
                                mergedContents[code].amount += item.amount;
                            }
                            else
                            {
                                mergedContents.Add(code, item);
                            }
                        }
                    }
                }
            }
            var mergedList = mergedContents.Values.ToList();
            if (extraRewards.Count > 0)
            {
                mergedList.AddRange(extraRewards);
            }
            if (mergedList.Count > 0)
            {
                // Only the tag "mail" selects the balance page. LoadEtcRwd always passes
                // "LevelRwd", so that path shows the include page.
                PageMgr.ShowTipPage(tag.Equals("mail") ? "PopPage_ChestBalance" : "PopPage_ChestInclude",
                    PageParam.Hash("rewardContent", mergedList, "rwdTag", tag));
            }
        }

        private static void ReceiveOAStageEtcRwd(Dictionary<string, object> dic)
        {
            List<RewardContentItem> itemList = ExtractGeneralRewardItems(dic);
            DisplayGeneralRewardContent(itemList);
            GameAnalysis.Reward_Contents(itemList, "赛事阶段奖励");
        }

        private static void ReceiveFirstChargeEtcRwd(Dictionary<string, object> dic)
        {
            // If no "FJ" item is present, an empty plane id is passed to both the focus call and
            // the new-plane page.
            string plane = string.Empty;
            var list = ExtractGeneralRewardItems(dic);
            foreach (RewardContentItem item in list)
            {
                if (item.k1 == "FJ")
                {
                    plane = item.k2;
                    break;
                }
            }

            Han.Inst.FocusPlane(plane);
            Action handle = () =>
            {
                PageHepler.ShowNewPlane(plane);
            };
            PageMgr.ShowTipPage("PopPage_ChestBalance",
                PageParam.Hash("rewardContent", list, "handle", handle, "isFirstPurchase", true));
        }

        /// <summary>
        /// Shown only while the daily-task collection page exists and is visible; otherwise the
        /// reward is dropped with no display. Closing the page clears the daily-task delay flag.
        /// </summary>
        private static void ReceiveDailyGiftEtcRwd(Dictionary<string, object> dic)
        {
            var page = PageMgr.GetExistedPage("DailyTask_TaskCollection")as DailyTask_TaskCollection;
            if (page != null && page.Shown)
            {
                List<RewardContentItem> rewarditemList = ExtractGeneralRewardItems(dic);
                Action handle = () =>
                {
                    StatusManager.Inst.DailyTaskDelayChangeState = false;
                };
                PageMgr.ShowTipPage("PopPage_ChestInclude", PageParam.Hash("rewardContent", rewarditemList, "handle", handle));
            }
        }

        private static void GeneralDisplayRewardResponse(Dictionary<string, object> dic)
        {
            List<RewardContentItem> rewardItemList = ExtractGeneralRewardItems(dic);
            #region 低俗的处理IAP购买兑换券的逻辑
            // A purchase with no decodable items shows a ticket page depending on the "@SMTicket"
            // and "@AMTicket" flags, checked in that order, or nothing at all.
            if (DataUtil.TryGetString(dic, "tag", "") == "PurchaseIAP")
            {
                if (rewardItemList.Count == 0)
                {
                    if (DataUtil.TryGetInt(dic, "@SMTicket", 0) == 1)
                    {
                        TipPage_PurchaseSMSuccess.IsTweening = true;
                        PageMgr.ShowTipPage("TipPage_PurchaseSMSuccess");
                        return;
                    }
                    else if (DataUtil.TryGetInt(dic, "@AMTicket", 0) == 1)
                    {
                        PageMgr.ShowTipPage("PopPage_PurchaseAnniversaryManualSuccess");
                        return;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // 如果是Iap产生的奖励，有一件信息含有新飞机
                    string eqId = TryGetEquipment(rewardItemList);
                    // Without exactly one equipment item the balance page is shown at once. With
                    // exactly one, the equipment confirm page is shown first and the balance page
                    // follows from its close callback.
                    if (string.IsNullOrEmpty(eqId))
                    {
                        PageHepler.Workflow_ShowRewardBalance(rewardItemList);
                        return;
                    }
                    else
                    {
                        DisplayRewardWithEquipmentCreateAnim(eqId, rewardItemList);
                    }
                }
            }
            else
            {
                PageHepler.Workflow_ShowRewardBalance(rewardItemList);
            }
            #endregion
        }

        /// <summary>
        /// Any "LT" item sends the list to the include page instead of the balance workflow.
        /// </summary>
        public static void DisplayGeneralRewardContent(List<RewardContentItem> content)
        {
            if (ContainBp(content))
            {
                PageMgr.ShowTipPage("PopPage_ChestInclude", PageParam.Hash("rewardContent", content));
            }
            else
            {
                PageHepler.Workflow_ShowRewardBalance(content);
            }
        }

        private static void DisplayRewardWithEquipmentCreateAnim(string equipmentId, List<RewardContentItem> rewardContent)
        {
            Action action = () =>
            {
                PageHepler.Workflow_ShowRewardBalance(rewardContent);
            };
            // The balance callback goes to the confirm page whether or not the returned page has
            // the expected type. Only the model refresh is skipped when it doesn't.
            var popPage = PageMgr.ShowPopPage("PopPage_CreateEquipConfirmPage",
                PageParam.Hash("onCloseCallback", action, "title", "MarketBuyEquip")) as PopPage_CreateEquipConfirmPage;
            if (popPage != null)
            {
                popPage.StandardModel.Refresh(equipmentId);
            }
        }

        /// <summary>
        /// Returns an id only if exactly one "E" item exists; none or two or more give an empty
        /// string.
        /// </summary>
        private static string TryGetEquipment(List<RewardContentItem> items)
        {
            if (items == null || items.Count < 1)
            {
                return string.Empty;
            }
            List<string> eqComponets = new List<string>();
            foreach (RewardContentItem item in items)
            {
                if (item.k1 == "E")
                {
                    eqComponets.Add(item.k2);
                }
            }
            if (eqComponets.Count != 1)
            {
                return string.Empty;
            }
            return eqComponets[0];
        }

        private static bool ContainBp(List<RewardContentItem> items)
        {
            if (items == null || items.Count < 1)
            {
                return false;
            }
            foreach (RewardContentItem item in items)
            {
                if (item.k1 == "LT")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keys equal to "tag" or starting with "@" carry metadata and are skipped. Each value goes
        /// through ToString, so a null value throws. A value that does not parse as an int gets
        /// amount 0 and is removed at the end.
        /// </summary>
        public static List<RewardContentItem> ExtractGeneralRewardItems(Dictionary<string, object> dic)
        {
            List<RewardContentItem> itemList = new List<RewardContentItem>();
            if (dic == null)
            {
                return itemList;
            }
            foreach (var keyValuePair in dic)
            {
                string key = keyValuePair.Key;
                if (key == "tag" || key.StartsWith("@"))
                {
                    continue;
                }
                int amount;
                // The return value of TryParse is ignored because a failed parse leaves amount at
                // 0, which the final filter removes.
                int.TryParse(keyValuePair.Value.ToString(), out amount);
                RewardContentItem rewardItem = null;
                switch (key)
                {
                    case "JB":
                    case "gold":
                        rewardItem = new RewardContentItem("R", "gold", amount);
                        break;
                    case "R-ZS":
                    case "ZS":
                    case "diamond":
                        rewardItem = new RewardContentItem("R", "diamond", amount);
                        break;
                    case "exp":
                        rewardItem = new RewardContentItem("R", "exp", amount);
                        break;
                    case "XP":
                    case "T1":
                        rewardItem = new RewardContentItem("R", "T1", amount);
                        break;
                    case "A1":
                    case "A2":
                    case "A3":
                    case "B1":
                    case "B2":
                    case "B3":
                    case "C1":
                    case "C2":
                    case "C3":
                    case "D1":
                    case "D2":
                    case "D3":
                        rewardItem = new RewardContentItem("LJ", key, amount);
                        break;
                    case "P1":
                    case "P2":
                    case "P3":
                    case "P4":
                    case "P5":
                    case "P6":
                        rewardItem = new RewardContentItem("MK", key, amount);
                        break;
                    case "F_Medal":
                        rewardItem = new RewardContentItem("R", "F_Medal", amount);
                        break;
                    case "CKey":
                        rewardItem = new RewardContentItem("R", "CKey", amount);
                        break;
                    case "AX":
                        rewardItem = new RewardContentItem("R", "AX", amount);
                        break;
                    case "CJJB":
                        rewardItem = new RewardContentItem("R", "CJJB", amount);
                        break;
                    case "ChallengeMissionScore":
                    case "ARMedal":
                        rewardItem = new RewardContentItem("R", key, amount);
                        break;
                    case "anniversaryExp":
                        rewardItem = new RewardContentItem("R", "994", amount);
                        break;
                    default:
                        // Prefixed keys keep only the text after the prefix. The forms that use
                        // Split('_')[1] keep just the second segment, so "FJ_a_b" yields "a".
                        if (key.StartsWith("BP_"))
                        {
                            rewardItem = new RewardContentItem("LT", key.Split('_')[1], amount);
                        }
                        else if (key.StartsWith("ExBp_"))
                        {
                            rewardItem = new RewardContentItem("LT", key.Split('_')[1], amount, "ExBp");
                        }
                        else if (key.StartsWith("ExRes_"))
                        {
                            rewardItem = new RewardContentItem("R", key.Substring(6), amount, "ExRes");
                        }
                        else if (key.StartsWith("W_"))
                        {
                            string keyLater = key.Split('_')[1];
                            // Splits "W_" keys by their id: "W_C5" becomes a "JP" item, while any
                            // id not starting with C, such as "W_7", becomes "DD".
                            rewardItem = new RewardContentItem(keyLater.StartsWith("C") ? "JP" : "DD", keyLater, amount);
                        }
                        else if (key.StartsWith("FJ_"))
                        {
                            string type = key.Split('_')[1];
                            rewardItem = new RewardContentItem("FJ", type, amount);
                        }
                        else if (key.StartsWith("ExFJ_"))  // extra, name begin with 'ExFJ'
                        {
                            string type = key.Split('_')[1];
                            rewardItem = new RewardContentItem("FJ", type, amount, "ExFJ");
                        }
                        else if (key.StartsWith("ExBZ_"))  // extra, name begin with 'ExBZ'
                        {
                            string type = key.Split('_')[1];
                            rewardItem = new RewardContentItem("BZ", type, amount, "ExBZ");
                        }
                        else if (key.StartsWith("EQP_"))
                        {
                            string type = key.Substring(4);
                            rewardItem = new RewardContentItem("E", type, amount);
                        }
                        else if (key.StartsWith("_R"))
                        {
                            // Substring(3) skips the "_R" prefix plus one more character.
                            rewardItem = new RewardContentItem("_R", key.Substring(3), amount);
                        }
                        else if (key.StartsWith("VIP_"))
                        {
                            string[] vipSplit = key.Split('_');
                            rewardItem = new RewardContentItem("VIP", vipSplit[1], amount);
                        }
                        else if (key.StartsWith("BX_"))
                        {
                            string[] BXSplit = key.Split('_');
                            rewardItem = new RewardContentItem("chest", BXSplit[1], amount);
                        }
                        else if (key.StartsWith("LTZHK_"))
                        {
                            rewardItem = new RewardContentItem("R", key, amount);
                        }
                        else if (key.StartsWith("LTJZ_"))
                        {
                            rewardItem = new RewardContentItem("R", key, amount);
                        }
                        else if (key.StartsWith("AV_"))
                        {
                            string[] chipSplit = key.Split('_');
                            rewardItem = new RewardContentItem("AV", chipSplit[1], amount);
                        }
                        else if (key.StartsWith("JB-"))
                        {
                            // The whole key becomes the type code with an empty id and a fixed
                            // amount of 1, so the parsed value is not used.
                            rewardItem = new RewardContentItem(key, "", 1);
                        }
                        else if (key.StartsWith("BQ-"))
                        {
                            rewardItem = new RewardContentItem("BQ", key.Substring(3), amount);
                        }
                        else
                        {
                            // Any key not matched above still produces an item, built from the
                            // single text "key:amount".
                            rewardItem = new RewardContentItem(string.Format("{0}:{1}", key, amount));
                        }
                        break;
                }
                if (rewardItem != null)
                {
                    itemList.Add(rewardItem);
                }
            }
            RemoveEmptyAmountItem(itemList);
            return itemList;
        }

        /// <summary>
        /// Removes items in place with amount below 1. The index only advances when nothing was
        /// removed, so adjacent zero entries are all dropped.
        /// </summary>
        private static void RemoveEmptyAmountItem(List<RewardContentItem> itemList)
        {
            if (itemList == null)
            {
                return;
            }
            int i = 0;
            while (i < itemList.Count)
            {
                if (itemList[i].amount < 1)
                {
                    itemList.RemoveAt(i);
                    continue;
                }
                i++;
            }
        }

        /// <summary>
        /// Champions rewards go straight to the balance workflow, with no "LT" check and no
        /// analytics event.
        /// </summary>
        private static void DisplayChampionsRwd(Dictionary<string, object> dict)
        {
            List<RewardContentItem> itemList = ExtractGeneralRewardItems(dict);
            PageHepler.Workflow_ShowRewardBalance(itemList);
        }

    }
}
