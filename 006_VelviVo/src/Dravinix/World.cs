/*
 * Holds per-map static state: one shared selection-circle object and a horizontal plane at the
 * airbase facility height. CreateCurrent builds both and has to run before SearchPointOnTerrain,
 * which intersects a camera ray with that plane rather than with terrain geometry.
 * SetSelectedEffect and HideFacilitySelectedEffect move the single circle between facilities by
 * reparenting it.
 */
using UnityEngine;

namespace Dravinix
{
    public static class World
    {
        public static float Altitude { get; private set; } //当前最高高度

        public static GameObject FacilitySelectedCircle { get; private set; } //当前已选中设施

        public static void CreateCurrent(Rect mapRect)
        {
            float facilityHeight = AirbaseFacilitySiteMgr.FacilityHeight;
            CreateFacilitySelectedCircle();
            TerrainPlane = new UnityEngine.Plane(Vector3.up, new Vector3(0, facilityHeight, 0));
        }
        
        public static void Clean()
        {
            
        }
        
        private static void CreateFacilitySelectedCircle()
        {
            // Outside play mode no circle is created, leaving FacilitySelectedCircle null, so the
            // show and hide calls return early.
            if (!Application.isPlaying)
            {
                return;
            }
            GameObject prefab = global::Loader.EtcUnitPrefabLoader("FacilitySelectedCircle");
            if (prefab)
            {
                FacilitySelectedCircle = Object.Instantiate(prefab, new Vector3(0.0f, Altitude + 1, 0.0f), Quaternion.identity);
                FacilitySelectedCircle.SetActive(false);
            }
        }

        private static UnityEngine.Plane TerrainPlane;

        public static void SetSelectedEffect(Transform facilityModel)
        {
            if (!FacilitySelectedCircle)
            {
                return;
            }
            // Passing false keeps the local offset instead of the world position, so the circle
            // snaps to the facility's origin; selecting another facility moves this same object.
            FacilitySelectedCircle.transform.SetParent(facilityModel.transform, false);
            FacilitySelectedCircle.transform.localPosition = Vector3.zero;
            FacilitySelectedCircle.SetActive(true);
        }

        public static void HideFacilitySelectedEffect()
        {
            if (!FacilitySelectedCircle)
            {
                return;
            }
            FacilitySelectedCircle.transform.SetParent(null);
            FacilitySelectedCircle.SetActive(false);
        }

        public static bool SearchPointOnTerrain(Camera viewCamera, Vector2 screePos, out Vector3 point)
        {
            point = Vector3.zero;
            Ray ray = viewCamera.ScreenPointToRay(screePos);
            // Fails when the ray is parallel to the plane or points away from it.
            if (TerrainPlane.Raycast(ray, out float enter))
            {
                point = ray.GetPoint(enter);
                return true;
            }

            return false;
        }
    }
}
