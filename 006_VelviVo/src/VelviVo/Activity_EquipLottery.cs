/*
 * Shows the equipment lottery activity page and runs its single and five-draw purchases. Refresh
 * reads the wish equipment and draw costs from the profile and the active config item.
 * ProgressRoll turns the wish count into the progress bar and animates the gain since the last
 * snapshot. Draw handlers save the wish and count before buying, then request the draw and open
 * the result popups. getWishEquip carries the "wish obtained" outcome from a draw to the next
 * ProgressRoll, and OnBringIn must run Refresh before ProgressRoll because ProgressRoll reads
 * EquipLotteryCfgItem.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UIBinding;
using Dravinix;
using GA;
using CustomUI;

namespace VelviVo
{
    public class Activity_EquipLottery : AbstractPage
    {
        private readonly Property<string> _privateTimeProperty = new Property<string>();

        [Binding("Activity_EquipLottery", "Time")]
        public string Time
        {
            get { return _privateTimeProperty.GetValue(); }
            set { _privateTimeProperty.SetValue(value); }
        }

        private readonly Property<bool> _privateIsChineseProperty = new Property<bool>();

        [Binding("Activity_EquipLottery", "IsChinese")]
        public bool IsChinese
        {
            get { return _privateIsChineseProperty.GetValue(); }
            set { _privateIsChineseProperty.SetValue(value); }
        }

        /// <summary>
        /// Set by Refresh to the activity active at the trusted client time and null outside one;
        /// ProgressRoll and the reward, draw and select handlers return early on null.
        /// </summary>
        public EquipLotteryCfgItem EquipLotteryCfgItem;

        private readonly Property<bool> _privateHasWishProperty = new Property<bool>();

        [Binding("Activity_EquipLottery", "HasWish")]
        public bool HasWish
        {
            get { return _privateHasWishProperty.GetValue(); }
            set { _privateHasWishProperty.SetValue(value); }
        }

        private readonly Property<bool> _privateGlowVisibleProperty = new Property<bool>();

        [Binding("Activity_EquipLottery", "GlowVisible")]
        public bool GlowVisible
        {
            get { return _privateGlowVisibleProperty.GetValue(); }
            set { _privateGlowVisibleProperty.SetValue(value); }
        }

        private readonly Property<string> _privateEquipmentNameProperty = new Property<string>();

        [Binding("Activity_EquipLottery", "EquipmentName")]
        public string EquipmentName
        {
            get { return _privateEquipmentNameProperty.GetValue(); }
            set { _privateEquipmentNameProperty.SetValue(value); }
        }

        private readonly Property<string> _privateEquipmentIconProperty = new Property<string>();
        /// <summary>
        /// Wish record key cached by Refresh; its first three '_'-separated segments identify the
        /// wished equipment.
        /// </summary>
        string wishEquip;
        /// <summary>
        /// Set after a draw in which a wish that existed before the draw came back empty;
        /// ProgressRoll shows the wish-obtained dialog once and clears it, and OnBringIn also
        /// clears it.
        /// </summary>
        bool getWishEquip;

        [Binding("Activity_EquipLottery", "EquipmentIcon")]
        public string EquipmentIcon
        {
            get { return _privateEquipmentIconProperty.GetValue(); }
            set { _privateEquipmentIconProperty.SetValue(value); }
        }

        private readonly Property<string> _privateAttrProperty = new Property<string>();

        [Binding("Activity_EquipLottery", "Attr")]
        public string Attr
        {
            get { return _privateAttrProperty.GetValue(); }
            set { _privateAttrProperty.SetValue(value); }
        }

        private readonly Property<string> _privateNatureIconProperty = new Property<string>();

        [Binding("Activity_EquipLottery", "NatureIcon")]
        public string NatureIcon
        {
            get { return _privateNatureIconProperty.GetValue(); }
            set { _privateNatureIconProperty.SetValue(value); }
        }

        private readonly Property<float> _privateFillNumProperty = new Property<float>();

        [Binding("Activity_EquipLottery", "FillNum")]
        public float FillNum
        {
            get { return _privateFillNumProperty.GetValue(); }
            set { _privateFillNumProperty.SetValue(value); }
        }

        private readonly Property<int> _privateProgressNumProperty = new Property<int>();

        [Binding("Activity_EquipLottery", "ProgressNum")]
        public int ProgressNum
        {
            get { return _privateProgressNumProperty.GetValue(); }
            set { _privateProgressNumProperty.SetValue(value); }
        }

        /// <summary>
        /// Floating gain label that ProgressRoll scales in after a draw raises the wish count.
        /// </summary>
        public Transform addValue;
        private readonly Property<string> _privateOnceCostProperty = new Property<string>();

        [Binding("Activity_EquipLottery", "OnceCost")]
        public string OnceCost
        {
            get { return _privateOnceCostProperty.GetValue(); }
            set { _privateOnceCostProperty.SetValue(value); }
        }

        private readonly Property<string> _privateMoreCostProperty = new Property<string>();

        [Binding("Activity_EquipLottery", "MoreCost")]
        public string MoreCost
        {
            get { return _privateMoreCostProperty.GetValue(); }
            set { _privateMoreCostProperty.SetValue(value); }
        }

        private readonly Property<int> _privateOnceProperty = new Property<int>();

        [Binding("Activity_EquipLottery", "Once")]
        public int Once
        {
            get { return _privateOnceProperty.GetValue(); }
            set { _privateOnceProperty.SetValue(value); }
        }

        private readonly Property<int> _privateMoreProperty = new Property<int>();

        [Binding("Activity_EquipLottery", "More")]
        public int More
        {
            get { return _privateMoreProperty.GetValue(); }
            set { _privateMoreProperty.SetValue(value); }
        }

        /// <summary>
        /// Text of the gain label whose color and alpha ProgressRoll animates.
        /// </summary>
        public CustomText customText;
        private readonly Property<string> _privateAddValueTextProperty = new Property<string>();

        [Binding("Activity_EquipLottery", "AddValueText")]
        public string AddValueText
        {
            get { return _privateAddValueTextProperty.GetValue(); }
            set { _privateAddValueTextProperty.SetValue(value); }
        }

        private readonly Vector2Property _privateAddValuePosProperty = new Vector2Property();

        [Binding("Activity_EquipLottery", "AddValuePos")]
        public UnityEngine.Vector2 AddValuePos
        {
            get { return _privateAddValuePosProperty.GetValue(); }
            set { _privateAddValuePosProperty.SetValue(value); }
        }

        int addNum;
        /// <summary>
        /// Snapshot of WishCnt, taken on page open and before each purchase; ProgressRoll shows
        /// WishCnt minus this snapshot as the gain.
        /// </summary>
        int currentAddValue;
        /// <summary>
        /// Bound draw counts shown on the buttons, matching the GetOpenCost(1) and GetOpenCost(5)
        /// used by the two draw handlers.
        /// </summary>
        public override void OnCreate()
        {
            Once = 1;
            More = 5;
        }

        public override void OnBringIn()
        {
            IsChinese = LanguageManager.IsChineseSimplified();
            Time = ActivityManager.Inst.GetActivityTime(ActivityType.EquipLottery);
            getWishEquip = false;
            // Taking the snapshot before the first ProgressRoll makes addTimes zero on open, so no
            // gain animation plays.
            currentAddValue = ProfileMgr.EquipLotteryProfile.WishCnt;
            Refresh();
            ProgressRoll();
            // These subscriptions are removed in OnDismiss with the same delegates, so each
            // bring-in adds exactly one pair.
            Messenger.AddListener("UserProfileUpdate", Refresh);
            Messenger.AddListener("MSG_EquipLottery", ProgressRoll);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            Messenger.RemoveListener("MSG_EquipLottery", ProgressRoll);
        }

        /// <summary>
        /// Rebuilds the costs and wish display from the profile and config; on a profile update it
        /// runs alone, without ProgressRoll.
        /// </summary>
        void Refresh()
        {
            wishEquip = ProfileMgr.EquipLotteryProfile.WishEquip;
            HasWish = !string.IsNullOrEmpty(wishEquip);
            EquipLotteryCfgItem = CfgDataCollection.GetEquipLotteryCfgData().GetActiveActivity(TimeManager.Inst.ClientTrustyNowTime);

            // Without an active period the bound values keep whatever they held before.
            if (EquipLotteryCfgItem == null)
            {
                return;
            }

            var c = EquipLotteryCfgItem.GetOpenCost(1);
            // A cost the player can't afford is wrapped in a rich-text color tag so the number
            // stands out; an affordable cost is shown as plain text.
            OnceCost = !ResHelper.IsResEnough(c) ? "<color=#FA5A32>" + c.CostValue + "</color>" : (c.CostValue.ToString() ?? "");
            c = EquipLotteryCfgItem.GetOpenCost(5);
            MoreCost = !ResHelper.IsResEnough(c) ? "<color=#FA5A32>" + c.CostValue + "</color>" : (c.CostValue.ToString() ?? "");
            if (HasWish)
            {
                // The wish key needs at least three '_' segments; they are placed around a fixed
                // "_3_X_" to form the record string that DissectToDetail parses.
                var reGoupKey = wishEquip.Split('_');
                var rcdDetail = EquipmentRecordIndexDetail.DissectToDetail(reGoupKey[0] + "_3_X_" + reGoupKey[1] + "_" + reGoupKey[2]);

                EquipmentIcon = UIDataUtils.GetEquipmentIcon(rcdDetail.equipType, rcdDetail.level, rcdDetail.effectIdx);
                NatureIcon = UIDataUtils.GetEquipmentNatureIcon(rcdDetail.nature);
                EquipmentName = LocalizeUtils.GetEquipmentName(rcdDetail, true, false);
                // The config returns displayed equipment for the wished type and effect; entries 0
                // and 1 supply the low and high attribute values of the range.
                var wishNameList = EquipLotteryCfgItem.GetDisplayedEquipByTypeAndAttr(EquipLotteryCfgData.GetCodeToInt(rcdDetail.code), rcdDetail.effectIdx);
                rcdDetail = EquipmentRecordIndexDetail.DissectToDetail(wishNameList[0]);
                var upAttr = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentEffect(rcdDetail.equipType, rcdDetail.effectIdx);
                var upvalue = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(rcdDetail.code, rcdDetail.level, rcdDetail.idxInLevel, rcdDetail.effectIdx);
                // For example, values 0.05 and 0.12 produce "Effect+5%~12%" once the second value
                // is appended below.
                Attr = LocalizeUtils.GetEquipmentEffect(upAttr) + "+" + (upvalue * 100) + "%";
                rcdDetail = EquipmentRecordIndexDetail.DissectToDetail(wishNameList[1]);
                upvalue = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(rcdDetail.code, rcdDetail.level, rcdDetail.idxInLevel, rcdDetail.effectIdx);
                Attr = Attr + "~" + (upvalue * 100) + "%";
                // Returning here keeps the progress values set by ProgressRoll; only the no-wish
                // case resets them.
                return;
            }

            // With no wish set, the bar is emptied on each refresh; a later ProgressRoll still
            // recomputes it from WishCnt.
            ProgressNum = 0;
            FillNum = 0;
            GlowVisible = false;
        }

        /// <summary>
        /// Shows the wish-obtained dialog if the last draw earned the wish; otherwise animates the
        /// gain and recomputes the wish progress bar.
        /// </summary>
        void ProgressRoll()
        {
            //弹出获得的专属装备
            if (getWishEquip)
            {
                // The dialog's second button opens wish selection through OnTapEquipSelect; the
                // return skips the progress update for this call.
                DialogPage.Show("Tip", "GetWishEquipmentMsg", "", "Cancel", null, "SetPermission", OnTapEquipSelect, true, true, null, "H_BTN_Red_S");
                getWishEquip = false;
                return;
            }
            if (EquipLotteryCfgItem == null)
            {
                return;
            }
            var propOnce = EquipLotteryCfgItem.PropOnce;
            // For example, a snapshot of 3, a current WishCnt of 8 and PropOnce of 2 give addTimes
            // 5 and the label "+10".
            var addTimes = ProfileMgr.EquipLotteryProfile.WishCnt - currentAddValue;
            if (addTimes > 0)
            {
                AddValueText = "+" + (addTimes * propOnce);
                customText.color = new Color32(255, 193, 73, 255);
                // The label starts at double scale and shrinks to normal over 0.5 s. After a 2 s
                // delay it slides from (66, 8) to (66, 60) and fades, and its text is cleared when
                // the move completes.
                addValue.GetComponent<RectTransform>().localScale = new Vector3(2, 2, 2);

                AddValuePos = new Vector2(66, 8);
                addValue.DOScale(Vector3.one, 0.5f); ;

                DOTween.To(() => AddValuePos, x => AddValuePos = x, new Vector2(66, 60), 0.5f)
                    .SetDelay(2f).OnComplete(() =>
                    {
                        AddValueText = string.Empty;
                    });
                customText.DOFade(0, 0.5f).SetDelay(2f);
            }

            var totalNum = EquipLotteryCfgItem.TotalProp;

            // For example, WishCnt 4, PropOnce 10 and TotalProp 100 give ProgressNum 40 and
            // FillNum 0.4. The glow shows only when ProgressNum equals TotalProp exactly.
            ProgressNum = ProfileMgr.EquipLotteryProfile.WishCnt * propOnce;
            FillNum = ProgressNum * 1.0f / totalNum;
            GlowVisible = totalNum == ProgressNum;
        }

        public void OnTapInfo()
        {
            PageMgr.ShowPopPage("PopPage_LotteryInfo");
        }

        public void OnTapRecord()
        {
            PageMgr.ShowPopPage("PopPage_LotteryRecord");
        }

        public void OnTapReward()
        {
            if (EquipLotteryCfgItem == null)
            {
                return;
            }

            PageMgr.ShowPopPage("PopPage_LotteryReward", PageParam.Hash("cfgItem", EquipLotteryCfgItem));
        }

        /// <summary>
        /// Single draw: checks the lab unlock and the active config, runs the wish reminder from
        /// OpenTip, then buys with the one-draw cost.
        /// </summary>
        public void OnTapOnce()
        {
            if (!GameFuncMgr.IsLabOpened())
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("LabUnlockTip", GameFuncMgr.LabLimit));
                return;
            }
            if (EquipLotteryCfgItem == null)
            {
                return;
            }
            // OpenTip returns true when it has shown a dialog whose resume button calls
            // resumeHandle, so the purchase isn't started twice.
            if (!OpenTip(resumeHandle))
            {
                resumeHandle();
            }

            void resumeHandle()
            {
                // The wish is read before the draw, so the success callback can tell whether the
                // draw cleared it.
                var rcdId = ProfileMgr.EquipLotteryProfile.WishEquip;
                currentAddValue = ProfileMgr.EquipLotteryProfile.WishCnt;
                Singleton<PurchaseWorkflow>.Inst.StartPurchase(EquipLotteryCfgItem.GetOpenCost(1), () =>
                {
                    // Sends the draw request with 0 here and 1 in OnTapMore; the success callback
                    // runs only after the purchase workflow completes.
                    ProfileMgr.EquipLotteryProfile.LotteryEquip(0).OnRequestSuccess(t =>
                    {
                        // null when the response has no "equips" list, in which case the balance
                        // page receives an empty reward list.
                        var equipIdxs = (t["equips"] as List<object>)?.ConvertAll(x => x.ToString());
                        getWishEquip = !string.IsNullOrEmpty(rcdId) && string.IsNullOrEmpty(ProfileMgr.EquipLotteryProfile.WishEquip);
                        // Closing the confirm page opens the chest balance with the first returned
                        // equipment. That equipment is passed as wishEquip only when getWishEquip
                        // is set.
                        var pop_equip = PageMgr.ShowPopPage("PopPage_BatchCreateEquipConfirmPage", PageParam.Hash("onCloseCallback", new System.Action(
                            () =>
                            {
                                var itemList = new List<RewardContentItem>();
                                var equip = string.Empty;
                                if (equipIdxs != null)
                                {
                                    equip = equipIdxs[0];
                                    itemList.Add(new RewardContentItem("E", equip, 1, ""));
                                }

                                PageMgr.ShowTipPage("PopPage_ChestBalance", PageParam.Hash("rewardContent", itemList, "wishEquip", getWishEquip ? equip : string.Empty));

                            }), "wishEquip", true)) as PopPage_BatchCreateEquipConfirmPage;
                        if (pop_equip != null)
                            pop_equip.Refresh(equipIdxs, getWishEquip);
                        GameAnalysis.GA_EquipLottery_Open(true, equipIdxs);
                    });
                });
            }
        }

        /// <summary>
        /// Five draws: the same gating and purchase flow as OnTapOnce, using the five-draw cost and
        /// request mode 1, and the wish equipment moved to the front of the results.
        /// </summary>
        public void OnTapMore()
        {
            if (!GameFuncMgr.IsLabOpened())
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("LabUnlockTip", GameFuncMgr.LabLimit));
                return;
            }
            if (EquipLotteryCfgItem == null)
            {
                return;
            }
            if (!OpenTip(resumeHandle))
            {
                resumeHandle();
            }

            void resumeHandle()
            {
                var rcdId = ProfileMgr.EquipLotteryProfile.WishEquip;
                currentAddValue = ProfileMgr.EquipLotteryProfile.WishCnt;
                Singleton<PurchaseWorkflow>.Inst.StartPurchase(EquipLotteryCfgItem.GetOpenCost(5), () =>
                {
                    ProfileMgr.EquipLotteryProfile.LotteryEquip(1).OnRequestSuccess(t =>
                    {
                        var equipIdxs = (t["equips"] as List<object>)?.ConvertAll(x => x.ToString());
                        GameAnalysis.GA_EquipLottery_Open(false, equipIdxs);
                        // The same rule as the single draw: a wish present before and empty after
                        // means the wish equipment was obtained.
                        getWishEquip = !string.IsNullOrEmpty(rcdId) && string.IsNullOrEmpty(ProfileMgr.EquipLotteryProfile.WishEquip);
                        var wishReGoupKey = new string[0];
                        if (getWishEquip)
                        {
                            var reGoupKey = rcdId.Split('_');
                            // Keeps the wish's three identifying segments for comparison with each
                            // drawn index.
                            wishReGoupKey = new[] { reGoupKey[0], reGoupKey[1], reGoupKey[2] };
                        }

                        var itemList = new List<RewardContentItem>();
                        if (equipIdxs != null)
                        {
                            int wishCounter = 0;
                            for (int i = 0; i < equipIdxs.Count; i++)
                            {
                                var detail = equipIdxs[i].Split('_');
                                // A drawn index matches when its segments 0, 3 and 4 equal the
                                // wish segments, the same layout Refresh builds. Only the first
                                // match moves to the front, so itemList[0] is the wish equipment
                                // whenever one was found.
                                if (getWishEquip && detail[0] == wishReGoupKey[0] && detail[3] == wishReGoupKey[1] && detail[4] == wishReGoupKey[2] && wishCounter == 0)
                                {
                                    itemList.Insert(0, new RewardContentItem("E", equipIdxs[i], 1, ""));
                                    wishCounter++;
                                }
                                else
                                {
                                    itemList.Add(new RewardContentItem("E", equipIdxs[i], 1, ""));
                                }
                            }
                        }

                        var pop_equip = PageMgr.ShowPopPage("PopPage_BatchCreateEquipConfirmPage", PageParam.Hash("onCloseCallback", new System.Action(
                            () =>
                            {
                                // Reads the front entry after the reordering, so the wish
                                // equipment is reported when getWishEquip matched one.
                                PageMgr.ShowTipPage("PopPage_ChestBalance", PageParam.Hash("rewardContent", itemList, "wishEquip", getWishEquip ? itemList[0].k2 : string.Empty));
                            }))) as PopPage_BatchCreateEquipConfirmPage;
                        if (pop_equip != null)
                            if (equipIdxs != null)
                            {
                                // The confirm page receives only the front entry of the reordered
                                // list, not all five results.
                                pop_equip.Refresh(new List<string> { itemList[0].k2 }, getWishEquip);
                            }
                    });
                });
            }
        }

        /// <summary>
        /// When no wish is set, shows a dialog whose buttons open wish selection or resume the
        /// draw, and returns true. With a wish set it returns false, and the caller resumes
        /// directly.
        /// </summary>
        bool OpenTip(System.Action resumeHandle)
        {
            if (!HasWish)
            {
                DialogPage.Show("Tip", "ContinueCreateConfirmMsg", "SetWishTip", "SetButton", OnTapEquipSelect, "RESUME", resumeHandle, true, true, null, "H_BTN_Orange_S");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens wish selection for the active config; the draw-reminder and wish-obtained dialogs
        /// also route here.
        /// </summary>
        public void OnTapEquipSelect()
        {
            if (EquipLotteryCfgItem == null)
            {
                return;
            }

            PageMgr.ShowPopPage("PopPage_LotterySelect", PageParam.Hash("cfgItem", EquipLotteryCfgItem));
        }
    }
}
