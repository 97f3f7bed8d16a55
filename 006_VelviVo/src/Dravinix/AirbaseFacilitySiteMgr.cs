/*
 * Owns the airbase's facility sites and the facilities placed on them. Init builds one site object
 * per configured slot, creates the single cup facility, and prepares pools for site planes and
 * upgrade arrows plus one attack-range circle. LoadFacility then empties every site and places or
 * removes facilities from a data dictionary, reusing facility objects recorded by id. Other
 * members find sites for a config id, list candidate sites, show range circles and the ghost
 * facility, and track the attack supporter so a facility can test whether it lies within its
 * range. Init must run before LoadFacility, RequireSitePlane or RequireUpgradeArrow.
 */
using Pool;
using System.Collections.Generic;
using PrefabFix;
using UnityEngine;
using VelviVo;

namespace Dravinix
{
    public class AirbaseFacilitySiteMgr : MonoSingleton<AirbaseFacilitySiteMgr>
    {
        /// <summary>
        /// An alpha of 100 out of 255 makes both plane colours translucent.
        /// </summary>
        public Color SitePlaneGreen = new Color32(0, 255, 0, 100);
        public Color SitePlaneRed = new Color32(255, 0, 0, 100);
        public static readonly float FacilityHeight = 276f;
        /// <summary>
        /// Sites keyed by slot id, taken from the slot config.
        /// </summary>
        private readonly Dictionary<int, AirbaseFacilitySite> siteDict = new Dictionary<int, AirbaseFacilitySite>();
        /// <summary>
        /// Facility objects keyed by facility id; callers see this same dictionary through
        /// AllFacilities.
        /// </summary>
        private readonly Dictionary<int, AirbaseFacility> facilityRecords = new Dictionary<int, AirbaseFacility>();
        private ObjectPool<FacilitySitePlane> sitePlanePool;
        private FacilityAttackCircle attackCircle;
        private ObjectPool<FacilityUpgradeArrow> upgradeArrowPool;
        private readonly Vector3 gHostPos = new Vector3(-2009f, 273.3f, 2927f);
        private AirbaseFacility _gHostFacility;
        private AirbaseCupFacility _cupFacility;
        public Dictionary<int, AirbaseFacility> AllFacilities => facilityRecords;

        public AirbaseFacility FindFacility(int facilityId)
        {
            return facilityRecords.GetValueOrDefault(facilityId);
        }

        /// <summary>
        /// AttackSupporter is cleared even when datas is null; otherwise a null dictionary changes
        /// nothing. All sites are emptied first, so occupancy is rebuilt from this data alone.
        /// Facility objects whose ids are absent from datas stay in facilityRecords.
        /// </summary>
        public void LoadFacility(Dictionary<int, AirbaseFacilityData> datas)
        {
            AttackSupporter = null;
            if (datas != null)
            {
                EmptyAllSites();
                List<AirbaseFacilityData> ruinedData = new List<AirbaseFacilityData>();
                foreach (var kv in datas)
                {
                    var facilityData = kv.Value;
                    if(!facilityData.IsRealFacility) continue;
                    var commonType = AirbaseFacilityTypeUtils.GetFacilityCommonType(facilityData.FacilityType);
                    // Base, Organize and MeritBand facilities never get a site here.
                    if (commonType == AirbaseFacilityCommonType.Base || commonType == AirbaseFacilityCommonType.Organize || commonType == AirbaseFacilityCommonType.MeritBand) continue;
                    var facilityType = facilityData.FacilityType;
                    // HQ is placed whether alive or not. Other dead facilities are collected and
                    // removed only after every live one has been placed.
                    if (facilityType == AirbaseFacilityType.HQ)
                    {
                        PlaceToSite(facilityData);
                    }
                    else if (!facilityData.IsAlive)
                    {
                        ruinedData.Add(facilityData);
                    }
                    else
                    {
                        PlaceToSite(facilityData);
                    }
                }
                if (ruinedData.Count > 0)
                {
                    foreach (var data in ruinedData)
                    {
                        TryToRemoveFacility(data);
                    }
                }
            }
        }

        private void EmptyAllSites()
        {
            foreach (var kv in siteDict)
            {
                kv.Value.Empty();
            }
        }

        /// <summary>
        /// Destroys and forgets a recorded facility only when its data says it is dead; an unknown
        /// id does nothing.
        /// </summary>
        private void TryToRemoveFacility(AirbaseFacilityData facilityData)
        {
            var facilityId = facilityData.Id;
            if (!facilityData.IsAlive && facilityRecords.TryGetValue(facilityId, out var facility))
            {
                facility.Destroy(true);
                facilityRecords.Remove(facilityId);
            }
        }

        /// <summary>
        /// The facility is created or rebound even when its site is already taken, but it occupies
        /// the site only if the site is empty. When no site exists for the slot, the facility is
        /// skipped entirely.
        /// </summary>
        private void PlaceToSite(AirbaseFacilityData facilityData)
        {
            var facilityId = facilityData.Id;
            var slot = facilityData.Slot;
            var groupId = AirbaseFacilityUtils.GetFacilitySiteGroupType(facilityId);
            var site = FindSite(groupId, facilityId, slot);
            if (site)
            {
                var facility = CreateFacility(facilityData, site);
                if (site.IsEmpty && facility != null)
                {
                    facility.OccupySite(site);
                    // Only a live attack supporter that actually occupied its site becomes
                    // AttackSupporter.
                    if (facilityData.FacilityType == AirbaseFacilityType.AttackSupporter &&
                        facilityData.IsAlive)
                    {
                        AttackSupporter = facility;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the facility to place. Cup data gets the cup object, and a recorded object is
        /// reused when its ruined state matches the data. Otherwise a new one is built at the
        /// site's position and replaces the record for that id.
        /// </summary>
        AirbaseFacility CreateFacility(AirbaseFacilityData facilityData, AirbaseFacilitySite site)
        {
            var facilityId = facilityData.Id;
            // Dragging is enabled only while ViewOtherAirbaseUtils reports another airbase is
            // being viewed.
            var canDrag = ViewOtherAirbaseUtils.IsViewOtherAirbase;

            var commonType = facilityData.CommonType;
            if (commonType == AirbaseFacilityCommonType.Cup)
            {
                // Cup data always rebinds the one cup object made in LoadCupFacility, which is
                // never stored in facilityRecords.
                _cupFacility.BindFacility(facilityId, canDrag, facilityData);
                return _cupFacility;
            }
            
            if (facilityRecords.TryGetValue(facilityId, out var facility))
            {
                //表现相同不重建 表现不同先销毁
                if (facility.NeedRebuild == facilityData.NeedRebuild)
                {
                    facility.BindFacility(facilityId, canDrag, facilityData);
                    return facility;
                }
                else
                {
                    facility.Destroy(false);
                }
            }

            GameObject go;
            if (facilityData.NeedRebuild)
            {
                go = AirbaseFacilityUtils.CreateAirbaseRuinedFacility(facilityData, site.transform.position, Quaternion.identity);
            }
            else
            {
                go = AirbaseFacilityUtils.CreateAirbaseFacility(facilityData.FacilityType, site.transform.position, Quaternion.identity);
            }
            var newFacility = go.GetOrAddComponent<AirbaseFacility>();
            newFacility.BindFacility(facilityId, canDrag, facilityData);
            facilityRecords[facilityId] = newFacility;
            // Stored so the next load can compare ruined state and decide whether to rebuild.
            newFacility.NeedRebuild = facilityData.NeedRebuild;
            return newFacility;
        }
        
        /// <summary>
        /// Returns the site keyed by the real slot id derived from the facility id and its slot, or
        /// null when no such site exists.
        /// </summary>
        AirbaseFacilitySite FindSite(AirbaseFacilitySiteGroupType groupType, int facilityId, int slot)
        {
            var realSlot = AirbaseFacilityUtils.GetRealFacilitySlotIdByDataId(facilityId, slot);
            if (siteDict.TryGetValue(realSlot, out var site))
            {
                return site;
            }
            
            return null;
        }
        
        /// <summary>
        /// Chooses a site for a config id by the slot config's group. UseCfgId keys directly on the
        /// config id, and UseCommonTypeId keys on the common type id. Any other group returns the
        /// first empty site of that group met while enumerating siteDict, or null when all are
        /// taken.
        /// </summary>
        public AirbaseFacilitySite FindSite(int facilityCfgId)
        {
            var groupType = (AirbaseFacilitySiteGroupType)CfgDataCollection.GetAirbaseFacilitySlotCfgData().GetGroupId(facilityCfgId);
            if (groupType == AirbaseFacilitySiteGroupType.UseCfgId)
            {
                return siteDict.GetValueOrDefault(facilityCfgId);
            }
            if (groupType == AirbaseFacilitySiteGroupType.UseCommonTypeId)
            {
                var id = AirbaseFacilityTypeUtils.GetCommonTypeId(facilityCfgId);
                return siteDict.GetValueOrDefault(id);
            }
            
            foreach (var kv in siteDict)
            {
                var site = kv.Value;
                if (groupType == site.GroupType)
                {
                    if (site.IsEmpty)
                    {
                        return site;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// For a weapon site, returns every site in its group, including the source site and
        /// occupied ones. Returns null, not an empty list, for a null or non-weapon source.
        /// </summary>
        public List<AirbaseFacilitySite> GetAvailableSites(AirbaseFacilitySite fromSite)
        {
            if (fromSite == null || !fromSite.CanMigration) return null;
            var fromGroupType = fromSite.GroupType;
            List<AirbaseFacilitySite> list = new List<AirbaseFacilitySite>();
            foreach (var kv in siteDict)
            {
                if(fromGroupType != kv.Value.GroupType) continue;
                list.Add(kv.Value);
            }

            return list;
        }

        /// <summary>
        /// Collects the weapon-group sites whose IsEmpty is true.
        /// </summary>
        public List<AirbaseFacilitySite> GetDefenseSitesNotEmpty()
        {
            List<AirbaseFacilitySite> list = new List<AirbaseFacilitySite>();
            foreach (var kv in siteDict)
            {
                var site = kv.Value;
                if (site.IsEmpty && site.GroupType == AirbaseFacilitySiteGroupType.Weapon)
                {
                    list.Add(kv.Value);
                }
            }

            return list;
        }

        /// <summary>
        /// InitSlotData runs first because LoadCupFacility finds the cup's site in siteDict.
        /// </summary>
        public void Init()
        {
            InitSlotData();
            LoadCupFacility();
            InitPools();
            InitUpgradeArrowPools();
            InitAttackCircle();
        }

        void InitSlotData()
        {
            // Clearing first lets a repeated Init refill the dictionary without Add throwing on
            // duplicate keys.
            siteDict.Clear();
            var data = CfgDataCollection.GetAirbaseFacilitySlotCfgData();
            foreach (var kvp in data.AllSlot)
            {
                var id = kvp.Key;
                // Each site object is named by its slot id and placed at its configured world
                // position under this manager.
                var go = new GameObject(id.ToString());
                go.transform.SetParent(transform);
                go.transform.position = kvp.Value;
                go.transform.rotation = Quaternion.identity;
                go.transform.localScale = Vector3.one;
                var site = go.AddComponent<AirbaseFacilitySite>();
                site.Init(id);
                siteDict.Add(id, site);
            }
        }
        
        void InitPools()
        {
            // The pool clones the FacilitySitePlane component of the loaded prefab, under a new
            // root object at scene level.
            var asset = Loader.EtcUnitPrefabLoader("FacilitySitePlane");
            var plane = asset.GetComponent<FacilitySitePlane>();
            var poolRoot = new GameObject("sitePlanePool");
            sitePlanePool = new ObjectPool<FacilitySitePlane>(plane, poolRoot.transform);
        }

        public FacilitySitePlane RequireSitePlane(Transform attachTrans, Color color)
        {
            // The plane is taken from the pool at the attach point's position and rotation, then
            // parented so it moves with the site.
            var plane = sitePlanePool.Instantiate(attachTrans.position, attachTrans.rotation);
            plane.transform.SetParent(attachTrans);
            plane.SetColor(color);
            return plane;
        }

        public void RecycleSitePlane(FacilitySitePlane plane)
        {
            sitePlanePool.Recycle(plane);
        }
        
        void InitAttackCircle()
        {
            var asset = Loader.EtcUnitPrefabLoader("FacilityAttackCircle");
            var circle = asset.GetComponent<FacilityAttackCircle>();
            attackCircle = Instantiate(circle, transform);
            attackCircle.Hide();
        }

        /// <summary>
        /// Range comes from the facility's config at its level, with level 0 read as level 1 and a
        /// missing config giving 0. Attack supporters, repair stations and shields use fixed impact
        /// ranges instead. The buff fraction then scales the range and the result is floored: 101
        /// with a 0.5 add gives 151.5, shown as 151.
        /// </summary>
        public void ShowAttackCircle(AirbaseFacility facility, Dictionary<int, float> buffDic)
        {
            if (attackCircle == null) return;
            var attackRange = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(facility.BoundFacilityData.CfgId, Mathf.Max(1, facility.BoundFacilityData.Level))?.GetAttackRange() ?? 0f;
            
            switch (facility.BoundFacilityData.FacilityType)
            {
                case AirbaseFacilityType.AttackSupporter:
                    attackRange = AirbaseFacilityUtils.AttackSupporterImpactRange;
                    break;
                case AirbaseFacilityType.RepairStation:
                    attackRange = AirbaseFacilityUtils.RepairStationImpactRange;
                    break;
                case AirbaseFacilityType.Shield:
                    attackRange = AirbaseFacilityUtils.ShieldImpactRange;
                    break;
            }
            //buff
            var add = ViewOtherAirbaseUtils.GetAttackRangeAdd(facility.BoundFacilityData.FacilityType, buffDic);
            attackRange *= 1 + add;
            attackRange = Mathf.FloorToInt(attackRange);
            attackCircle.Show(facility.transform, attackRange);
        }

        public void HideAttackCircle()
        {
            if (attackCircle == null) return;
            // Reparenting first keeps the circle under this manager rather than under the facility
            // it was last shown on.
            attackCircle.transform.SetParent(transform);
            attackCircle.Hide();
        }
        
        void InitUpgradeArrowPools()
        {
            var asset = Loader.EtcUnitPrefabLoader("FacilityUpgradeArrow");
            var arrow = asset.GetComponent<FacilityUpgradeArrow>();
            var poolRoot = new GameObject("upgradeArrowPool");
            upgradeArrowPool = new ObjectPool<FacilityUpgradeArrow>(arrow, poolRoot.transform);
        }

        /// <summary>
        /// Same pooled pattern as RequireSitePlane, without colouring.
        /// </summary>
        public FacilityUpgradeArrow RequireUpgradeArrow(Transform attachTrans)
        {
            var arrow = upgradeArrowPool.Instantiate(attachTrans.position, attachTrans.rotation);
            arrow.transform.SetParent(attachTrans);
            return arrow;
        }

        public void RecycleUpgradeArrow(FacilityUpgradeArrow arrow)
        {
            upgradeArrowPool.Recycle(arrow);
        }

        /// <summary>
        /// The ghost facility is instantiated once at the fixed gHostPos and afterwards only
        /// toggled. Showing also asks the HUD manager for its HUD, and hiding hides that HUD.
        /// </summary>
        public void ShowGHostFacility(bool show)
        {
            if (show)
            {
                if (!_gHostFacility)
                {
                    var asset = Loader.EtcUnitPrefabLoader("AB_GHost");
                    if (asset)
                    {
                        var go = Instantiate(asset, transform);
                        go.transform.position = gHostPos;
                        _gHostFacility = go.GetComponent<AirbaseFacility>();
                    }
                }

                if (_gHostFacility)
                {
                    _gHostFacility.gameObject.SetActive(true);
                }

                if (MonoSingleton<AirbaseFacilityHudMgr>.Exist())
                {
                    MonoSingleton<AirbaseFacilityHudMgr>.Inst.RequireGHostHud(_gHostFacility);
                }
            }
            else
            {
                if (_gHostFacility)
                {
                    _gHostFacility.gameObject.SetActive(false);
                }
                if (MonoSingleton<AirbaseFacilityHudMgr>.Exist())
                {
                    MonoSingleton<AirbaseFacilityHudMgr>.Inst.ShowGHostHud(false);
                }
            }
        }

        /// <summary>
        /// Casts the Cup type to an int and resolves its site through FindSite(int); the cup object
        /// is then parented to that site.
        /// </summary>
        void LoadCupFacility()
        {
            var facilityType = AirbaseFacilityType.Cup;
            var site = FindSite((int)facilityType);
            var go = AirbaseFacilityUtils.CreateAirbaseFacility(facilityType, site.transform.position, Quaternion.identity);
            go.transform.SetParent(site.transform);
            _cupFacility = go.GetOrAddComponent<AirbaseCupFacility>();
        }
        
        /// <summary>
        /// Set only by PlaceToSite and cleared at the start of every LoadFacility call.
        /// </summary>
        public AirbaseFacility AttackSupporter{ get; private set; }

        /// <summary>
        /// Compares horizontal distance only: the facility's height is replaced by the supporter's,
        /// and the squared length is checked against the squared impact range, so no square root is
        /// needed. Returns false when the manager, the supporter or the facility is missing.
        /// </summary>
        public static bool IsImpactByAttackSupporter(int facilityId)
        {
            if (!MonoSingleton<AirbaseFacilitySiteMgr>.Exist()) return false;
            if (MonoSingleton<AirbaseFacilitySiteMgr>.Inst.AttackSupporter == null) return false;
            var facility = MonoSingleton<AirbaseFacilitySiteMgr>.Inst.FindFacility(facilityId);
            if(facility == null) return false;
            var pos = facility.transform.position;
            var spos = MonoSingleton<AirbaseFacilitySiteMgr>.Inst.AttackSupporter.transform.position;
            pos.y = spos.y;
            return (pos - spos).sqrMagnitude < AirbaseFacilityUtils.SqrAttackSupporterImpactRange;
        }

        public Color GetSitePlaneColor(bool valid)
        {
            if (!valid) return SitePlaneRed;
            return SitePlaneGreen;
        }
        
        /// <summary>
        /// Reloads all facilities from the player's own airbase profile.
        /// </summary>
        public void UpdateMyFacility()
        {
            LoadFacility(ProfileMgr.AirbaseProfile.Facility);
        }
        
        protected override void Construct()
        {
            
        }

        /// <summary>
        /// Forgets recorded facilities and sites and releases the site-plane pool.
        /// </summary>
        protected override void Release()
        {
            facilityRecords.Clear();
            siteDict.Clear();
            sitePlanePool?.Release();
        }
    }
}
