/*
 * Floating action menu for a facility or hangar plane placed on the airbase. Show subscribes to
 * the "AirbaseProfileUpdate" message so Refresh rewrites the title, level and plane type text
 * whenever the profile changes. Hide clears Facility and removes that listener. While Facility is
 * set, the owner calls OnUpdate each frame, which rechecks the season end, moves the menu over the
 * facility and recomputes the progress bar, button visibility and output icons from
 * BoundFacilityData. The tap handlers check the season end, ask for confirmation on destructive
 * actions through DialogPage, and send cancel, finish, recycle and collect requests to the airbase
 * profile.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UGUIBinding;
using VelviVo;
using Cysharp.Threading.Tasks;

namespace Dravinix
{
    public class FacilityOperateMenu : UGUIMonoContext
    {
        public string Title { get => _privateTitleProperty.GetValue(); set => _privateTitleProperty.SetValue(value); }

        public string Level { get => _privateLevelProperty.GetValue(); set => _privateLevelProperty.SetValue(value); }

        public float Progress { get => _privateProgressProperty.GetValue(); set => _privateProgressProperty.SetValue(value); }

        public string ProgressText { get => _privateProgressTextProperty.GetValue(); set => _privateProgressTextProperty.SetValue(value); }

        public Vector2 ProgressPos { get => _privateProgressPosProperty.GetValue(); set => _privateProgressPosProperty.SetValue(value); }

        public bool ShowProgress { get => _privateShowProgressProperty.GetValue(); set => _privateShowProgressProperty.SetValue(value); }

        public bool CancelBtnVisible { get => _privateCancelBtnVisibleProperty.GetValue(); set => _privateCancelBtnVisibleProperty.SetValue(value); }

        public bool AccelerateBtnVisible { get => _privateAccelerateBtnVisibleProperty.GetValue(); set => _privateAccelerateBtnVisibleProperty.SetValue(value); }

        public bool UpgradeBtnVisible { get => _privateUpgradeBtnVisibleProperty.GetValue(); set => _privateUpgradeBtnVisibleProperty.SetValue(value); }

        public bool InfoBtnVisible { get => _privateInfoBtnVisibleProperty.GetValue(); set => _privateInfoBtnVisibleProperty.SetValue(value); }

        public bool ArrangeBtnVisible { get => _privateArrangeBtnVisibleProperty.GetValue(); set => _privateArrangeBtnVisibleProperty.SetValue(value); }

        public bool OutputBtnVisible { get => _privateOutputBtnVisibleProperty.GetValue(); set => _privateOutputBtnVisibleProperty.SetValue(value); }

        public bool RecycleBtnVisible { get => _privateRecycleBtnVisibleProperty.GetValue(); set => _privateRecycleBtnVisibleProperty.SetValue(value); }

        public bool CantStorage { get => _privateCantStorageProperty.GetValue(); set => _privateCantStorageProperty.SetValue(value); }

        public string OutputIcon { get => _privateOutputIconProperty.GetValue(); set => _privateOutputIconProperty.SetValue(value); }

        public string OutputBgIcon { get => _privateOutputBgIconProperty.GetValue(); set => _privateOutputBgIconProperty.SetValue(value); }

        public bool CantConfig { get => _privateCantConfigProperty.GetValue(); set => _privateCantConfigProperty.SetValue(value); }

        public bool IsBuild { get => _privateIsBuildProperty.GetValue(); set => _privateIsBuildProperty.SetValue(value); }

        public string PlaneNature { get => _privatePlaneNatureProperty.GetValue(); set => _privatePlaneNatureProperty.SetValue(value); }

        private RectTransform _rectTransform;

        /// <summary>
        /// Refreshed at the start of each OnUpdate and read by RefreshBtns in the same frame; it
        /// hides the progress bar and the cancel and accelerate buttons once the season has ended.
        /// </summary>
        private bool isSeasonEnd;

        /// <summary>
        /// Set by Show and cleared by Hide; OnUpdate and Refresh do nothing while it is null.
        /// </summary>
        public AirbaseFacility Facility { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            _rectTransform = GetComponent<RectTransform>();
        }

        public void Show(AirbaseFacility facility)
        {
            // The listener is added before the same-facility check, so a repeated Show for the
            // current facility subscribes but does not refresh.
            Messenger.AddListener("AirbaseProfileUpdate", Refresh);

            if (Facility == facility)
                return;
            Facility = facility;
            Refresh();
        }

        private void Refresh()
        {
            // The this == null test uses Unity's equality, which treats a destroyed component as
            // null, so a profile message arriving after destruction does nothing.
            if (Facility == null || this == null)
                return;

            // Hangar planes show plane name, a colored category level and a type line; other
            // facilities show facility name and numeric level with an empty type line.
            var planeFacility = Facility as AirbaseHangarPlane;
            if (planeFacility != null)
            {
                var etcInfo = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeFacility.PlaneCode);

                Title = LocalizeUtils.GetPlaneName(planeFacility.PlaneCode);

                var colorStr = ColorUtility.ToHtmlStringRGB(UIDataUtils.GetPlaneClassTextColor(etcInfo.Category));
                Level = LocalizeUtils.FormatStringHighlight(LanguageManager.GetValue("Lev", etcInfo.Category.ToString()), "#" + colorStr);

                PlaneNature = LanguageManager.GetAddColonValue("Type") + LocalizeUtils.GetPlaneNature(etcInfo.Nature);
            }
            else
            {
                Title = AirbaseFacilityUtils.GetFacilityName(Facility.FacilityId, Facility.type);
                Level = LanguageManager.GetValue("Lev", Facility.BoundFacilityData.Level);
                PlaneNature = string.Empty;
            }

            gameObject.SetActive(true);
            transform.SetAsLastSibling();
            // CantConfig records the season end at refresh time; OnTapArrange uses it to refuse
            // arranging.
            CantConfig = ProfileMgr.AirbaseSeasonProfile.CheckSeasonEnd(false);
        }

        public void Hide()
        {
            Facility = null;
            gameObject.SetActive(false);
            Messenger.RemoveListener("AirbaseProfileUpdate", Refresh);
        }

        public void OnUpdate(Camera mainCamera, RectTransform parentRect)
        {
            if (Facility == null)
                return;

            isSeasonEnd = ProfileMgr.AirbaseSeasonProfile.CheckSeasonEnd(false);
            UpdatePosition(mainCamera, parentRect);

            var data = Facility.BoundFacilityData;
            // Without bound data every button and the progress bar are hidden.
            if (data == null)
            {
                InfoBtnVisible = false;
                ShowProgress = false;
                CancelBtnVisible = false;
                AccelerateBtnVisible = false;
                UpgradeBtnVisible = false;
                ArrangeBtnVisible = false;
                OutputBtnVisible = false;
                RecycleBtnVisible = false;
                IsBuild = false;
                return;
            }
            IsBuild = false;
            // Enemy facilities can only be inspected, so Info is the only visible button.
            if (Facility.IsEnemy)
            {
                InfoBtnVisible = true;
                ShowProgress = false;
                CancelBtnVisible = false;
                AccelerateBtnVisible = false;
                UpgradeBtnVisible = false;
                ArrangeBtnVisible = false;
                OutputBtnVisible = false;
                RecycleBtnVisible = false;
                return;
            }

            bool hasProduct = data.HasProduct;

            var state = data.GetUpgradeState(out var blockReason, out var groupId);
            ShowProgress = state == AirbaseFacilityUpgradeState.Upgrading;
            if (ShowProgress)
            {
                if (isSeasonEnd)
                {
                    ShowProgress = false;
                }
                else
                {
                    float realTime = Time.realtimeSinceStartup;
                    // Remaining time is measured against Unity's realtime clock and clamped at 0;
                    // e.g. 45.3 s left of a 120 s upgrade shows ceil 46 as text and progress 1 −
                    // 45.3/120 ≈ 0.62.
                    float totalLeft = Mathf.Max(0f, data.UpgradeFinishUnityTime - realTime);
                    int ceilLeft = Mathf.CeilToInt(totalLeft);
                    // Under one second remaining, the text is cleared instead of showing a zero
                    // time.
                    ProgressText = ceilLeft >= 1 ? TimeFormatter.FormatTime(ceilLeft) : string.Empty;
                    // A rebuild is timed by the current level config, an upgrade by the next level
                    // config; Max(1, …) avoids dividing by zero.
                    int totalDuration = data.InRebuilding ? data.Config.UpgradeSecond : data.NextLevelConfig.UpgradeSecond;
                    totalDuration = Mathf.Max(1, totalDuration);
                    Progress = 1f - Mathf.Clamp01(totalLeft / totalDuration);
                    // Marks the progress as a build rather than an upgrade for a level-0 facility
                    // or one being or needing rebuilt.
                    IsBuild = data.Level <= 0 || data.InRebuilding || data.NeedRebuild;
                }
            }

            RefreshBtns(data, state);

            if (hasProduct)
            {
                CheckOutput(data);
            }
        }

        /// <summary>
        /// Cancel and Accelerate appear only during an upgrade before season end, and Info replaces
        /// them otherwise. Recycle needs a defense facility that is not upgrading, Upgrade needs no
        /// upgrade in progress, Arrange appears for the two anti-air types and Output for built
        /// facilities that produce.
        /// </summary>
        private void RefreshBtns(AirbaseFacilityData data, AirbaseFacilityUpgradeState state)
        {
            if (!isSeasonEnd && state == AirbaseFacilityUpgradeState.Upgrading)
            {
                CancelBtnVisible = true;
                AccelerateBtnVisible = true;
                InfoBtnVisible = false;
            }
            else
            {
                CancelBtnVisible = false;
                AccelerateBtnVisible = false;
                InfoBtnVisible = true;
            }
            bool isFacilityUpgrading = Facility.IsFacilityUpgrading();
            RecycleBtnVisible = CfgDataCollection.GetAirbaseFacilityCfgData().IsDefenseFacility(Facility.BoundFacilityData.CfgId) && !isFacilityUpgrading;
            UpgradeBtnVisible = !isFacilityUpgrading;
            ArrangeBtnVisible = data.FacilityType == AirbaseFacilityType.AA_MISSILE || data.FacilityType == AirbaseFacilityType.AA_AAA;
            OutputBtnVisible = data.Level > 0 && data.HasProduct;
        }

        private void CheckOutput(AirbaseFacilityData data)
        {
            // Storage is full when the held amount of the produced resource has reached the
            // profile's limit for it.
            CantStorage = ResHelper.GetResAmount(data.ProduceResId) >= ProfileMgr.AirbaseProfile.GetStorageLimit(data.ProduceResId);
            bool isEmpty = data.IsEmpty;
            // A full store picks the first background; otherwise the background differs by whether
            // the facility has output waiting.
            if (CantStorage)
            {
                OutputBgIcon = "AirBase_Btn_Base_02";
            }
            else
            {
                OutputBgIcon = isEmpty ? "AirBase_Btn_Base_03" : "AirBase_Btn_Base_01";
            }
            OutputIcon = UIDataUtils.GetAirbaseOutputBubbleIcon(data.FacilityType, isEmpty);
        }

        private void UpdatePosition(Camera mainCamera, RectTransform parentRect)
        {
            Vector3 worldPos = Facility.transform.position;
            Vector2 anchorPos = Vector2.zero;
            if (GetAnchoredPosition(mainCamera, parentRect, worldPos, ref anchorPos))
            {
                _rectTransform.anchoredPosition = anchorPos;
            }
        }
        private bool GetAnchoredPosition(Camera mainCamera, RectTransform parentRect, Vector3 worldPos, ref Vector2 anchorPos)
        {
            return AirbaseFacilityUtils.GetAnchoredPosition(mainCamera, PageMgr.UICam, parentRect, worldPos, ref anchorPos);
        }

        private void OnTapCancel()
        {
            // A facility that is being rebuilt is cancelled at once; other cancels go through a
            // confirmation dialog whose texts depend on IsBuild.
            if (Facility.BoundFacilityData.InRebuilding)
            {
                CancelUpgrade();
            }
            else
            {
                string title = Facility.BoundFacilityData.IsBuild ? LanguageManager.GetValue("StopUpgrade") : LanguageManager.GetValue("CancelBuild");
                string tip = Facility.BoundFacilityData.IsBuild ? LanguageManager.GetValue("StopUpgradeTip") : LanguageManager.GetValue("CancelProduction_Tip");

                DialogPage.Show(title, tip, null, "Cancel", null, "Ok", () =>
                {
                    CancelUpgrade();
                }, true, true, null, "H_BTN_Red_S");
            }
        }

        private void CancelUpgrade()
        {
            ProfileMgr.AirbaseProfile.CancelUpgrade(Facility.FacilityId).Forget();
        }

        private void OnTapAccelerate()
        {
            if (ProfileMgr.AirbaseSeasonProfile.CheckSeasonEnd()) return;
            var data = Facility.BoundFacilityData;
            var timeManager = MonoSingleton<TimeManager>.Inst;
            // Remaining time comes from the server timestamp, and the price uses the same
            // per-minute formula as the build menu; e.g. 150 left at rate 2 gives 2.5 × 2 = 5
            // diamonds.
            double left = data.UpgradeFinishTime - timeManager.ServerTimestamp;
            int diamond = Mathf.CeilToInt((float)left / 60f * CfgDataCollection.GetMiscCfgData().DM_AirbaseTime);

            string title = "FinishNow";
            string tip = LanguageManager.GetValue(data.IsBuild ? "CompleteProjectUpgrade_Tip" : "CompleteProjectBuild_Tip", diamond, LanguageManager.GetValue("Upgrade"));
            // After confirmation, a diamond purchase runs; only its success sends FinishUpgrade,
            // and the analytics event waits for that request to succeed.
            PayConfirmPage.ShowPayPage(title, tip, string.Empty, () =>
            {
                var purWorkflow = Singleton<PurchaseWorkflow>.Inst;
                purWorkflow.StartPurchase(new ResCost("diamond", diamond), () =>
                {
                    var action = ProfileMgr.AirbaseProfile.FinishUpgrade(data.Id);
                    action.OnRequestSuccess((t) =>
                    {
                        GA.GameAnalysis.GA_AirbaseUpgradeDiamondConsume(diamond);
                    });
                });
            }, new ResCost("diamond", diamond), string.Empty);
        }

        private void OnTapUpgrade()
        {
            if (ProfileMgr.AirbaseSeasonProfile.CheckSeasonEnd()) return;
            PageMgr.ShowPopPage("PopPage_UpgradeFacility", PageParam.Hash(
                "facilityData", Facility.BoundFacilityData
            ));
        }

        private void OnTapInfo()
        {
            // The facility is looked up again in the profile by id, and nothing is shown if it is
            // missing; cup facilities open the cup page, others the facility info page.
            AirbaseFacilityData facility = ProfileMgr.AirbaseProfile.GetFacility(Facility.FacilityId);
            if (facility != null)
            {
                if (facility.CommonType == AirbaseFacilityCommonType.Cup)
                {
                    var resId = ResId.GetAirbaseCupResId(Facility.BoundFacilityData.CfgId);
                    PageMgr.ShowTipPage("PopPage_AirbaseCup", PageParam.Hash(
                        "resId", resId,
                        "isMySelf", !Facility.IsEnemy
                    ));
                }
                else
                {
                    PageMgr.ShowTipPage("PopPage_AirbaseFacility", PageParam.Hash(
                        "FacilityId", Facility.FacilityId
                    ));
                }
            }
        }

        private void OnTapArrange()
        {
            // CantConfig is the season-end flag stored by Refresh.
            if (CantConfig)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("BattlePassEnd_Tip");
                return;
            }

            // AA_AAA opens the attack-plane chooser; any other type, in practice AA_MISSILE since
            // only these two show the button, opens the defense-plane chooser.
            if (Facility.type == AirbaseFacilityType.AA_AAA)
            {
                PageMgr.ShowPopPage("PopPage_ChooseAirbaseAttackPlane");
            }
            else
            {
                PageMgr.ShowPopPage("PopPage_ChooseAirbaseDefensePlane");
            }
        }
        private void OnTapOutput()
        {
            // When storage is full, a tip is shown instead of collecting; _rectTransform is passed
            // along with the data to the collect call.
            if (CantStorage)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("RepositoryFull_Tip");
                return;
            }
            ProfileMgr.AirbaseProfile.ReceiveProducts(Facility.BoundFacilityData, _rectTransform);
        }

        private void OnTapRecycle()
        {
            if (ProfileMgr.AirbaseSeasonProfile.CheckSeasonEnd())
                return;

            DialogPage.Show("Kickout", "BuildingRemoveTip", null, "Cancel", null, "Ok", () =>
            {
                DoRecycle();
            }, true, true, null, "H_BTN_Red_S");
        }

        /// <summary>
        /// Id and type are copied before the request so the success callback does not read
        /// Facility, which Hide sets to null; on success the build page opens focused on this
        /// facility id.
        /// </summary>
        private void DoRecycle()
        {
            int id = Facility.FacilityId;
            var facilityType = Facility.BoundFacilityData.FacilityType;
            var action = ProfileMgr.AirbaseProfile.RecycleFacility(id);
            action.OnRequestSuccess((t) =>
            {
                PageMgr.ShowPopPage("PopPage_AirbaseBuild", PageParam.Hash(
                    "index", 1,
                    "focusFacilityId", id
                ));

                GA.GameAnalysis.GA_AirbaseFacilityOperate(facilityType, 2);
            });
        }

        /// <summary>
        /// Backing bindings for the public properties above; each public property only forwards to
        /// its GetValue and SetValue.
        /// </summary>
        readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();

        readonly UIBinding.Property<string> _privateLevelProperty = new UIBinding.Property<string>();

        readonly UIBinding.FloatProperty _privateProgressProperty = new();

        readonly UIBinding.Property<string> _privateProgressTextProperty = new UIBinding.Property<string>();

        readonly UIBinding.Vector2Property _privateProgressPosProperty = new();

        readonly UIBinding.BoolProperty _privateShowProgressProperty = new();

        readonly UIBinding.BoolProperty _privateCancelBtnVisibleProperty = new();

        readonly UIBinding.BoolProperty _privateAccelerateBtnVisibleProperty = new();

        readonly UIBinding.BoolProperty _privateUpgradeBtnVisibleProperty = new();

        readonly UIBinding.BoolProperty _privateInfoBtnVisibleProperty = new();

        readonly UIBinding.BoolProperty _privateArrangeBtnVisibleProperty = new();

        readonly UIBinding.BoolProperty _privateOutputBtnVisibleProperty = new();

        readonly UIBinding.BoolProperty _privateRecycleBtnVisibleProperty = new();

        readonly UIBinding.BoolProperty _privateCantStorageProperty = new UIBinding.BoolProperty();

        readonly UIBinding.Property<string> _privateOutputIconProperty = new UIBinding.Property<string>();

        readonly UIBinding.Property<string> _privateOutputBgIconProperty = new UIBinding.Property<string>();

        readonly UIBinding.BoolProperty _privateCantConfigProperty = new UIBinding.BoolProperty();

        readonly UIBinding.BoolProperty _privateIsBuildProperty = new UIBinding.BoolProperty();

        readonly UIBinding.Property<string> _privatePlaneNatureProperty = new UIBinding.Property<string>();
    }
}
