/*
 * Represents one configured slot where a facility can stand. Init derives its group from the slot
 * id, and BindFacility and Empty track the occupying facility id. PaintGrid lazily takes a
 * coloured plane from the site manager's pool, and OnDestroy returns that plane. Occupy-range
 * checks are made against the plane.
 */
using Pool;
using UnityEngine;
using VelviVo;

namespace Dravinix
{
    public class AirbaseFacilitySite : MonoBehaviour
    {
        private FacilitySitePlane _sitePlane;

        [ShowInInspector] public AirbaseFacilitySiteGroupType GroupType { get; private set; }
        [ShowInInspector] public int SlotId { get; private set; }
        public int SlotIndex { get; private set; }
        public int FacilityId { get; private set; }
        /// <summary>
        /// Only weapon-group sites allow moving a facility to another site.
        /// </summary>
        public bool CanMigration => GroupType == AirbaseFacilitySiteGroupType.Weapon;

        public void Init(int slotId)
        {
            SlotId = slotId;
            GroupType = AirbaseFacilityUtils.ParseFacilitySiteGroupType(slotId);
            // Weapon slots keep the last two digits as their index (slot 1203 gives 3); every
            // other group gets 0.
            SlotIndex = GroupType == AirbaseFacilitySiteGroupType.Weapon ? slotId % 100 : 0;
        }

        private void OnDestroy()
        {
            if (_sitePlane)
            {
                if (MonoSingleton<AirbaseFacilitySiteMgr>.Exist())
                    MonoSingleton<AirbaseFacilitySiteMgr>.Inst.RecycleSitePlane(_sitePlane);
                _sitePlane = null;
            }
        }

        /// <summary>
        /// An id of zero or below counts as no facility.
        /// </summary>
        public bool IsEmpty => FacilityId <= 0;

        public void BindFacility(int facilityId)
        {
            FacilityId = facilityId;
        }

        public void Empty()
        {
            FacilityId = 0;
        }

        /// <summary>
        /// Without a plane (PaintGrid never called) this reports no overlap. With one, overlap and
        /// auto-occupy are the same result.
        /// </summary>
        public bool IsInOccupyRange(FacilitySitePlane otherPlane, out bool canAutoOccupy)
        {
            canAutoOccupy = false;
            if (_sitePlane)
            {
                var isIntersect = _sitePlane.IsIntersect(otherPlane);
                canAutoOccupy = isIntersect;
                return isIntersect;
            }

            return false;
        }

        /// <summary>
        /// The plane's size is set once, from the facility type of FacilityId at the first call;
        /// later calls only recolour and show it.
        /// </summary>
        public void PaintGrid(Color color)
        {
            if (!_sitePlane)
            {
                _sitePlane = MonoSingleton<AirbaseFacilitySiteMgr>.Inst.RequireSitePlane(transform, color);
                _sitePlane.SetSize(AirbaseFacilityUtils.GetFacilityPlaneSize(AirbaseFacilityTypeUtils.GetFacilityType(FacilityId)));
            }
            if (_sitePlane)
            {
                _sitePlane.SetColor(color);
                _sitePlane.gameObject.SetActive(true);
            }
        }

        public void HideGrid()
        {
            if(_sitePlane) _sitePlane.gameObject.SetActive(false);
        }
    }
}
