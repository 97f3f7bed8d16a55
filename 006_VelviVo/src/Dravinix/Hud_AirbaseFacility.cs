/*
 * Drives a HUD bubble that follows one airbase facility on screen and exposes its state as
 * UIBinding properties for the bound view. Setup attaches a facility and can start a recover
 * animation when the profile lists that facility as ruined. While the recover tween runs, OnUpdate
 * only repositions the bubble. Otherwise each OnUpdate hides the bubble for a selected facility,
 * follows the facility on screen, and refreshes upgrade progress, product output and
 * plane-configuration badges from its bound data. Tap handlers collect products or select the
 * facility, and a selected facility hides this bubble on the next update.
 */
using DG.Tweening;
using UIBinding;
using UnityEngine;
using VelviVo;

namespace Dravinix
{
    public class Hud_AirbaseFacility : UGUIMonoContext
    {
        /// <summary>
        /// Each private binding property below backs the public property with the same stem, and
        /// the public accessors only forward to GetValue and SetValue.
        /// </summary>
        private readonly UIBinding.FloatProperty _privateProgressProperty = new UIBinding.FloatProperty();

        private readonly UIBinding.Property<string> _privateProgressTextProperty = new UIBinding.Property<string>();

        private readonly UIBinding.BoolProperty _privateShowProgressProperty = new UIBinding.BoolProperty();

        private readonly UIBinding.BoolProperty _privateShowOutputProperty = new UIBinding.BoolProperty();

        private readonly UIBinding.BoolProperty _privateIsOutputFullProperty = new UIBinding.BoolProperty();

        private readonly UIBinding.Property<string> _privateOutputIconProperty = new UIBinding.Property<string>();

        private readonly UIBinding.BoolProperty _privateShowConfigProperty = new UIBinding.BoolProperty();

        private readonly UIBinding.BoolProperty _privateHasConfigProperty = new UIBinding.BoolProperty();

        private readonly UIBinding.BoolProperty _privateIsBuildProperty = new UIBinding.BoolProperty();

        private readonly UIBinding.BoolProperty _privateShowRecoverProperty = new UIBinding.BoolProperty();

        private readonly UIBinding.Vector3Property _privateConfigScaleProperty = new UIBinding.Vector3Property();

        private RectTransform _rectTransform;

        /// <summary>
        /// Set by PlayRecoverTween and cleared by StopRecoverTween. While it is true, OnUpdate
        /// skips the progress, output and config refresh so the recover display is not overwritten.
        /// </summary>
        private bool _isPlayingRecoverTween;

        /// <summary>
        /// Holds the running recover tween so Setup can kill it before a new facility is attached.
        /// </summary>
        private Tween _recoverTween;

        public AirbaseFacility Facility { get; private set; }

        public float Progress
        {
            get
            {
                return this._privateProgressProperty.GetValue();
            }

            set
            {
                this._privateProgressProperty.SetValue(value);
            }
        }

        public string ProgressText
        {
            get
            {
                return this._privateProgressTextProperty.GetValue();
            }

            set
            {
                this._privateProgressTextProperty.SetValue(value);
            }
        }

        public bool ShowProgress
        {
            get
            {
                return this._privateShowProgressProperty.GetValue();
            }

            set
            {
                this._privateShowProgressProperty.SetValue(value);
            }
        }

        public bool ShowOutput
        {
            get
            {
                return this._privateShowOutputProperty.GetValue();
            }

            set
            {
                this._privateShowOutputProperty.SetValue(value);
            }
        }

        public bool IsOutputFull
        {
            get
            {
                return this._privateIsOutputFullProperty.GetValue();
            }

            set
            {
                this._privateIsOutputFullProperty.SetValue(value);
            }
        }

        public string OutputIcon
        {
            get
            {
                return this._privateOutputIconProperty.GetValue();
            }

            set
            {
                this._privateOutputIconProperty.SetValue(value);
            }
        }

        public bool ShowConfig
        {
            get
            {
                return this._privateShowConfigProperty.GetValue();
            }

            set
            {
                this._privateShowConfigProperty.SetValue(value);
            }
        }

        public bool HasConfig
        {
            get
            {
                return this._privateHasConfigProperty.GetValue();
            }

            set
            {
                this._privateHasConfigProperty.SetValue(value);
            }
        }

        public bool IsBuild
        {
            get
            {
                return this._privateIsBuildProperty.GetValue();
            }

            set
            {
                this._privateIsBuildProperty.SetValue(value);
            }
        }

        public bool ShowRecover
        {
            get
            {
                return this._privateShowRecoverProperty.GetValue();
            }

            set
            {
                this._privateShowRecoverProperty.SetValue(value);
            }
        }

        public Vector3 ConfigScale
        {
            get
            {
                return this._privateConfigScaleProperty.GetValue();
            }

            set
            {
                this._privateConfigScaleProperty.SetValue(value);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            
            // Cached once here, because UpdatePosition writes anchoredPosition on it every frame.
            this._rectTransform = this.GetComponent<RectTransform>();
        }

        public void Setup(AirbaseFacility facility, bool checkRecover)
        {
            // The kill happens before Facility is replaced. The kill fires the tween's OnKill, so
            // StopRecoverTween still resets the previous facility's flag. With checkRecover false,
            // the flag is cleared directly and no tween starts.
            this._recoverTween?.Kill();
            this._recoverTween = null;
            this.Facility = facility;
            if (checkRecover)
            {
                this.CheckRecoverTween();
            }
            else
            {
                this._isPlayingRecoverTween = false;
            }
        }

        /// <summary>
        /// Needs Facility set by Setup first. If the profile marks the facility's id as ruined, a
        /// center facility also shows the destroyed tip, the facility is told a recover tween is
        /// playing, and the tween starts. Otherwise the flag is cleared so OnUpdate resumes its
        /// normal refresh.
        /// </summary>
        public void CheckRecoverTween()
        {
            var data = this.Facility.BoundFacilityData;
            if (ProfileMgr.GameEtcProfile.IsFacilityRuined(data.Id))
            {
                if (data.FacilityType == AirbaseFacilityType.Center)
                {
                    TipsMgr.Inst.Create("AirBaseDestroyedTip");
                }
                
                this.Facility.SetPlayingRecoverTween(true);
                this.PlayRecoverTween();
            }
            else
            {
                this._isPlayingRecoverTween = false;
            }
        }

        public bool IsFacilityAlive()
        {
            // Unity's bool conversion makes a destroyed or missing facility count as false, and a
            // null BoundFacilityData also yields false.
            if (this.Facility)
            {
                return this.Facility.BoundFacilityData?.IsAlive ?? false;
            }
            return false;
        }
        
        private void PlayRecoverTween()
        {
            this._isPlayingRecoverTween = true;
            // Hides the upgrade bar and clears its text, because Progress is shared with the
            // upgrade display and now shows only the recover fill.
            this.ShowProgress = false;
            this.ShowRecover = true;
            this.ProgressText = string.Empty;
            // Animates Progress from 0 to 1 over FacilityRecoverTime. OnKill runs StopRecoverTween
            // in three cases: when the tween completes and auto-kills, when Setup kills it, and
            // when SetLink kills it because this GameObject is destroyed.
            this._recoverTween = DOTween.To(() => 0f, x => this.Progress = x, 1f, AirbaseFacilityUtils.FacilityRecoverTime)
                .OnKill(this.StopRecoverTween)
                .SetLink(this.gameObject)
                .SetAutoKill();
        }

        private void StopRecoverTween()
        {
            this._isPlayingRecoverTween = false;
            this.ShowRecover = false;
            this.Facility.SetPlayingRecoverTween(false);
            ProfileMgr.GameEtcProfile.RemoveRuinedFacility();
        }
        
        public void OnUpdate(Camera mainCamera, RectTransform parentRect)
        {
            // A selected facility hides its bubble and skips all refresh work. The first update
            // after deselection reactivates it.
            if (this.Facility.IsSelected)
            {
                this.gameObject.SetActive(false);
                return;
            }
            if (!this.gameObject.activeSelf)
            {
                this.gameObject.SetActive(true);
            }
            // Position follows the facility even during the recover tween, and the method returns
            // right after this call in that case.
            this.UpdatePosition(mainCamera, parentRect);
            if (this._isPlayingRecoverTween)
            {
                return;
            }
            var data = this.Facility.BoundFacilityData;
            var isShowOutput = data.HasProduct;
            var isAircraft = data.FacilityType == AirbaseFacilityType.AircraftCarrier;
            var isDefense = data.FacilityType == AirbaseFacilityType.DefenseHangar;
            // Only aircraft carriers and defense hangars show the plane-configuration badge.
            this.ShowConfig = isAircraft || isDefense;
            // Progress, ProgressText and IsBuild are refreshed only while upgrading. Otherwise
            // they keep their last values and ShowProgress hides them.
            this.ShowProgress = data.GetUpgradeState(out _, out _) == AirbaseFacilityUpgradeState.Upgrading;
            if (this.ShowProgress)
            {
                var realTime = Time.realtimeSinceStartup;
                // The finish time is measured on the realtimeSinceStartup clock, and negative
                // remainders clamp to 0. Example: 12.3 s left rounds up to 13 and is formatted as
                // HH:MM:SS, 0.4 s still shows 1, and 0 s gives an empty text.
                var leftTimes = Mathf.Max(0, data.UpgradeFinishUnityTime - realTime);
                var showTime = Mathf.CeilToInt(leftTimes);
                this.ProgressText = showTime >= 1
                    ? TimeFormatter.FormatTime(showTime, TimeFormatter.TimeUnitType.HH_MM_SS)
                    : string.Empty;
                // Rebuilding uses the current level's upgrade duration, otherwise the next
                // level's, and Max(1, …) keeps the divisor non-zero. Example: a 60 s cycle with
                // 12.3 s left gives Progress 1 − 0.205 = 0.795.
                var cycle = data.InRebuilding ? data.Config.UpgradeSecond : data.NextLevelConfig.UpgradeSecond;
                cycle = Mathf.Max(1, cycle);
                this.Progress = 1 - Mathf.Clamp01(leftTimes / cycle);
                // Level 0 or below, or a rebuild, sets IsBuild rather than treating the work as a
                // normal upgrade.
                this.IsBuild = data.Level <= 0 || data.InRebuilding;
            }
            if (isShowOutput)
            {
                this.CheckOutput(data);
            }
            else
            {
                this.ShowOutput = false;
            }
            if (this.ShowConfig)
            {
                // The true branch below runs for attack-aircraft facilities.
                this.CheckConfig(data, isAircraft);
            }
        }

        private void CheckOutput(AirbaseFacilityData data)
        {
            this.ShowOutput = data.ShowOutput;
            // Output counts as full when the held amount of the produced resource reaches or
            // exceeds its storage limit, and OnTapOutput refuses to collect in that state.
            this.IsOutputFull = ResHelper.GetResAmount(data.ProduceResId) >= ProfileMgr.AirbaseProfile.GetStorageLimit(data.ProduceResId);
            this.OutputIcon = UIDataUtils.GetAirbaseOutputBubbleIcon(data.FacilityType, data.IsEmpty);
        }

        private void CheckConfig(AirbaseFacilityData data, bool isAircraft)
        {
            if (isAircraft)
            {
                this.HasConfig = ProfileMgr.AirbaseProfile.AttackPlaneAllConfigured;
                this.ConfigScale = Vector3.one;
            }
            else
            {
                this.HasConfig = ProfileMgr.AirbaseProfile.DefensePlaneAllConfigured;
                // The defense hangar badge uses 80% scale, while the carrier badge uses full
                // scale.
                this.ConfigScale = Vector3.one * 0.8f;
            }
        }

        private void UpdatePosition(Camera mainCamera, RectTransform parentRect)
        {
            var worldPos = this.Facility.transform.position;
            Vector2 anchorPos = default;
            // When the helper returns false, the bubble keeps its previous anchored position.
            if (AirbaseFacilityUtils.GetAnchoredPosition(mainCamera, PageMgr.UICam, parentRect, worldPos, ref anchorPos))
            {
                this._rectTransform.anchoredPosition = anchorPos;
            }
        }

        private void OnTapOutput()
        {
            // When storage is full, only the repository tip is shown and nothing is received.
            if (this.IsOutputFull)
            {
                TipsMgr.Inst.Create("UpgrateRepository_Tip");
                return;
            }
            ProfileMgr.AirbaseProfile.ReceiveProducts(this.Facility.BoundFacilityData, this._rectTransform);
        }

        private void OnTapConfig()
        {
            // Selecting the facility makes OnUpdate hide this bubble for as long as it stays
            // selected.
            MnpltHelper.SelectFacility(this.Facility);
        }
    }
}
