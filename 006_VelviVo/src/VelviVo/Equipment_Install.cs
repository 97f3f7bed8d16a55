/*
 * Drives a page that shows which equipment is installed on a plane for one of four equipment tabs,
 * the spare equipment that can replace it, and the plane's score, trial and egg-plane timers.
 * OnBringIn subscribes to the equipment and egg messages and starts a one-second RefreshPerSec
 * timer. It then builds the header (InitPlane), the owned-plane lists (InitPlaneList) and the page
 * dots, and finally Refresh fills the tab. Tab taps, dot taps and SwitchPlane all end by
 * rebuilding the header and calling Refresh, which reads ActiveIndex, rewrites the bound
 * properties and fills ItemList by position. Uninstall and strengthen go through popups, and their
 * success messages lead back into Refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using VelviVo;
using Dravinix;
using GA;

namespace VelviVo {
    /// <summary>
    /// Holds the bound state for the install page. Subclasses can change which plane is shown by
    /// overriding SelectedPlane, and can change the bring-in sequence by overriding
    /// RefreshWhenBringIn.
    /// </summary>
    public class @Equipment_Install : AbstractPage {
        /// <summary>
        /// Each public property from here to EggActIcon wraps the UIBinding field with the same
        /// stem declared below, and every write passes forceInvoke: false. The two collections have
        /// getters only, so callers change their items rather than replacing them.
        /// </summary>
        public bool IsThemePlane {
            get {
                return _privateIsThemePlaneProperty.GetValue();
            }
            set {
                _privateIsThemePlaneProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        public string PlaneName {
            get {
                return _privatePlaneNameProperty.GetValue();
            }
            set {
                _privatePlaneNameProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        public int PlaneScore {
            get {
                return _privatePlaneScoreProperty.GetValue();
            }
            set {
                _privatePlaneScoreProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        public string ThemePlaneTime {
            get {
                return _privateThemePlaneTimeProperty.GetValue();
            }
            set {
                _privateThemePlaneTimeProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        /// <summary>
        /// Tab position that OnTapTopBtn and Refresh use to index typeList. It is reset to 0 on
        /// bring-in unless IsReturning is set.
        /// </summary>
        public int ActiveIndex {
            get {
                return _privateActiveIndexProperty.GetValue();
            }
            set {
                _privateActiveIndexProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        public bool InstallVisible {
            get {
                return _privateInstallVisibleProperty.GetValue();
            }
            set {
                _privateInstallVisibleProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        /// <summary>
        /// Encoded record of the item installed in the active tab's slot, decoded by
        /// EquipmentRecordIndexDetail.DissectToDetail. Refresh sets it to empty when the plane is
        /// not usable or the slot is empty. Uninstall and strengthen act on whatever value it holds
        /// when tapped.
        /// </summary>
        public string EquipIdx {
            get {
                return _privateEquipIdxProperty.GetValue();
            }
            set {
                _privateEquipIdxProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        public string ItemType {
            get {
                return _privateItemTypeProperty.GetValue();
            }
            set {
                _privateItemTypeProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        public bool PlaneOwn {
            get {
                return _privatePlaneOwnProperty.GetValue();
            }
            set {
                _privatePlaneOwnProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        public string EquipmentName {
            get {
                return _privateEquipmentNameProperty.GetValue();
            }
            set {
                _privateEquipmentNameProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        public string Icon {
            get {
                return _privateIconProperty.GetValue();
            }
            set {
                _privateIconProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        public string NullIcon {
            get {
                return _privateNullIconProperty.GetValue();
            }
            set {
                _privateNullIconProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        public string EquipAttr {
            get {
                return _privateEquipAttrProperty.GetValue();
            }
            set {
                _privateEquipAttrProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        /// <summary>
        /// Set by Refresh and polled again by RefreshPerSec, which cancels its own timer on any
        /// tick where this is false.
        /// </summary>
        public bool IsStrengthening {
            get {
                return _privateIsStrengtheningProperty.GetValue();
            }
            set {
                _privateIsStrengtheningProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        public string EquippedBKG {
            get {
                return _privateEquippedBKGProperty.GetValue();
            }
            set {
                _privateEquippedBKGProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        public string NatureIcon {
            get {
                return _privateNatureIconProperty.GetValue();
            }
            set {
                _privateNatureIconProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        public string StrengthenStatus {
            get {
                return _privateStrengthenStatusProperty.GetValue();
            }
            set {
                _privateStrengthenStatusProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        public string StrengthenTimLeftHint {
            get {
                return _privateStrengthenTimLeftHintProperty.GetValue();
            }
            set {
                _privateStrengthenTimLeftHintProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        public string StrengthenTimLeftValue {
            get {
                return _privateStrengthenTimLeftValueProperty.GetValue();
            }
            set {
                _privateStrengthenTimLeftValueProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        /// <summary>
        /// True only when the type Refresh reads from typeList is Wing or Tail.
        /// </summary>
        public bool RotationActive {
            get {
                return _privateRotationActiveProperty.GetValue();
            }
            set {
                _privateRotationActiveProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        public string Tip {
            get {
                return _privateTipProperty.GetValue();
            }
            set {
                _privateTipProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        public string IconParticle {
            get {
                return _privateIconParticleProperty.GetValue();
            }
            set {
                _privateIconParticleProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        public string AttrParticle {
            get {
                return _privateAttrParticleProperty.GetValue();
            }
            set {
                _privateAttrParticleProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        /// <summary>
        /// Opacity that curTween pulses between 1 and 0.7 while the installed item is
        /// strengthening. It is forced back to 1 whenever the tween is rewound.
        /// </summary>
        public float AlphaNum {
            get {
                return _privateAlphaNumProperty.GetValue();
            }
            set {
                _privateAlphaNumProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        /// <summary>
        /// Spare equipment rows. Refresh fills them by position and then trims any surplus.
        /// </summary>
        public UIBinding.Collection<InstallEquipItem> ItemList {
            get {
                return _privateItemList;
            }
        }
        
        /// <summary>
        /// One dot per plane in the current plane's category, rebuilt by RefreshDots.
        /// </summary>
        public UIBinding.Collection<IdxDotModel> PageIdxDots {
            get {
                return _privatePageIdxDots;
            }
        }
        
        public string EggPlaneTime {
            get {
                return _privateEggPlaneTimeProperty.GetValue();
            }
            set {
                _privateEggPlaneTimeProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        public string EggActIcon {
            get {
                return _privateEggActIconProperty.GetValue();
            }
            set {
                _privateEggActIconProperty.SetValue(value, forceInvoke: false);
            }
        }
        
        protected readonly UIBinding.BoolProperty _privateIsThemePlaneProperty = new UIBinding.BoolProperty();
        protected readonly UIBinding.Property<string> _privatePlaneNameProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.IntProperty _privatePlaneScoreProperty = new UIBinding.IntProperty();
        protected readonly UIBinding.Property<string> _privateThemePlaneTimeProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.IntProperty _privateActiveIndexProperty = new UIBinding.IntProperty();
        protected readonly UIBinding.BoolProperty _privateInstallVisibleProperty = new UIBinding.BoolProperty();
        protected readonly UIBinding.Property<string> _privateEquipIdxProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Property<string> _privateItemTypeProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.BoolProperty _privatePlaneOwnProperty = new UIBinding.BoolProperty();
        protected readonly UIBinding.Property<string> _privateEquipmentNameProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Property<string> _privateNullIconProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Property<string> _privateEquipAttrProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.BoolProperty _privateIsStrengtheningProperty = new UIBinding.BoolProperty();
        protected readonly UIBinding.Property<string> _privateEquippedBKGProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Property<string> _privateNatureIconProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Property<string> _privateStrengthenStatusProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Property<string> _privateStrengthenTimLeftHintProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Property<string> _privateStrengthenTimLeftValueProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.BoolProperty _privateRotationActiveProperty = new UIBinding.BoolProperty();
        protected readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Property<string> _privateIconParticleProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Property<string> _privateAttrParticleProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.FloatProperty _privateAlphaNumProperty = new UIBinding.FloatProperty();
        protected readonly UIBinding.Collection<InstallEquipItem> _privateItemList = new UIBinding.Collection<InstallEquipItem>();
        protected readonly UIBinding.Collection<IdxDotModel> _privatePageIdxDots = new UIBinding.Collection<IdxDotModel>();
        protected readonly UIBinding.Property<string> _privateEggPlaneTimeProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Property<string> _privateEggActIconProperty = new UIBinding.Property<string>();
        #region Fields
        /// <summary>
        /// Tab order for ActiveIndex: index 0 is armor, 1 engine, 2 crane, 3 radar. ActiveIndex must
        /// stay within 0..3 or Refresh and OnTapTopBtn index past the end.
        /// </summary>
        private EquipmentType[] typeList = new EquipmentType[] {
            EquipmentType.armor,
            EquipmentType.engine,
            EquipmentType.crane,
            EquipmentType.radar
        };
        /// <summary>
        /// Every displayable plane across all categories, joined in PlaneCategory enum order.
        /// SwitchPlane steps through this flat list with wrap-around.
        /// </summary>
        private List<string> _showPlanes = new List<string>();
        /// <summary>
        /// Displayable planes per category; the same list instances whose contents were copied into
        /// _showPlanes. RefreshDots and OnDotItemSelect look up the current plane's category here,
        /// so InitPlaneList must run before them.
        /// </summary>
        private Dictionary<PlaneCategory, List<string>> _categoryPlanes = new Dictionary<PlaneCategory, List<string>>();
        /// <summary>
        /// Written by RefreshPerSec to mirror whether its latest tick saw strengthening in
        /// progress.
        /// </summary>
        private bool _anyStrengthening;
        /// <summary>
        /// Egg rental time left at the previous RefreshEggPlaneTime tick. It is used to detect the
        /// moment the time reaches zero while the page is open.
        /// </summary>
        private double _lastEggTime;
        /// <summary>
        /// Looping alpha tween, created once and afterwards restarted or rewound, so repeated
        /// refreshes do not stack tweens on AlphaNum.
        /// </summary>
        private Tweener curTween;
        #endregion //Fields

        #region UI
        /// <summary>
        /// Subscribes before the first refresh. The per-second timer starts at once and cancels
        /// itself on any tick where IsStrengthening is false.
        /// </summary>
        public override void OnBringIn() {
            Messenger.AddListener("UninstallEquipmentSuccess", Refresh);
            Messenger.AddListener("InstallEquipmentSuccess", Refresh);
            InvokeRepeating("RefreshPerSec", 0, 1);
            Messenger.AddListener("StrengthenEquipmentSuccess", OnStrengthenSuccess);
            Messenger.AddListener("MSG_EggEndChangeToProtoPlane", OnEggEndChangeToProtoPlane);
            RefreshWhenBringIn();
        }

        /// <summary>
        /// Order matters: InitPlaneList fills _categoryPlanes, which RefreshDots indexes by the
        /// current plane's category. When IsReturning is set, neither OnTapTopBtn nor Refresh runs
        /// here, so the previous tab and bound values stay as they were.
        /// </summary>
        protected virtual void RefreshWhenBringIn(){
            AlphaNum = 1;
            // Paired with the unsubscribe in OnDismiss, so each bring-in and dismiss cycle leaves
            // exactly one handler.
            PageIdxDots.OnItemSelect += OnDotItemSelect;
            InitPlane();
            InitPlaneList();
            RefreshDots();
            if (!IsReturning) {
                OnTapTopBtn(new object[] { 0 });
            }
        }

        /// <summary>
        /// CancelInvoke with no arguments stops every Invoke and InvokeRepeating on this component,
        /// including RefreshPerSec and the theme and egg timers. It does not stop the ScaleDotAnim
        /// coroutine or curTween.
        /// </summary>
        public override void OnDismiss(bool destroyed) {
            CancelInvoke();
            PageIdxDots.OnItemSelect -= OnDotItemSelect;
            Messenger.RemoveListener("UninstallEquipmentSuccess", Refresh);
            Messenger.RemoveListener("InstallEquipmentSuccess", Refresh);
            Messenger.RemoveListener("StrengthenEquipmentSuccess", OnStrengthenSuccess);
            Messenger.RemoveListener("MSG_EggEndChangeToProtoPlane", OnEggEndChangeToProtoPlane);
        }
        
        /// <summary>
        /// Uses the current plane code from Han directly rather than SelectedPlane.
        /// </summary>
        public void OnTapTheme() {
            PageHepler.ShowThemePlaneBubble(Han.Inst.CurrentPlaneCode);
        }
        
        /// <summary>
        /// param[0] must be a boxed int, because it is unboxed straight into ActiveIndex. The
        /// matching typeList entry is broadcast before the particles are cleared and the tab is
        /// refreshed. For example, param { 2 } selects crane.
        /// </summary>
        public void OnTapTopBtn(object[] param) {
            NewbieTaskUtils.HideEquipmentInstallGuide();
            ActiveIndex = (int)param[0];
            EquipmentType type = typeList[ActiveIndex];
            Messenger<EquipmentType>.Broadcast("MSG_TapEquipmentSubtab", type);
            ControlParticle();
            Refresh();
        }

        /// <summary>
        /// If equipment storage is full (checked with argument 0), uninstalling is blocked by a
        /// dialog whose action opens the alteration page on equipment tab 3. Otherwise the price is
        /// read from the synthesize config for this plane, type and level and shown on a pay
        /// confirm page. Confirming starts the purchase, and a successful purchase sends the
        /// uninstall request.
        /// </summary>
        public void OnTapUninstall() {
            if (ProfileMgr.EquipProfile.IsStorageFull(0)) {
                DialogPage.Show("CannotUninstall", "EquipStorageLimitHint", "", "EquipStorage", () => {
                    PageMgr.ShowBasePage("PopPage_Alteration").ShowTabPage("PopPage_EquipmentPage", PageParam.Hash("Index", 3));
                }, true);
                return;
            }
            EquipmentRecordIndexDetail detail = EquipmentRecordIndexDetail.DissectToDetail(EquipIdx);
            ResCost cost = CfgDataCollection.GetEquipmentSynthesizeCfgData().GetUninstalPrice(SelectedPlane, detail.equipType, detail.level);
            string equipName = LocalizeUtils.GetEquipmentName(detail);
            string msg = LanguageManager.GetValue("UninstallEquipMsg", equipName, LocalizeUtils.GetPlaneName(SelectedPlane));
            ResCost resPrice = cost;
            PayConfirmPage.ShowPayPage("ConfirmUninstall", msg, "UninstallEquipmentHint", "Cancel", null, resPrice, 
                () => {Singleton<PurchaseWorkflow>.Inst.StartPurchase(resPrice, () => {
                    // The score is read before the request, from the shown egg plane when there is
                    // one, so the tip compares the same plane's score before and after.
                    string eggPlaneCode = ProfileMgr.LocalUserProfile.GetShownEggPlane(Han.Inst.CurrentPlaneCode);
                    string mixedPlaneCode = eggPlaneCode.IsNullOrWhiteSpace() ? SelectedPlane : eggPlaneCode;
                    int lastPlaneScore = ProfileMgr.PlaneProfile.GetPlaneScore(mixedPlaneCode);
                    // On success, the UninstallEquipmentSuccess broadcast also reaches this page's
                    // own Refresh through the listener added in OnBringIn.
                    ProfileMgr.EquipProfile.UninstallEquipment(SelectedPlane, EquipIdx).OnRequestSuccess((t) => {
                        GameAnalysis.GA_UninstallEquipment(resPrice, detail.equipType, detail.level);
                        Messenger.Broadcast("UninstallEquipmentSuccess");
                        // Only pod equipment also tells the menu to switch pods for SelectedPlane.
                        if (detail.equipType == EquipmentType.Pod) {
                            Messenger<string>.Broadcast("SwitchPodInMenu", SelectedPlane);
                        }
                        Messenger.Broadcast("MSG_HanPlaneSort");
                        int newPlaneScore = ProfileMgr.PlaneProfile.GetPlaneScore(mixedPlaneCode);
                        PageMgr.ShowTipPage<PlaneScoreUpdateTip>(PageParam.Hash("last", lastPlaneScore, "new", newPlaneScore));
                    });
                });}, "Uninstall", true);
        }
        
        /// <summary>
        /// Opens the strengthen popup only when the installed item is not already strengthening, so
        /// a tap during strengthening does nothing. The out timeLeft is not used here.
        /// </summary>
        public void OnTapStrengthen(){
            string equipIdx = EquipIdx;
            double timeLeft = 0;
            if (!ProfileMgr.EquipProfile.IsEquipInStrengthen(SelectedPlane, equipIdx, out timeLeft)) {
                PageMgr.ShowPopPage("PopPage_Strengthen", PageParam.Hash("planeCode", SelectedPlane, "equipIdx", equipIdx));
            }
        }

        /// <summary>
        /// Runs every second while InitPlane finds the current plane in a trial. For an unowned
        /// plane, status 2 writes the remaining time and keeps the timer going, and status 3 writes
        /// the expired text and stops it. Any other status, or an owned plane, clears the text and
        /// stops the timer. The status is read for SelectedPlane.
        /// </summary>
        private void RefreshThemeTime() {
            double leftTime;
            string curPlane = SelectedPlane;
            int planeStatus = ProfileMgr.SeasonManualProfile.CheckExperiencePlaneStatus(curPlane, out leftTime);
            if (!ProfileMgr.PlaneProfile.IsPlaneOwned(curPlane)) {
                if (planeStatus == 2) {
                    ThemePlaneTime = LanguageManager.GetAddColonValue("TestPeriodLeft") + TimeFormatter.FormatTime(leftTime);
                }else if (planeStatus == 3) {
                    CancelInvoke("RefreshThemeTime");
                    ThemePlaneTime = LanguageManager.GetAddColonValue("TestPeriodLeft") + LanguageManager.GetValue("AlreadyExpired");
                } else {
                    CancelInvoke("RefreshThemeTime");
                    ThemePlaneTime = String.Empty;
                }
            } else {
                CancelInvoke("RefreshThemeTime");
                ThemePlaneTime = String.Empty;
            }
        }
        
        /// <summary>
        /// Ticks every second for a usable shown egg plane, and an owned egg plane clears the text
        /// and stops. A positive time is shown as time remaining. Exactly zero shows the expired
        /// text, stops the timer and calls Refresh; if the previous tick was above zero, the
        /// strengthen and pay popups are closed first. A negative time clears the text, stops and
        /// refreshes. Example: ticks of 2, 1 and 0 close the popups on the third tick, while a
        /// first tick of 0 with _lastEggTime at 0 does not.
        /// </summary>
        private void RefreshEggPlaneTime() {
            string eggPlaneCode = ProfileMgr.LocalUserProfile.GetShownEggPlane(Han.Inst.CurrentPlaneCode);
            if (ProfileMgr.EggPlaneProfile.OwnEggPlane(eggPlaneCode)) {
                EggPlaneTime = null;
                CancelInvoke("RefreshEggPlaneTime");
                return;
            }
            double leftTime = ProfileMgr.EggPlaneProfile.GetRentingEggPlaneLeftTime(eggPlaneCode);
            if (leftTime > 0) {
                EggPlaneTime = LanguageManager.GetValue("RemainingUseTime", TimeFormatter.FormatTime(leftTime));
            } else if (leftTime == 0) {
                if (_lastEggTime > 0) {
                    ClosePageWhenEggEnd();
                }
                EggPlaneTime = LanguageManager.GetValue("RemainingUseTime", LanguageManager.GetValue("AlreadyExpired"));
                CancelInvoke("RefreshEggPlaneTime");
                Refresh();
            } else {
                EggPlaneTime = null;
                CancelInvoke("RefreshEggPlaneTime");
                Refresh();
            }
            // Reached by every branch except the owned case, which returns early.
            _lastEggTime = leftTime;
        }
     
        /// <summary>
        /// Plane whose equipment the page shows, by default the plane Han has loaded. Refresh and
        /// most other lookups here go through it, so an override redirects them.
        /// </summary>
        protected virtual string SelectedPlane => Han.Inst.CurrentPlaneCode;

        /// <summary>
        /// Rebuilds the header. The name is the shown egg plane's full name if there is one,
        /// otherwise the plane's, followed by the plane nature in full-width parentheses. All timer
        /// texts and the tip are cleared, and both timers are cancelled before at most one
        /// restarts, so switching planes does not leave the previous countdown running. Branches in
        /// order: a trial plane gets the theme timer; otherwise a shown egg plane gets its icon
        /// plus either the egg timer or a one-off text; otherwise an unowned plane gets the
        /// not-purchased tip.
        /// </summary>
        private void InitPlane() {
            IsThemePlane = CfgDataCollection.GetSeasonManualCfgData().IsSeasonThemePlane(SelectedPlane);

            string eggPlaneCode = ProfileMgr.LocalUserProfile.GetShownEggPlane(Han.Inst.CurrentPlaneCode);
            string name = eggPlaneCode.IsNullOrWhiteSpace() ? LocalizeUtils.GetPlaneFullName(SelectedPlane) : LocalizeUtils.GetPlaneFullName(eggPlaneCode);
            PlaneName = name + "（" + LocalizeUtils.GetPlaneNature(CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneNature(SelectedPlane)) + "）";
            PlaneOwn = ProfileMgr.PlaneProfile.IsPlaneUsable(SelectedPlane, true);
            ThemePlaneTime = String.Empty;
            Tip = string.Empty;
            EggPlaneTime = string.Empty;
            EggActIcon = string.Empty;
            CancelInvoke("RefreshThemeTime");
            CancelInvoke("RefreshEggPlaneTime");
            if (ProfileMgr.SeasonManualProfile.IsPlaneExperiencing(Han.Inst.CurrentPlaneCode)) {
                InvokeRepeating("RefreshThemeTime", 0, 1);
            }
            else if (!eggPlaneCode.IsNullOrWhiteSpace())
            {
                EggPlaneAttrAddCfgItem config = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneAttrAdd(eggPlaneCode);
                EggActIcon = config.Icon;
                if (ProfileMgr.EggPlaneProfile.CanUseEggPlane(eggPlaneCode)) {
                    InvokeRepeating("RefreshEggPlaneTime", 0, 1);
                }
                else {
                    // For an egg plane that cannot be used, -1 leaves the text empty and any other
                    // value shows it as expired. For example, 0 shows the expired text without
                    // starting the timer.
                    double leftTime = ProfileMgr.EggPlaneProfile.GetRentingEggPlaneLeftTime(eggPlaneCode);
                    EggPlaneTime = leftTime == -1 ? String.Empty : LanguageManager.GetValue("RemainingUseTime", LanguageManager.GetValue("AlreadyExpired"));
                }
            }
            else {
                if (!ProfileMgr.PlaneProfile.IsPlaneOwned(Han.Inst.CurrentPlaneCode)) {
                    Tip = LanguageManager.GetValue("NotPurchasedPlane");
                }
            }
        }
        
        /// <summary>
        /// Rebuilds the active tab from profile data: the installed item, the score, the strengthen
        /// state and pulse, and then the spare list. It returns immediately while SelectedPlane is
        /// null or empty.
        /// </summary>
        public void Refresh() {
            if (string.IsNullOrEmpty(SelectedPlane)) {
                return;
            }
            
            EquipmentType type = typeList[ActiveIndex];
            // A plane that is not usable shows an empty slot even if it has an active equipment
            // record.
            EquipIdx = ProfileMgr.PlaneProfile.IsPlaneUsable(SelectedPlane, true) ? ProfileMgr.EquipProfile.GetActiveEquipment(SelectedPlane, type) : string.Empty;
            RotationActive = type == EquipmentType.Wing || type == EquipmentType.Tail;
            string eggPlaneCode = ProfileMgr.LocalUserProfile.GetShownEggPlane(SelectedPlane);
            string mixedPlaneCode = eggPlaneCode.IsNullOrWhiteSpace() ? SelectedPlane : eggPlaneCode;
            // The score belongs to the shown egg plane when there is one, matching the name
            // InitPlane builds.
            PlaneScore = ProfileMgr.PlaneProfile.GetPlaneScore(mixedPlaneCode);
            
            // Empty slot: shows the not-installed icon for the tab type, clears strengthening and
            // clears the strengthen particles.
            if (string.IsNullOrEmpty(EquipIdx)) {
                IsStrengthening = false;
                NullIcon = UIDataUtils.GetEquipmentNoInstallIcon(type);
                ControlParticle();
            } else {
                EquipmentRecordIndexDetail detail = EquipmentRecordIndexDetail.DissectToDetail(EquipIdx);
                string icon = UIDataUtils.GetEquipmentIcon(detail.equipType, detail.level, detail.effectIdx);          
                // The background name appends the level to a fixed prefix, so level 3 gives
                // Tab_Bg_03.
                string bkg = string.Concat("Tab_Bg_0", detail.level.ToString());
                string natureIcon = UIDataUtils.GetEquipmentNatureIcon(detail.nature);
                string equipName = LocalizeUtils.GetEquipmentName(detail);
                EquipmentEffect equipEffect = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentEffect(detail.equipType, detail.effectIdx);
                float attrValue = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(detail.code, detail.level, detail.idxInLevel, detail.effectIdx);
                // The fractional attribute value is multiplied by 100, so 0.25 shows as +25%.
                string attrStr = LocalizeUtils.GetEquipmentEffect(equipEffect) + " +" + (attrValue * 100).ToString() + "%";
                EquipmentName = equipName;
                EquipAttr = attrStr;
                Icon = icon;
                EquippedBKG = bkg;
                NatureIcon = natureIcon;
                // From here on, type is the installed item's own type, which selects the spare
                // list below.
                type = detail.equipType;
                double timeLeft;
                IsStrengthening = ProfileMgr.EquipProfile.IsEquipInStrengthen(SelectedPlane, EquipIdx, out timeLeft);
                // While strengthening, the pulse starts from full opacity and the countdown is
                // shown. The attribute text adds the strengthen modulus to the base value, so 0.25
                // plus 0.25 shows +50%.
                if (IsStrengthening) {
                    AlphaNum = 1;
                    if (curTween != null) {
                        curTween.Restart();
                    }
                    else {
                        // Moves alpha from its current value to 0.7 over 0.8 seconds and back,
                        // looping without end until rewound.
                        curTween = DOTween.To(() => AlphaNum, x => AlphaNum = x, 0.7f, 0.8f).SetLoops(-1, LoopType.Yoyo);
                    }
                    StrengthenStatus = LanguageManager.GetValue("InStrengthening");
                    StrengthenTimLeftHint = LanguageManager.GetValue("StrengthenRemain");
                    StrengthenTimLeftValue = TimeFormatter.FormatTime(timeLeft);
                    EquipAttr = LocalizeUtils.GetEquipmentEffect(equipEffect) + " +" + ((attrValue + CfgDataCollection.GetEquipmentAttrCfgData().GetStrengthenModulus(detail.code, detail.level, detail.effectIdx)) * 100).ToString() + "%";
                }
                else {
                    // DOTween's Rewind returns the tween to its start and pauses it, and AlphaNum
                    // is also set back to 1.
                    if (curTween != null) {
                        AlphaNum = 1;
                        curTween.Rewind();
                    }
                    StrengthenStatus = LanguageManager.GetValue("Strengthen");
                    StrengthenTimLeftHint = String.Empty;
                    StrengthenTimLeftValue = String.Empty;
                    EquipAttr = LocalizeUtils.GetEquipmentEffect(equipEffect) + " +" + (attrValue * 100).ToString() + "%";
                }
            }

            // Spare items of this type come from storage. Invalid records are dropped, the rest go
            // through PopPage_EquipmentPageModel.ListCompare, and only items whose nature matches
            // the plane get a row. The list is only built for a usable plane.
            List<string> idxList = ProfileMgr.EquipProfile.GetSpareEquipList(type);
            //可换列表只保留当前机型适用的
            PlaneNature nature = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneNature(SelectedPlane);
            int itemIdx = 0;
            if (ProfileMgr.PlaneProfile.IsPlaneUsable(SelectedPlane, true)) {
                List<EquipmentRecordIndexDetail> spareDetailList = new List<EquipmentRecordIndexDetail>();
                for (int i = 0; i < idxList.Count; i++) {
                    EquipmentRecordIndexDetail info = EquipmentRecordIndexDetail.DissectToDetail(idxList[i]);
                    if (info.isValid) {
                        spareDetailList.Add(info);
                    }
                }
                PopPage_EquipmentPageModel.ListCompare(spareDetailList);
                for(int i = 0, cnt = spareDetailList.Count; i < cnt; ++i) {
                    if (EquipmentUtils.IsNatureMatch(spareDetailList[i].nature, nature)) {
                        // Rows are requested by position. itemIdx counts only matching items, so
                        // after the loop it equals the number of rows shown.
                        InstallEquipItem item = UIBinding.UIBindingHelper.GetItem<InstallEquipItem>(itemIdx, ItemList);
                        item.SetUp(spareDetailList[i].fullIdx, spareDetailList[i]);
                        item.selectedPlane = SelectedPlane;
                        itemIdx++;
                    }
                }
            }
            // For a usable plane, the hint names the type with either a no-equipment message or an
            // install message, depending on whether any row was filled. For an unusable plane, the
            // egg failure hint appears only when an active egg config exists and its rental time
            // is exactly 0.
            if (ProfileMgr.PlaneProfile.IsPlaneUsable(SelectedPlane, true)) {
                ItemType = itemIdx == 0 ? LanguageManager.GetValue("NoEquipmentTip", LanguageManager.GetValue(type.ToString())) : LanguageManager.GetValue("InstallEquipmentTip", LanguageManager.GetValue(type.ToString()));
            }
            else {
                EggPlaneConfig plane = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                if (plane != null && ProfileMgr.EggPlaneProfile.GetRentingEggPlaneLeftTime(plane.EggPlaneCode) == 0) {
                    ItemType = LanguageManager.GetValue("EggPlaneInstallEquipmentFailedTip");
                }
                else {
                    ItemType = LanguageManager.GetValue("PlaneCannotEquipHint");
                }
            }
            // Removes rows from itemIdx onward that are left over from a longer earlier list. The
            // install area stays visible when either a slot item or a spare row exists.
            PageHepler.RemoveMoreoutItem(itemIdx, ItemList);
            InstallVisible = !String.IsNullOrEmpty(EquipIdx) || itemIdx > 0;
        }

        public override void OnCreate() {

        }

        /// <summary>
        /// Refresh runs first, so IsStrengthening is true again before the per-second timer, which
        /// may already have stopped itself, restarts at zero. The strengthen particles and sound
        /// follow 0.2 seconds later through the shared Invoker.
        /// </summary>
        private void OnStrengthenSuccess() {
            CancelInvoke("RefreshPerSec");
            Refresh();
            InvokeRepeating("RefreshPerSec", 0, 1);
            MonoSingletonAC<Invoker>.Inst.InvokeDelay(() => {
                ControlParticle(false);
            }, 0.2f);
        }

        /// <summary>
        /// With the default argument it clears both effect names. With false it sets the icon and
        /// attribute strengthen effects and plays the strengthen sound; only OnStrengthenSuccess
        /// passes false.
        /// </summary>
        private void ControlParticle(bool needDelete = true) {
            IconParticle = needDelete ? string.Empty : "UIEfx2_qianghuaBig";
            AttrParticle = needDelete ? string.Empty : "UIEfx2_qianghuaAttr";
            if (!needDelete) {
                UnitsAudioHelper.PlayUIClip("equipStrengthen");
            }
        }

        /// <summary>
        /// Hides the strengthen popup and the pay confirm page if they exist and are active, so no
        /// strengthen or purchase dialog stays open once an egg plane's time has run out.
        /// </summary>
        private void ClosePageWhenEggEnd() {
            foreach (string page in new string[]{"PopPage_Strengthen", "PayConfirmPage"}) {
                AbstractPage abPage = PageMgr.GetExistedPage(page);
                if (abPage != null && abPage.isActiveAndEnabled) {
                    abPage.Hide();
                }
            }
        }
        
        /// <summary>
        /// Handles the egg-end message: closes the same popups, then rebuilds the header and the
        /// tab for the plane now loaded.
        /// </summary>
        private void OnEggEndChangeToProtoPlane() {
            ClosePageWhenEggEnd();
            InitPlane();
            Refresh();
        }

        /// <summary>
        /// Polls the strengthen countdown once a second. When IsStrengthening is false, it cancels
        /// its own repeat, resets the pulse, clears the countdown texts and restores the Strengthen
        /// label. While strengthening, it queries the profile again; once the profile reports
        /// completion, IsStrengthening turns false and the next tick runs the stop branch. Example:
        /// a countdown at 2 then 1 is followed by the completion tick and, one tick later, the
        /// timer stops.
        /// </summary>
        private void RefreshPerSec() {
            if (IsStrengthening) {
                _anyStrengthening = true;
            }
            else {
                _anyStrengthening = false;
                CancelInvoke("RefreshPerSec");
                if (curTween != null) {
                    AlphaNum = 1;
                    curTween.Rewind();
                }
            }
            if (!String.IsNullOrEmpty(EquipIdx) && IsStrengthening) {
                double timeLeft = 0;
                IsStrengthening = ProfileMgr.EquipProfile.IsEquipInStrengthen(SelectedPlane, EquipIdx, out timeLeft);
                StrengthenTimLeftValue = TimeFormatter.FormatTime(timeLeft);
            }else{
                // Each text is written only when not already empty, so empty values are not set
                // again every tick.
                if(!String.IsNullOrEmpty(StrengthenTimLeftHint)){
                    StrengthenTimLeftHint = String.Empty;
                }
                if(!String.IsNullOrEmpty(StrengthenTimLeftValue)){
                    StrengthenTimLeftValue = String.Empty;
                }
                StrengthenStatus = LanguageManager.GetValue("Strengthen");
            }
        }

        /// <summary>
        /// model.Idx is a position in the current category's plane list, and a different position
        /// loads that plane with its stored egg plane. The selection is then cleared and the dots,
        /// header and tab are rebuilt, even when the tapped dot is the current plane. The current
        /// plane's category must be a key in _categoryPlanes, or the dictionary indexer throws.
        /// </summary>
        public void OnDotItemSelect(UIBinding.ItemContext itemContext) {
            IdxDotModel model = itemContext as IdxDotModel;
            var shows = _categoryPlanes[CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(SelectedPlane)];
            if (shows.IndexOf(SelectedPlane) != model.Idx) {
                string planeCode = shows[model.Idx];
                Han.Inst.LoadPlane(planeCode, ProfileMgr.LocalUserProfile.GetEggPlane(planeCode), false);
            }
            PageIdxDots.SelectedItem = null;
            RefreshDots();
            InitPlane();
            Refresh();
        }

        /// <summary>
        /// Makes one dot per plane in the current plane's category, filling dots by position and
        /// removing the rest. Experience planes are purple and others blue. Only the dot at the
        /// current plane's position is selected and animated; if the plane is not in the list,
        /// IndexOf gives -1 and no dot is selected. Example: 3 planes and 5 old dots keep dots 0 to
        /// 2 and remove index 3 twice.
        /// </summary>
        private void RefreshDots() {
            int idx = 0;
            var shows = _categoryPlanes[CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(SelectedPlane)];
            int selectIdx = shows.IndexOf(SelectedPlane);
            int count = shows.Count;
            // StopCoroutine by name stops only coroutines started with the string overload, which
            // is how ScaleDotAnim is started, so at most one dot animates at a time.
            StopCoroutine("ScaleDotAnim");
            for (; idx < count; ++idx) {
                IdxDotModel model = UIBinding.UIBindingHelper.GetItem<IdxDotModel>(idx, PageIdxDots);
                string planeCode = shows[idx];
                model.Col = ProfileMgr.SeasonManualProfile.IsExperiencePlane(planeCode) 
                                ? IdxDotModel.Purple : IdxDotModel.BLUE_BUY;
                if (idx == selectIdx) {
                    model.Selected = true;
                    // Unity does not start coroutines on an inactive object, so the animation is
                    // only started while the page is active.
                    if (this.gameObject.activeInHierarchy) {
                        StartCoroutine("ScaleDotAnim", model);
                    }
                }
                else {
                    model.Selected = false;
                    model.Scale = IdxDotModel.DotSize;
                }
                model.Idx = idx;
            }
            while (idx < PageIdxDots.Count) {
                PageIdxDots.Remove(idx);
            }
        }

        /// <summary>
        /// Grows the dot from DotSize to DotChoseSize over one second of real time, unaffected by
        /// Time.timeScale, using an elastic ease-out. Progress is elapsed time over one second,
        /// clamped to 0..1, so at 0.5 s x is 0.5. The loop ends on the first frame at or past one
        /// second, after the scale has been set with x at 1.
        /// </summary>
        private IEnumerator ScaleDotAnim(IdxDotModel dot) {
            dot.Scale = IdxDotModel.DotSize;
            float useTime = 1.0f;
            float initTime = Time.realtimeSinceStartup;
            Vector3 delta = IdxDotModel.DotChoseSize - IdxDotModel.DotSize;
            float deltaTime;
            do {
                yield return null;
                deltaTime = Time.realtimeSinceStartup - initTime;
                float x = Mathf.Clamp(deltaTime/useTime, 0.0f, 1.0f);
                float scaleValue = EasingCurvesUtil.easeOutElastic(0.0f, 1.0f, x);
                dot.Scale = IdxDotModel.DotSize + delta * scaleValue;
            } while (deltaTime < useTime);
            yield return null;
        }

        /// <summary>
        /// Moves offset places through the flat _showPlanes list, then loads that plane and
        /// rebuilds the dots, header and tab. Any index past the end becomes 0 and any index below
        /// 0 becomes the last. With 4 planes, index 3 plus 1 gives 0 and index 0 minus 1 gives 3. A
        /// plane missing from the list starts from -1. Empty param, or no Han, does nothing, and
        /// _showPlanes must not be empty.
        /// </summary>
        public void SwitchPlane(object[] param) {
            if (param.Length == 0) {
                return;
            }
            int offset = (int)param[0];
            if (Han.Exist()) {
                int idx = _showPlanes.IndexOf(SelectedPlane) + offset;
                idx = idx > _showPlanes.Count - 1 ? 0 : idx;
                idx = idx < 0 ? _showPlanes.Count - 1 : idx;
                string planeCode = _showPlanes[idx];
                Han.Inst.LoadPlane(planeCode, ProfileMgr.LocalUserProfile.GetEggPlane(planeCode), true);
                RefreshDots();
                InitPlane();
                Refresh();
            }
        }
        /// <summary>
        /// Both collections are cleared first, because adding an existing category key to the
        /// dictionary again would throw. For each non-negative PlaneCategory, the config plane list
        /// is filtered to planes that are owned or have a usable egg plane, sorted into display
        /// order, appended to _showPlanes and stored under the category. A category with no such
        /// plane still gets an empty list, so looking it up succeeds.
        /// </summary>
        private void InitPlaneList() {
            _showPlanes.Clear();
            _categoryPlanes.Clear();
            List<string> planeList = ProfileMgr.PlaneProfile.GetAllOwnedPlanes();
            foreach (PlaneCategory category in Enum.GetValues(typeof (PlaneCategory))) {
                if (category < 0) {
                    continue;
                }
                List<string> orgList = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneList(category);
                List<string> newList = new List<string>();
                foreach (string org in orgList) {
                    if (planeList.Contains(org) || ProfileMgr.EggPlaneProfile.HasUsableEggPlane(org)) {
                        newList.Add(org);
                    }
                }
                Han.SortPlaneDisplayOrder(newList);

                _showPlanes.AddRange(newList);
                _categoryPlanes.Add(category, newList);
            }
        }
        #endregion //UI
    }
}
