/*
 * Lets a team member ask for blueprint donations for one plane. Refresh walks the plane config in
 * C, B, A, S order, keeps planes that are open and owned or unlocked, and sorts each into an allow
 * list or a ban list by whether a request is possible, filling a DonationBpModel per plane.
 * Selecting an item remembers its plane code, request flag and ban reason; OnTapRequest then
 * either sends the request or shows a tip that explains the ban reason. OnBringIn subscribes the
 * two list handlers and OnDismiss removes them.
 */
using System;
using System.Collections.Generic;
using UGUIBinding;
using UIBinding;
using UnityEngine;
using Dravinix;
using GUIPage = VelviVo.AbstractPage;

namespace VelviVo
{
    /// <summary>
    /// One plane row: icon, name, level, blueprint progress, and whether it can be requested.
    /// </summary>
    public class DonationBpModel : ItemContext
    {
        public string PlaneIcon { get { return _privatePlaneIconProperty.GetValue(); } set { _privatePlaneIconProperty.SetValue(value); } }
        public string PlaneName { get { return _privatePlaneNameProperty.GetValue(); } set { _privatePlaneNameProperty.SetValue(value); } }
        public string CatIcon { get { return _privateCatIconProperty.GetValue(); } set { _privateCatIconProperty.SetValue(value); } }
        public string LevelStr { get { return _privateLevelStrProperty.GetValue(); } set { _privateLevelStrProperty.SetValue(value); } }
        public string BpProgressStr { get { return _privateBpProgressStrProperty.GetValue(); } set { _privateBpProgressStrProperty.SetValue(value); } }
        public float BpProgress { get { return _privateBpProgressProperty.GetValue(); } set { _privateBpProgressProperty.SetValue(value); } }
        public int BpState { get { return _privateBpStateProperty.GetValue(); } set { _privateBpStateProperty.SetValue(value); } }
        public bool CanRequest { get { return _privateCanRequestProperty.GetValue(); } set { _privateCanRequestProperty.SetValue(value); } }
        public bool Selected {  get { return _privateSelectedProperty.GetValue(); } set { _privateSelectedProperty.SetValue(value); } }

        public string PlaneCode;
        /// <summary>
        /// Blueprints needed for the next level, or the max-level figure once the plane is full.
        /// </summary>
        public int needBp;
        public int ownBp;
        /// <summary>
        /// Code from CanRequestOnPlane; OnTapRequest maps 3, 4 and 5 to tip texts.
        /// </summary>
        public int reason;

        private readonly Property<string> _privatePlaneIconProperty = new Property<string>();
        private readonly Property<string> _privatePlaneNameProperty = new Property<string>();
        private readonly Property<string> _privateCatIconProperty = new Property<string>();
        private readonly Property<string> _privateLevelStrProperty = new Property<string>();
        private readonly Property<string> _privateBpProgressStrProperty = new Property<string>();
        private readonly FloatProperty _privateBpProgressProperty = new FloatProperty();
        private readonly IntProperty _privateBpStateProperty = new IntProperty();
        private readonly BoolProperty _privateCanRequestProperty = new BoolProperty();
        private readonly BoolProperty _privateSelectedProperty = new BoolProperty();

        /// <summary>
        /// Fills the row from config and profile data for one plane.
        /// </summary>
        public void SetUp(string planeCode)
        {
            PlaneCode = planeCode;
            var planeEtcInfo = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
            var level = ProfileMgr.PlaneLevelProfile.GetPlaneLevel(planeCode);
            // A bool: whether the plane is at full level.
            var maxLevel = ProfileMgr.PlaneLevelProfile.IsLevelFull(planeCode);

            PlaneName = planeCode.GetPlaneShortName();
            PlaneIcon = planeCode.GetBlueprintPlaneTexturePath();
            CatIcon = planeEtcInfo.Category.GetBlueprintCategoryIcon();
            LevelStr = LanguageManager.GetValue("Lev", level);

            ownBp = ProfileMgr.BlueprintProfile.GetOwnBlueprint(planeCode);
            needBp = maxLevel ? CfgDataCollection.GetPlaneUpgradeCfgData().GetMaxBlueprint(planeEtcInfo.Category, level)
                : CfgDataCollection.GetPlaneUpgradeCfgData().GetUpgradeBlueprint(planeCode, level);

            BpProgress = ProfileMgr.PlaneLevelProfile.GetUpgradeBlueprintProgress(planeCode);
            // E.g. ownBp 30 and needBp 50 give "30/50".
            BpProgressStr = ownBp.ToString() + "/" + needBp.ToString();
            // 2 when at max level, else 0 when short of blueprints (30 < 50) and 1 when enough.
            BpState = maxLevel ? 2 : (ownBp < needBp ? 0 : 1);

        }
    }

    public class PopPage_DonateRequest : GUIPage
    {
        /// <summary>
        /// Plane of the current selection; empty until an item is selected, which makes the tap
        /// handlers do nothing or show a tip.
        /// </summary>
        private string curPlaneCode;
        /// <summary>
        /// Previous selection, unmarked when another item is picked so only one row shows as
        /// selected.
        /// </summary>
        private DonationBpModel _lastClickModel;
        private int banReason;

        /// <summary>
        /// Speed-up rate filled by Refresh and shown by OnTapAccTip.
        /// </summary>
        private float accRate;
        public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value); } }
        public string Tip { get { return _privateTipProperty.GetValue(); } set { _privateTipProperty.SetValue(value); } }
        public Collection<DonationBpModel> AllowList{ get { return _privateAllowList; } }
        public Collection<DonationBpModel> BanList { get { return _privateBanList; } }
        public bool CanRequest { get { return _privateCanRequestProperty.GetValue(); } set { _privateCanRequestProperty.SetValue(value); } }
        public bool IsAccelerating {  get { return _privateIsAcceleratingProperty.GetValue(); } set { _privateIsAcceleratingProperty.SetValue(value); } }

        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly Property<string> _privateTipProperty = new Property<string>();
        private readonly Collection<DonationBpModel> _privateAllowList = new Collection<DonationBpModel>();
        private readonly Collection<DonationBpModel> _privateBanList = new Collection<DonationBpModel>();
        private readonly BoolProperty _privateCanRequestProperty = new BoolProperty();
        private readonly BoolProperty _privateIsAcceleratingProperty = new BoolProperty();

        public override void OnCreate()
        {
            Title = LanguageManager.GetValue("DonationRequest").ToTitleUpper();

        }

        public override void OnBringIn()
        {
            // The lists must be filled before FocusItem can pick their first entry.
            Refresh();
            FocusItem(0);
            // Paired with the removal in OnDismiss so repeated showings add no extra handlers.
            AllowList.OnItemSelect += OnDonationModelSelect;
            BanList.OnItemSelect += OnDonationModelSelect;

        }

        void FocusItem(int focusIndex)
        {
            // Prefers the allow list and falls back to the ban list when no allow item exists at
            // that index.
            if (AllowList.Count > 0 && focusIndex < AllowList.Count)
            {//默认点击第一个
              OnDonationModelSelect(AllowList.GetItem(focusIndex));
            }
            else if(BanList.Count > 0 && focusIndex < BanList.Count)
            {//默认点击第一个
             OnDonationModelSelect(BanList.GetItem(focusIndex));
            }
        }

        void OnDonationModelSelect(ItemContext itemContext)
        {
            var donationBpModel = itemContext as DonationBpModel;
            if (null != donationBpModel)
            {   
                // Only the previous row is cleared; picking the same row again keeps it marked.
                if(null != _lastClickModel && _lastClickModel != donationBpModel)
                {
                    _lastClickModel.Selected = false;
                }

                curPlaneCode = donationBpModel.PlaneCode;
                CanRequest = donationBpModel.CanRequest;
                banReason = donationBpModel.reason;
                donationBpModel.Selected = true;
           
                _lastClickModel = donationBpModel;
            }
            // The collections' own selection is cleared, so marking is carried by each row's
            // Selected flag.
            this.AllowList.SelectedItem = null;
            this.BanList.SelectedItem = null;
        }

        public override void OnDismiss(bool destroyed)
        {
            this.AllowList.OnItemSelect -= OnDonationModelSelect;
            this.BanList.OnItemSelect -= OnDonationModelSelect;
            base.OnDismiss(destroyed);
        }

        void Refresh()
        {

            // Returns the remaining request time in seconds and reports through out parameters
            // whether a speed-up applies and its rate.
            var remainDurationSec = ProfileMgr.ProgressAccProfile.GetRealDonationRequestDuration(out bool bShowAccTip, out accRate);

            // Seconds shown as hours, e.g. 7200 gives "2"; the color depends on whether the
            // speed-up applies.
            Tip = LanguageManager.GetValue("DonationRequestTip", "<color=" + (bShowAccTip ? "#268B2E" : "#00328CAA") + ">"+ (remainDurationSec / 3600f).ToString() + "</color>");

            var now = TimeManager.Inst.ServerTimestamp;
            IsAccelerating = bShowAccTip;
            
            var planeCodeList = new List<string>();

            planeCodeList.AddRange(CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneList(PlaneCategory.C));
            planeCodeList.AddRange(CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneList(PlaneCategory.B));
            planeCodeList.AddRange(CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneList(PlaneCategory.A));
            planeCodeList.AddRange(CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneList(PlaneCategory.S));
            

            int count = planeCodeList.Count;
            int allowIndex = 0, banIndex = 0;
            
            for (int i = 0; i < count; ++i)
            {
                var planeCode = planeCodeList[i];
                var planeEtcInfo = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);

                if (planeEtcInfo.IsOpen)
                {
                    // Push planes and permanent planes count only when owned; other planes count
                    // when unlocked by player level, season medal and boss kill.
                    bool isSpecial = planeEtcInfo.IsPushPlane(false) || (planeEtcInfo.AvailableLimt == PlaneAvailableLimit.Permanent);

                    if ((isSpecial && ProfileMgr.PlaneProfile.IsPlaneOwned(planeCode)) ||
                        (!isSpecial && CfgDataCollection.GetPlaneEtcInfoCfgData().IsPlaneUnlocked(planeCode, Singleton<UserProfile>.Inst.Level, ProfileMgr.MedalProfile.GetCurrentSeasonMedal(), ProfileMgr.MapBuildingProfile.IsKilledBoss)))
                    {
                        // Reason is stored on rows of both lists, so it is kept for banned planes
                        // too.
                        int reason = 0;
                        if (ProfileMgr.BlueprintProfile.CanRequestOnPlane(planeCode, out reason))
                        {
                            var bpModel = UIBindingHelper.GetItem(allowIndex, AllowList);
                            bpModel.SetUp(planeCode);
                            bpModel.CanRequest = true;
                            bpModel.reason = reason;
                            allowIndex++;
                        }
                        else
                        {
                            var bpModel = UIBindingHelper.GetItem(banIndex, BanList);
                            bpModel.SetUp(planeCode);
                            bpModel.CanRequest = false;
                            bpModel.reason = reason;
                            banIndex++;
                        }
                    }
                }
            }
            // Drops rows left over from an earlier, longer fill.
            PageHepler.RemoveMoreoutItem(allowIndex, AllowList);
            PageHepler.RemoveMoreoutItem(banIndex, BanList);
        }

        /// <summary>
        /// 查看飞机
        /// </summary>
        public void OnTapInfo()
        {
            // Opens the plane info page in view mode for the selected plane.
            if (false == string.IsNullOrEmpty(curPlaneCode))
            {
                PageMgr.ShowPopPage("PopPage_PlaneInfo", PageParam.Hash("planeCode", curPlaneCode, "IsViewMode", true));
            }
        }

        /// <summary>
        /// 点击请求
        /// </summary>
        public void OnTapRequest()
        {
            if (CanRequest && false == string.IsNullOrEmpty(curPlaneCode))
            {
                // A plane that is neither owned nor available as a usable egg plane closes the
                // page without a request.
                if (false == (ProfileMgr.PlaneProfile.IsPlaneOwned(curPlaneCode) || ProfileMgr.EggPlaneProfile.HasUsableEggPlane(curPlaneCode)))
                {
                    Hide();
                    return;
                }
                // Blocking request; the page hides only on success.
                Client.BlockedRequest("TeamLogic:DonationRequest", curPlaneCode)
                      .OnRequestSuccess((JsonRPCResult task) =>
                      {
                          GA.GameAnalysis.GA_DonationRequest(curPlaneCode);
                          Hide();
                      });
            }
            else
            {
                // Any ban reason other than 3, 4 or 5, including an allowed row with CanRequest
                // false, leaves the tip text empty.
                string str = string.Empty;
                if(banReason == 5)
                {
                    //this is not a owned plane
                    str = LanguageManager.GetValue("NotOwnPlane");
                }
                else if(banReason == 3)
                {
                    var planeCategory = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(curPlaneCode);
                    // Reason 3 names the rank required for this plane category.
                    int rank = CfgDataCollection.GetRankEtcCfgData().GetRequestBpNeedRankLevel(planeCategory);
                    str = LanguageManager.GetValue("CanotRequestBpWithLowLevel", rank.GetMilitaryRank(), planeCategory);
                }
                else if(banReason == 4)
                {
                    //this plane cant request bp
                    str = LanguageManager.GetValue("CannotRequestBp");
                }

                MonoSingletonAC<TipsMgr>.Inst.Create(str);
            }
        }

        public void OnTapAccTip()
        {
            // The rate is a fraction shown as a percent reduction, e.g. 0.2 becomes 20 before
            // formatting and is shown with a leading "-".
            var rateValue = ((accRate * 100f)).FormatFloat();
            var str = "-" + rateValue + "%";
            var tipstr = LanguageManager.GetValue("DecreaseBlueprintRequestTime", str);

            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble",
                        BubbleDirection.Down,
                        PageParam.Hash(
                            "title", string.Empty,
                            "msg", tipstr));

        }
    }
}
