/*
 * Shows a menu that follows a facility model on screen and turns its confirm and cancel taps into
 * build or rebuild requests. Build stores the facility data, the model and the target slot, fills
 * the bound Title and Level, and shows the object. The owner then calls OnUpdate each frame to
 * keep the menu over the model until Hide clears it. On confirm, with no free workers UpgradeNow
 * prices an instant finish in diamonds; otherwise a rebuild goes straight to DoUpgrade and a new
 * build passes a resource purchase first. DoUpgrade sends the request and, on success, leaves the
 * current manipulation state and gives feedback.
 */
using UnityEngine;
using UGUIBinding;
using Configs.CS;
using VelviVo;


namespace Dravinix
{
    /// <summary>
    /// UI binding context whose Title and Level are bound through the UIBinding properties declared
    /// at the end of the class.
    /// </summary>
    public class FacilityBuildMenu : UGUIMonoContext
    {
        public string Title { get => _privateTitleProperty.GetValue(); set => _privateTitleProperty.SetValue(value); }

        public int Level { get => _privateLevelProperty.GetValue(); set => _privateLevelProperty.SetValue(value); }

        private RectTransform _rectTransform;

        private GameObject facilityModel;

        /// <summary>
        /// Kept from Build so that the tap handlers and DoUpgrade read the same facility that the
        /// menu was opened for.
        /// </summary>
        private AirbaseFacilityData FacilityData;

        /// <summary>
        /// Target slot for the request, set by Build and ChangeTargetSlot; a negative value makes
        /// OnTapConfirm refuse to build.
        /// </summary>
        private int slotIndex;

        protected override void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        public void Build(AirbaseFacilityData facilityData, GameObject model, int targetSlotIndex)
        {
            FacilityData = facilityData;
            slotIndex = targetSlotIndex;

            int cfgNumber = AirbaseFacilityUtils.GetFacilityCfgNumber(facilityData.CfgId, facilityData.HasProduct);
            Title = LocalizeUtils.GetAirbaseFacilityName(facilityData.CfgId, cfgNumber);
            // Clamped to at least 1, so a facility at level 0 (not yet built) shows level 1;
            // UpgradeNow later reads this Level to pick the rebuild config.
            Level = Mathf.Max(1, facilityData.Level);

            facilityModel = model;

            // Names the object after the config id so each open menu can be told apart in the
            // hierarchy.
            name = $"{nameof(FacilityBuildMenu)}_{facilityData.CfgId}";

            // Moves the menu last among its siblings, which draws it above the other UI under the
            // same parent.
            transform.SetAsLastSibling();
            gameObject.SetActive(true);
        }

        public void ChangeTargetSlot(int newSlotIndex)
        {
            slotIndex = newSlotIndex;
        }

        public void Hide()
        {
            facilityModel = null;
            gameObject.SetActive(false);
        }
        public void OnUpdate(Camera mainCamera, RectTransform parentRect)
        {
            // Unity's bool conversion is false both for null and for a destroyed object, so the
            // menu stops moving after Hide or after the model is destroyed.
            if (!facilityModel)
            {
                return;
            }

            UpdatePosition(mainCamera, parentRect);
        }

        private void UpdatePosition(Camera mainCamera, RectTransform parentRect)
        {
            Vector3 worldPos = facilityModel.transform.position;
            Vector2 anchorPos = Vector2.zero;
            // When the conversion reports failure the menu keeps its previous anchored position.
            if (AirbaseFacilityUtils.GetAnchoredPosition(mainCamera, PageMgr.UICam, parentRect, worldPos, ref anchorPos))
            {
                _rectTransform.anchoredPosition = anchorPos;
            }
        }

        private void OnTapCancel()
        {
            Hide();
            // Cancelling both hides the menu and leaves the current manipulation state, so the
            // placement flow ends as well.
            MnpltHelper.ExitCurrentState();
        }

        private void OnTapConfirm()
        {
            if (slotIndex < 0)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("ConnotBuildTip");
                return;
            }

            var airbaseProfile = ProfileMgr.AirbaseProfile;
            // With no free worker, the player is offered an instant finish paid in diamonds; the
            // tip key differs only by whether the facility is already built.
            if (airbaseProfile.GetWorkerNum() <= 0)
            {
                if (FacilityData.IsBuild)
                {
                    UpgradeNow("CompleteUpgrade_Tip");
                }
                else
                {
                    UpgradeNow("CompleteBuild_Tip");
                }
                return;
            }

            // A rebuild skips the resource purchase and sends the request at once.
            if (FacilityData.NeedRebuild)
            {
                DoUpgrade(false);
                return;
            }
            // A new build is always charged the UpgradeNeed of the level-1 config; DoUpgrade runs
            // only from the purchase success callback.
            var airbaseCfg = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(FacilityData.CfgId, 1);
            var purWorkflow = Singleton<PurchaseWorkflow>.Inst;
            purWorkflow.StartPurchase(airbaseCfg.UpgradeNeed,
                () =>
                {
                    DoUpgrade(false);
                }
            );
        }

        private void DoUpgrade(bool finishNow, int diamond = 0)
        {
            bool needRebuild = FacilityData.NeedRebuild;
            // Read before the request because Hide sets facilityModel to null, and the success
            // callback still needs the position for the sound.
            var facilityPos = facilityModel.transform.position;

            if (needRebuild)
            {
                var action = ProfileMgr.AirbaseProfile.ReBuildFacility(FacilityData.Id, slotIndex, finishNow);
                action.OnRequestSuccess((t) =>
                {
                    MnpltHelper.ExitCurrentState();
                    if (finishNow)
                    {
                        string tip = LanguageManager.GetAddColonValue("ReBuildSuccess") + LocalizeUtils.GetAirbaseFacilityName(FacilityData.CfgId);
                        MonoSingletonAC<TipsMgr>.Inst.Create(tip);
                    }
                    else
                    {
                        UnitsAudioHelper.PlayClip("BuildAirbaseStart", facilityPos);
                    }
                    GA.GameAnalysis.GA_AirbaseFacilityOperate(FacilityData.FacilityType, 3);
                });
            }
            else
            {
                // Taken before the request so it reflects the level at tap time; only then is the
                // first-build analytics event sent.
                bool isBuild = FacilityData.Level == 0;
                int lastLevel = 0;
                var action = ProfileMgr.AirbaseProfile.BuildFacility(FacilityData.CfgId, slotIndex, finishNow);
                action.OnRequestSuccess((t) =>
                {
                    MnpltHelper.ExitCurrentState();
                    if (finishNow)
                    {
                        string tip = LanguageManager.GetAddColonValue("BuildSuccess") + LocalizeUtils.GetAirbaseFacilityName(FacilityData.CfgId);
                        MonoSingletonAC<TipsMgr>.Inst.Create(tip);

                        GA.GameAnalysis.GA_UpgradeFacilityNow(diamond);
                    }
                    else
                    {
                        UnitsAudioHelper.PlayClip("BuildAirbaseStart", facilityPos);
                    }

                    if (isBuild)
                    {
                        GA.GameAnalysis.GA_AirbaseFacilityOperate(FacilityData.FacilityType, 1);
                    }

                    GA.GameAnalysis.GA_AirbaseFacilityUpgrade(FacilityData, lastLevel + 1, diamond);
                });
            }
        }

        /// <summary>
        /// Price is the config's upgrade time in minutes times the misc per-minute rate, rounded
        /// up, plus diamonds for missing resources; e.g. 90 s at rate 3 gives 1.5 × 3 = 4.5, so 5.
        /// Confirming runs a diamond purchase and then DoUpgrade(true) with that price.
        /// </summary>
        private void UpgradeNow(string tip)
        {
            // A rebuild uses the config at the displayed Level; a new build uses level 1.
            int nextLevel = FacilityData.NeedRebuild ? Level : 1;
            var config = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(FacilityData.CfgId, nextLevel);
            int totalSecond = config.UpgradeSecond;
            int diamond = Mathf.CeilToInt(totalSecond / 60f * CfgDataCollection.GetMiscCfgData().DM_AirbaseTime);
            var constConfigs = config.UpgradeNeed;
            diamond += ResHelper.CalDiamondForMissing(constConfigs);

            PayConfirmPage.ShowPayPage("FinishNow", LanguageManager.GetValue(tip, diamond), string.Empty, () =>
            {
                var purWorkflow = Singleton<PurchaseWorkflow>.Inst;
                purWorkflow.StartPurchase(new ResCost("diamond", diamond), () =>
                {
                    DoUpgrade(true, diamond);
                });
            }, new ResCost("diamond", diamond), string.Empty);
        }

        /// <summary>
        /// Backing bindings for Title and Level; the public properties only forward to GetValue and
        /// SetValue.
        /// </summary>
        readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();

        readonly UIBinding.IntProperty _privateLevelProperty = new UIBinding.IntProperty();
    }
}
