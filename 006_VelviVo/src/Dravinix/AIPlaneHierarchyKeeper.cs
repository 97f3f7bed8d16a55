/*
 * Sets up an AI-controlled plane and then drives its per-frame sound and landing-gear behaviour.
 * SetUp runs first: it applies the model, trails, missiles, bomb and fly-sound settings from the
 * given codes, and it finds the "Lz" wheel and folds it. Update scales the looping fly sound by
 * the plane's distance to the AudioManager transform. In fleet-strike modes it also finds the
 * aircraft carrier of the plane's own camp, turns the wing trails off while the plane is stopped,
 * and extends or retracts the wheel with DOTween as the plane enters or leaves the carrier's
 * take-off and landing bounds.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Dravinix.Base.EF5;
using UnityEngine.Serialization;

namespace Dravinix
{
    public class AIPlaneHierarchyKeeper : PlaneHierarchyKeeper
    {
        public AIControl Control;
        bool _isFleetStrikeMode;
        UnitManager _aircraftCarrier;
        TakeOffAndLandBounds _landBounds;
        TakeOffAndLandParams _params;

        /// <summary>
        /// Set to -1 until SetUp reads the configured volume for the clip. Update scales the live
        /// volume down from this base value.
        /// </summary>
        float _originalVolume = -1;
        bool _wheelExpand;
        float wheelOriginY;

        bool _stopDetect;

        /// <summary>
        /// This is a squared distance, so it can be compared with SqrMagnitude without a square
        /// root. Since 640000 is 800 squared, the fly sound fades to silence at 800 units.
        /// </summary>
        private static float VolumeDistanceLimit = 640000;

        private TrailRender _tlTrail;
        private TrailRender _trTrail;

        public Transform Wheel { get; private set; }

        private bool _isPlaneStop;
        /// <summary>
        /// Must run before Update relies on _originalVolume, _params or Wheel. Only Egg and
        /// Ordinary types get model parameters. The missile is always assembled, but the bomb is
        /// assembled only when its code is non-empty.
        /// </summary>
        public void SetUp(string planeCode, string eggPlaneCode, string planeName, string prefabName,
            SpecificType specificType, string cannon, string missile, string bomb)
        {
            _isFleetStrikeMode = GameModeHelper.IsFleetStrikeMode(BattleContext.GameMode);
            PlaneCode = planeCode;
            EggPlaneCode = eggPlaneCode;
            PlaneName = planeName;
            PrefabName = prefabName;
            // Trails are equipped only when both wing anchors exist. The cached TrailRender
            // components are what UpdateInFleetStrike toggles.
            if (TL != null && TR != null)
            {
                AppearanceControl.EquipTrail(this);
                _tlTrail = TL.GetComponentInChildren<TrailRender>();
                _trTrail = TR.GetComponentInChildren<TrailRender>();
            }

            if (specificType == SpecificType.Egg)
            {
                AppearanceControl.SetRobotPlaneModelParam(Root, planeCode, eggPlaneCode);
            }
            else if(specificType == SpecificType.Ordinary)
            {
                AppearanceControl.SetAiPlaneModelParam(Root, planeCode);                
            }

            AssemblyMissile(missile, false);
            if (!string.IsNullOrEmpty(bomb))
            {
                AssemblyBomb(bomb, false);
            }
            
            // Hiding is configured per prefab name. Missile slots that are empty are skipped.
            if (CfgDataCollection.GetPlaneCodeMgr().AIPlaneHideMissileInBattle(PrefabName))
            {
                foreach (var tf in LeftMissiles)
                {
                    if (tf == null) continue;
                    tf.gameObject.SetActive(false);
                }
                foreach (var tf in RightMissiles)
                {
                    if (tf == null) continue;
                    tf.gameObject.SetActive(false);
                }
            }

            FlyAudioSource.maxDistance = 1000;
            FlyAudioSource.minDistance = 300;
            FlyAudioSource.clip = UnitsAudioHelper.GetAudioClip("PlaneFlySound", false);
            _originalVolume = UnitsAudioHelper.GetAudioVolume("PlaneFlySound");
            // The sound starts silent and does not play on awake. Update sets the real volume and
            // starts playback once sound is enabled.
            FlyAudioSource.volume = 0;
            FlyAudioSource.playOnAwake = false;
            FlyAudioSource.loop = true;
            FlyAudioSource.rolloffMode = AudioRolloffMode.Custom;
            if (!LocalSettings.SoundOn)
            {
                FlyAudioSource.mute = true;
            }

            if (PlaneMaterialLoader != null)
            {
                PlaneMaterialLoader.Load(planeName, false);
            }

            // Planes without an "Lz" child keep Wheel null, so FoldWheel and ExpandWheel return
            // without doing anything.
            Wheel = Model.Find("Lz");
            if (Wheel)
            {
                wheelOriginY = Wheel.localPosition.y;
                _stopDetect = false;
                _params = Loader.ScriptableConfigLoader<TakeOffAndLandParams>(nameof(TakeOffAndLandParams));
                FoldWheelInstantly();
            }
        }

        /// <summary>
        /// Editor-time wiring. Pilotless planes stop after Model and Control, so their TL, TR and
        /// missile slots stay as they were.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();
            Model = Root.Find("Fighter");

            Control = GetComponent<AIControl>();

            if (GetComponent<PilotlessControl>()) return;
            TL = Model.Find("TL");
            TR = Model.Find("TR");

            // Fills slots 0 and 1 on each side from Fighter/ML0, ML1, MR0 and MR1. Both arrays
            // must hold at least two entries.
            for (int i = 0; i < 2; i++)
            {
                LeftMissiles[i] = transform.Find("Fighter/ML" + i);
                RightMissiles[i] = transform.Find("Fighter/MR" + i);
            }
            
            if (LeftMissiles[0] != null)
            {
                var ml0MeshRenderer = LeftMissiles[0].GetComponent<MeshRenderer>();
                if(ml0MeshRenderer != null) Debug.LogWarning("MeshRenderer In ML");
                var ml0MeshFilter = LeftMissiles[0].GetComponent<MeshFilter>();
                if (ml0MeshFilter != null) Debug.LogWarning("MeshFilter In ML");
            }

            if (RightMissiles[0] != null)
            {
                var mr0MeshRenderer = RightMissiles[0].GetComponent<MeshRenderer>();
                if(mr0MeshRenderer != null) Debug.LogWarning("MeshRenderer In MR");
                var mr0MeshFilter = RightMissiles[0].GetComponent<MeshFilter>();
                if (mr0MeshFilter != null) Debug.LogWarning("MeshFilter In MR");
            }
        }



        public override void Die()
        {
            base.Die();

            MonoSingleton<ExplosionManager>.Inst.BigExplosion(Model.position, Model.forward);
        }

        /// <summary>
        /// In FleetStrike2V2_3 the configured missile scale is divided by the plane's display
        /// scale, so a missile under the scaled plane ends up at the configured size. For example,
        /// a plane scale of 2 and a missile scale of (1,1,1) give a local scale of (0.5,0.5,0.5).
        /// </summary>
        protected override Vector3 GetMissileScale(string missileName)
        {
            if (BattleContext.GameMode == GameMode.FleetStrike2V2_3)
            {
                var planeScale = CfgDataCollection.GetPlaneCodeMgr().GetPlaneDisplayScale(PlaneCode);
                return CfgDataCollection.GetPlaneCodeMgr().GetPlaneMissileScale(missileName) / planeScale;
            }
            return Vector3.one;
            
        }

        void Update()
        {
            if (MonoSingleton<EnterAnimMgr>.Inst.IsPlaying)
                return;
            if (LocalSettings.SoundOn && FlyAudioSource != null)
            {
                // When the configured volume is near zero, this return skips the rest of Update
                // for the frame, including UpdateInFleetStrike.
                if (Mathf.Abs(_originalVolume) < 0.001f)
                {
                    return;
                }
                var sqrMag = Vector3.SqrMagnitude(
                    MonoSingleton<AudioManager>.Inst.transform.position - FlyAudioSource.transform.position);
                // Linear fade by squared distance. At 400 units, sqrMag is 160000 and p is 0.75,
                // so the volume is 0.75 times the original. Past 800 units p goes negative and the
                // clamp gives 0.
                var p = (VolumeDistanceLimit - sqrMag) / VolumeDistanceLimit;
                FlyAudioSource.volume = Mathf.Clamp(_originalVolume * p, 0, _originalVolume);
                // Pitch follows the volume, so nearer planes sound higher, from 0.5 up to 0.5 plus
                // the original volume.
                FlyAudioSource.pitch = 0.5f + FlyAudioSource.volume;
                if (!FlyAudioSource.isPlaying)
                {
                    FlyAudioSource.Play();
                }
            }

            UpdateInFleetStrike();
        }

        void UpdateInFleetStrike()
        {
            if (!_isFleetStrikeMode || _stopDetect)
                return;
            // Once the carrier dies while the gear is down, the gear folds and _stopDetect ends
            // all fleet-strike checks for this plane.
            if (_wheelExpand && _aircraftCarrier && !_aircraftCarrier.Action.IsAlive)
            {
                _wheelExpand = false;
                _stopDetect = true;
                _isPlaneStop = false;
                FoldWheel();
                return;
            }

            var lastIsPlaneStop = _isPlaneStop;
            _isPlaneStop = UnitManager.Action.IsSpeedStop();
            // Trails are switched only when the stopped state changes, not every frame.
            if (lastIsPlaneStop != _isPlaneStop)
            {
                if (_tlTrail)
                {
                    _tlTrail.enabled = !_isPlaneStop;
                }
                
                if (_trTrail)
                {
                    _trTrail.enabled = !_isPlaneStop;
                }
            }
            
            // The carrier lookup repeats every frame until a carrier of this camp is found.
            // _landBounds is read from it only then.
            if (!_aircraftCarrier)
                FindAircraftCarrier();
            if (_landBounds)
            {
                // Acts as a two-state switch: the gear extends on entering the bounds and folds on
                // leaving. A tween starts only on the frame the state flips.
                var lastState = _wheelExpand;
                if (lastState)
                {
                    if (!_landBounds.IsInBounds(transform.position))
                    {
                        _wheelExpand = false;
                    }
                }
                else
                {
                    if (_landBounds.IsInBounds(transform.position))
                    {
                        _wheelExpand = true;
                    }
                }

                if (lastState != _wheelExpand)
                {
                    if (_wheelExpand)
                        ExpandWheel();
                    else
                        FoldWheel();
                }
            }
        }

        void FindAircraftCarrier()
        {
            _aircraftCarrier = MonoSingleton<BattlefieldUnitsMgr>.Inst.GetAircraftCarrier(UnitManager.InfiniteBattleCamp);
            if (_aircraftCarrier)
                _landBounds = _aircraftCarrier.GetComponent<TakeOffAndLandBounds>();
        }

        #region Wheel

        /// <summary>
        /// Puts the wheel straight into the same folded end state that FoldWheel reaches, without a
        /// tween. Its position is left at wheelOriginY.
        /// </summary>
        private void FoldWheelInstantly()
        {
            if (Wheel)
            {
                Wheel.localScale = new Vector3(1f, 0.2f, 1f);
                Wheel.gameObject.SetActive(false);
            }
        }

        void FoldWheel()
        {
            // An inactive wheel is already folded, so a second fold does nothing.
            if (!Wheel || !Wheel.gameObject.activeInHierarchy)
                return;
            if (!_params)
                return;
            // Kills any running expand tween on this transform, so the two tweens don't fight over
            // scale and position.
            DOTween.Kill(Wheel);
            var time = _params.wheelTweenTime;
            var offset = _params.GetWheelFoldOffset(PlaneCode);
            var ease = _params.wheelFoldEase;
            // The wheel is hidden only after the squash to 0.2 finishes, while it moves down by
            // the per-plane offset.
            Wheel.DOScaleY(0.2f, time).OnComplete(() => { Wheel.gameObject.SetActive(false); });
            Wheel.DOLocalMoveY(offset + wheelOriginY, time).SetEase(ease);
        }

        void ExpandWheel()
        {
            if (!Wheel || !_params)
                return;
            DOTween.Kill(Wheel);
            var time = _params.wheelTweenTime;
            var ease = _params.wheelExpandEase;
            // The wheel is re-activated when the scale tween starts, and it returns to its
            // original local height.
            Wheel.DOScaleY(1f, time).OnStart(() => { Wheel.gameObject.SetActive(true); });
            Wheel.DOLocalMoveY(wheelOriginY, time).SetEase(ease);
        }

        #endregion
    }
}
