/*
 * Drives one airbase building in the scene. BindFacility, or BindFacilityWaitingBuild for a
 * building not yet built, stores the facility data. Update then polls that data each frame to
 * reload the model when the level changes, swap the upgrade scaffold and smoke against the normal
 * effects, and show or hide the upgrade arrow. Own facilities read upgrade state from flags in
 * their data, while enemy ones compare the server clock with the finish time and skip model, arrow
 * and recover-tween handling in Update. Level history kept across binds drives the build, upgrade
 * and rebuild tips, and Destroy releases the site, effects and arrow before the object goes.
 */
using UnityEngine;
using VelviVo;
using Object = UnityEngine.Object;

namespace Dravinix
{
    public class AirbaseFacility : MonoBehaviour
    {
        /// <summary>
        /// Found among the children in Awake, or added to the loaded model by LoadModel when none
        /// exists; SetSelect and Destroy work through it.
        /// </summary>
        private AirbaseColorSetter _colorSetter;

        protected AirbaseColorSetter ColorSetter => _colorSetter;

        private AirbaseFacilityModelLoader _modelLoader;

        private AirbaseFacilityEffect _effectMgr;
        /// <summary>
        /// Null until the first Update, so the first comparison always differs and the upgrade
        /// effects are set up once on the first frame, whatever the state.
        /// </summary>
        private bool? _isUpgrading;
        /// <summary>
        /// Level seen by the last BindFacility. It is null before any bind, and a lifted comparison
        /// with null is false, so no success tip can show until a level has been recorded.
        /// </summary>
        private int? preLevel;
        private GameObject upgradeScaffold;
        private WorldParticleUnit upgradeSmoke;
        /// <summary>
        /// InRebuilding from the previous bind; a change from true to false on a real facility
        /// triggers the rebuild tip.
        /// </summary>
        private bool isRebuilding;
        /// <summary>
        /// Set by BindFacilityWaitingBuild to freeze Update and to stop LoadModel from playing
        /// effects; BindFacility clears it.
        /// </summary>
        private bool isWaitingBuild;

        public Vector3 upgradeArrowPos = new Vector3(213, 0, -227f);
        /// <summary>
        /// Level the current model was loaded for; 0 means nothing is loaded yet, since CheckModel
        /// never compares against anything below 1.
        /// </summary>
        private int lastCheckLevel;
        private FacilityUpgradeArrow _upgradeArrow;
        private float recoverTweenEndTime;

        public int FacilityId { get; private set; }
        public AirbaseFacilityType type { get; private set; }
        public bool IsEnemy { get; private set; }
        public AirbaseFacilitySite BoundSite { get; private set; }
        public AirbaseFacilityData BoundFacilityData { get; private set; }
        public bool NeedRebuild { get; set; }

        #region 逻辑

        protected virtual void Awake()
        {
            _modelLoader = GetComponent<AirbaseFacilityModelLoader>();
            _effectMgr = GetComponent<AirbaseFacilityEffect>();
            _colorSetter = GetComponentInChildren<AirbaseColorSetter>();
            _colorSetter?.Init();
        }

        /// <summary>
        /// Own facilities refresh the model and arrow every frame and skip the upgrade-state check
        /// while a recover tween plays. The effects only switch when the upgrading flag actually
        /// changes, so entering or leaving an upgrade touches them once.
        /// </summary>
        protected virtual void Update()
        {
            if (isWaitingBuild)
            {
                return;
            }
            if (!IsEnemy)
            {
                CheckModel();
                CheckUpgradeArrow();
                if (IsPlayingRecoverTween)
                {
                    return;
                }
            }

            var isUpgrading = IsFacilityUpgrading();
            if (_isUpgrading != isUpgrading)
            {
                CheckUpgradeEffect(isUpgrading);
                CheckPlayUpgradeCompleteEffect(isUpgrading);
                _isUpgrading = isUpgrading;
            }
        }

        /// <summary>
        /// Handles only the start of an upgrade. The normal effects are paused rather than
        /// recycled, so ResumeFacilityEffect can restart them when the upgrade ends.
        /// </summary>
        private void CheckUpgradeEffect(bool isUpgrading)
        {
            if (isUpgrading)
            {
                if (BoundFacilityData == null)
                {
                    return;
                }
                
                StopFacilityEffect(); // 升级中停掉原有特效
                LoadUpgradingEffect();
            }
        }

        /// <summary>
        /// Each upgrade effect is created at most once and then reused. The scaffold is
        /// instantiated under this transform and afterwards only toggled active, while the smoke is
        /// kept until CleanUpgradeEffect recycles it and clears the field. An empty smoke name
        /// leaves the field null, and it is tried again on the next call.
        /// </summary>
        public void LoadUpgradingEffect()
        {
            if (upgradeScaffold == null)
            {
                var prefab =
                    Loader.EtcUnitPrefabLoader(
                        BoundFacilityData.FacilityType.GetFacilityUpgradeEffectName());
                if (prefab)
                {
                    upgradeScaffold = Instantiate(prefab, transform);
                    upgradeScaffold.transform.localPosition = Vector3.zero;
                }
            }

            if (upgradeScaffold)
            {
                upgradeScaffold.SetActive(true);
            }

            if (upgradeSmoke == null)
            {
                var effectName =
                    BoundFacilityData.FacilityType.GetFacilityUpgradeSmokeEffectName();
                if (!string.IsNullOrEmpty(effectName))
                {
                    upgradeSmoke =
                        WorldParticleUnitMgr.Play(effectName, this.transform.position);
                }
            }
        }

        /// <summary>
        /// Runs on the same transition as CheckUpgradeEffect; when the flag flips to false it
        /// removes the upgrade visuals and resumes the effects paused earlier.
        /// </summary>
        private void CheckPlayUpgradeCompleteEffect(bool isUpgrading)
        {
            if (!isUpgrading)
            {
                CleanUpgradeEffect();
                ResumeFacilityEffect();
            }
        }

        private void CleanUpgradeEffect()
        {
            if (upgradeScaffold)
                upgradeScaffold.SetActive(false);

            if (upgradeSmoke)
            {
                upgradeSmoke.StopAndRecycle();
                upgradeSmoke = null;
            }
        }

        public bool IsVisible()
        {
            return MonoSingleton<AirbaseEnv>.Inst?.IsInViewport(this.transform.position) ?? false;
        }

        /// <summary>
        /// Order matters here. sameFacility must read the previous FacilityId before it is
        /// overwritten, and isRebuilding is updated last so the rebuild check sees the value from
        /// the previous bind. CheckModel runs here so enemy facilities, which skip it in Update,
        /// still get a model.
        /// </summary>
        public virtual void BindFacility(int facilityId, bool isEnemy,
            AirbaseFacilityData facilityData)
        {
            isWaitingBuild = false;
            bool sameFacility = FacilityId == facilityId;
            FacilityId = facilityId;
            type = AirbaseFacilityUtils.GetFacilityType(facilityId);
            IsEnemy = isEnemy;
            BoundFacilityData = facilityData;
            CheckModel();

            if (sameFacility)
            {
                // Example: preLevel 2 and new data at level 3 that is not upgrading shows
                // UpgradeSuccess, and preLevel 0 rising to 1 shows BuildSuccess. If the data is
                // still upgrading, preLevel moves to the new level without a tip.
                if (preLevel < facilityData.Level)
                {
                    if (preLevel.HasValue && !facilityData.IsUpgrading)
                    {
                        ShowUpgradeTip(preLevel == 0 ? "BuildSuccess" : "UpgradeSuccess");
                    }

                    preLevel = facilityData.Level;
                }
                else if (isRebuilding && !facilityData.InRebuilding &&
                         facilityData.IsRealFacility)
                {
                    ShowUpgradeTip("ReBuildSuccess");
                }
            }
            else
            {
                // A different facility id starts the level history fresh, so no tip is shown for
                // it.
                preLevel = facilityData.Level;
            }

            isRebuilding = facilityData.InRebuilding;
        }

        /// <summary>
        /// Plays the completion particle and sound, then shows the localized key followed by the
        /// facility name. Enemy facilities get none of this.
        /// </summary>
        private void ShowUpgradeTip(string key)
        {
            if (IsEnemy)
            {
                return;
            }

            WorldParticleUnitMgr.Play("建筑升级完成", this.transform.position);
            UnitsAudioHelper.PlayClip("BuildAirbaseComplete", this.transform.position);
            var content =
                $"{LanguageManager.GetAddColonValue(key, AppendPos.b)}{FacilityId.GetFacilityName(type)}";
            TipsMgr.Inst.Create(content);
        }

        /// <summary>
        /// Loads the model for a facility that is not built yet, leaving FacilityId and the level
        /// history unchanged. While isWaitingBuild is set, Update does nothing and no facility
        /// effect plays until BindFacility clears it.
        /// </summary>
        public void BindFacilityWaitingBuild(AirbaseFacilityData facilityData)
        {
            isWaitingBuild = true;
            type = facilityData.FacilityType;
            IsEnemy = false;
            BoundFacilityData = facilityData;
            LoadModel();
        }

        public Transform Model => _modelLoader?.NormalModel;

        /// <summary>
        /// The level is clamped to at least 1, so levels 0 and 1 share a model. Example: Level 0
        /// gives 1, which differs from the initial lastCheckLevel of 0, so the model loads once.
        /// </summary>
        private void CheckModel()
        {
            if (BoundFacilityData == null)
            {
                return;
            }

            var level = Mathf.Max(1, BoundFacilityData.Level);
            if (lastCheckLevel != level)
            {
                LoadModel();
                SetSelect(IsSelected);
                lastCheckLevel = level;
            }
        }

       
        /// <summary>
        /// Resetting to 0 makes the next CheckModel reload, because the clamped level is never
        /// below 1.
        /// </summary>
        public void ForceUpdateModel()
        {
            lastCheckLevel = 0;
        }


        /// <summary>
        /// ModelNumber falls back from the current level config to the next level config and then
        /// to 0, which covers data with no config for its level. Layers are set on the model and
        /// its direct children only, because iterating a Transform visits immediate children.
        /// </summary>
        private void LoadModel()
        {
            OnBeforeModelChange();
            _modelLoader?.LoadModel(BoundFacilityData);

            // 设置模型动态ID
            ModelNumber = BoundFacilityData.Config?.FacilityModelNumber ??
                          BoundFacilityData.NextLevelConfig?.FacilityModelNumber ?? 0;

            // 添加颜色控制器
            if (_colorSetter == null && Model)
            {
                // Fallback for models that had no color setter when Awake ran; it starts
                // unselected.
                _colorSetter = Model.gameObject.AddComponent<AirbaseColorSetter>();
                _colorSetter.Init();
                _colorSetter.SetColor(false);
            }

            // 设置Layer
            if (Model)
            {
                int buildingLayer = LayerMgr.Layer_Building;
                Model.gameObject.layer = buildingLayer;
                foreach (Transform child in Model)
                {
                    child.gameObject.layer = buildingLayer;
                }
            }

            OnAfterModelChange();
            // 播放非动态特效
            if(isWaitingBuild == false)
                PlayFacilityEffect();
        }

        public int ModelNumber { get; protected set; }

        private void PlayFacilityEffect()
        {
            if (_effectMgr != null)
            {
                _effectMgr.Play(ModelNumber);
            }
        }

        private void ResumeFacilityEffect()
        {
            if (_effectMgr != null)
            {
                _effectMgr.Resume();
            }
        }

        private void StopFacilityEffect()
        {
            if (_effectMgr != null)
            {
                _effectMgr.Pause();
            }
        }

        private void RecycleFacilityEffect()
        {
            if (_effectMgr != null)
            {
                _effectMgr.StopAndRecycle();
            }
        }

        protected virtual void OnBeforeModelChange()
        {
        }

        /// <summary>
        /// Hides only the first direct child whose name contains 投影; any later match stays active.
        /// </summary>
        protected virtual void OnAfterModelChange()
        {
            if (Model)
            {
                foreach (Transform child in Model)
                {
                    if (child.name.Contains("投影"))
                    {
                        child.gameObject.SetActive(false);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reparents to the site at zero local offset and rotation, then registers the current
        /// FacilityId with the site, so the id must be bound before occupying.
        /// </summary>
        public void OccupySite(AirbaseFacilitySite site)
        {
            BoundSite = site;
            transform.SetParent(site.transform);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            BoundSite.BindFacility(FacilityId);
        }

        public void UpdatePositionOnXZ(float worldPosX, float worldPosZ)
        {
            var pos = transform.position;
            pos.x = worldPosX;
            pos.z = worldPosZ;
            this.transform.position = pos;
        }

        /// <summary>
        /// The checks run in order and any failure hides the arrow: enemy or unbound data, the 联邦部队
        /// common type, an upgrade in progress, no workers, or an upgrade state other than
        /// WaitToUpgrade.
        /// </summary>
        private bool NeedShowArrow()
        {
            if (BoundFacilityData == null || IsEnemy)
            {
                return false;
            }

            // 这个类型不需要显示箭头
            if (BoundFacilityData.FacilityType.GetFacilityCommonType() ==
                AirbaseFacilityCommonType.联邦部队)
            {
                return false;
            }

            // 设施正在升级
            if (IsFacilityUpgrading())
            {
                return false;
            }

            if (ProfileMgr.AirbaseProfile.GetWorkerNum() <= 0)
            {
                return false;
            }

            AirbaseFacilityUpgradeBlockReason reason = AirbaseFacilityUpgradeBlockReason.None;
            int upgradeTime = 0;
            if (BoundFacilityData.GetUpgradeState(out reason, out upgradeTime) !=
                AirbaseFacilityUpgradeState.WaitToUpgrade)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Enemy facilities are judged by the server timestamp against UpgradeFinishTime. For own
        /// facilities, missing data or a facility that is not yet real counts as upgrading, which
        /// keeps the arrow hidden and the upgrade visuals on.
        /// </summary>
        public bool IsFacilityUpgrading()
        {
            if (IsEnemy)
            {
                var serverTime = TimeManager.Inst.ServerTimestamp;
                return serverTime < BoundFacilityData.UpgradeFinishTime;
            }
            else
            {
                return BoundFacilityData == null ||
                       BoundFacilityData.IsUpgrading ||
                       !BoundFacilityData.IsRealFacility;
            }
        }

        /// <summary>
        /// When the arrow is wanted but resources fall short, the arrow is still fetched and
        /// attached, but hidden.
        /// </summary>
        private void CheckUpgradeArrow()
        {
            if (NeedShowArrow())
            {
                bool resEnough = ResHelper.IsResEnough(
                    BoundFacilityData.GetUpgradeResCostList(out var _), false);
                ShowUpgradeArrow(resEnough);
            }
            else
            {
                HideUpgradeArrow();
            }
        }

        /// <summary>
        /// The arrow is requested from the site manager once, placed under this transform at
        /// upgradeArrowPos, and reused afterwards.
        /// </summary>
        private void ShowUpgradeArrow(bool resEnough)
        {
            if (_upgradeArrow == null)
            {
                _upgradeArrow =
                    AirbaseFacilitySiteMgr.Inst.RequireUpgradeArrow(this.transform);
                _upgradeArrow.transform.localPosition = upgradeArrowPos;
            }

            if (resEnough)
            {
                _upgradeArrow.Show();
            }
            else
            {
                _upgradeArrow.Hide();
            }
        }

        private void HideUpgradeArrow()
        {
            if (_upgradeArrow)
            {
                _upgradeArrow.Hide();
            }
        }

        /// <summary>
        /// Clears the site, the color, the upgrade and facility effects, the selection effect and
        /// the attack circle, and returns the arrow to the manager. The explosion is skipped when
        /// explode is false or for a 炮塔 whose data needs rebuilding. DestroyImmediate removes the
        /// object at once, and the data references are cleared after that.
        /// </summary>
        public void Destroy(bool explode = true)
        {
            if (BoundSite)
            {
                BoundSite.Empty();
            }

            if (ColorSetter)
            {
                ColorSetter.Clean();
            }

            CleanUpgradeEffect();
            RecycleFacilityEffect();
            // 选中总是在基地界面
            World.HideFacilitySelectedEffect();
            if (AirbaseFacilitySiteMgr.Exist())
            {
                AirbaseFacilitySiteMgr.Inst.HideAttackCircle();
            }

            if (AirbaseFacilitySiteMgr.Exist() && _upgradeArrow)
            {
                AirbaseFacilitySiteMgr.Inst.RecycleUpgradeArrow(_upgradeArrow);
                _upgradeArrow = null;
            }

            // 特殊处理：损毁的炮塔不需爆炸
            bool needExplodeEffect = !(BoundFacilityData.FacilityType ==
                                       AirbaseFacilityType.炮塔
                                       && BoundFacilityData.NeedRebuild);

            if (explode && needExplodeEffect)
            {
                if (WorldParticleUnitMgr.Exist())
                {
                    WorldParticleUnitMgr.Play("建筑爆炸", this.transform.position);
                }

                UnitsAudioHelper.PlayClip("AirbaseExplode", this.transform.position);
            }

            Object.DestroyImmediate(this.gameObject);
            BoundSite = null;
            BoundFacilityData = null;
        }

        #endregion

        #region 选中

        public bool IsSelected { get; protected set; }

        /// <summary>
        /// Only a change of state reaches the color setter, so repeated calls with the same value
        /// do nothing.
        /// </summary>
        public virtual void SetSelect(bool selected)
        {
            if (IsSelected != selected)
            {
                IsSelected = selected;
                _colorSetter?.SetColor(selected);
            }
        }
        #endregion

        #region 攻击支援与恢复
        
        /// <summary>
        /// Looks up the facility of type 攻击支援系统 and compares the straight-line distance with a
        /// fixed 3000 units; with no such facility, nothing is in range.
        /// </summary>
        public bool IsInAttackSupportRange()
        {
            var serverId =
                AirbaseFacilityTypeUtils.GetFacilityId(AirbaseFacilityType.攻击支援系统);
            var supporter =
                AirbaseFacilitySiteMgr.Inst.FindFacility(serverId);
            if (supporter == null)
            {
                return false;
            }

            return Vector3.Distance(supporter.transform.position, transform.position) <=
                   3000; // 目前固定都是范围3000米
        }

        public bool IsPlayingRecoverTween { get; private set; }

        /// <summary>
        /// Set from outside. While it is true, an own facility's Update leaves the upgrade effects
        /// as they are.
        /// </summary>
        public void SetPlayingRecoverTween(bool active)
        {
            IsPlayingRecoverTween = active;
        }
        #endregion
    }
}
