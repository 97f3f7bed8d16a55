/*
 * Wraps Unity physics raycasts for terrain occlusion, height lifting, screen-point picking and
 * water hits. All queries write into one shared five-element RaycastHit buffer, so at most five
 * hits are seen per cast. Methods that return the array hand back that buffer, where only the
 * first hitCount entries are valid until the next query overwrites it. Screen-ray searches sort
 * that prefix by distance before use, while the single-hit searches scan for the smallest
 * distance.
 */
using UnityEngine;

namespace Dravinix
{
    public static class RaycastUtil
    {
        /// <summary>
        /// Shared by every method here and handed out without copying, so callers must read the
        /// results before the next raycast from this class.
        /// </summary>
        private static readonly RaycastHit[] rayCastHits = new RaycastHit[5]; 
        public static bool IsHitTerrain(RaycastHit hitInfo)
        {
            if (hitInfo.transform.gameObject.layer == LayerMgr.Layer_Terrain)
                return true;
            return false;
        }
        
        public static bool IsTerrainOccluded(Vector3 fromPosition, Vector3 toPosition)
        {
            var dir = toPosition - fromPosition;
            // The ray length equals the distance between the two points, so only terrain lying
            // between them counts as occlusion.
            return Physics.RaycastNonAlloc(new Ray(fromPosition, dir), rayCastHits, dir.magnitude, LayerMgr.LayerMask_Terrain, QueryTriggerInteraction.Ignore) > 0;
        }

        public static Vector3 EnsureNoTerrainOcclusion(Vector3 toPosition, float offsetHeight = 100f)
        {
            Vector3 fromPosition = toPosition;
            // Casting down from height 4000 for 4000 units covers heights from 4000 down to zero.
            fromPosition.y = 4000f;
            int hitCnt = Physics.RaycastNonAlloc(new Ray(fromPosition, Vector3.down), rayCastHits, 4000f, LayerMgr.LayerMask_Terrain, QueryTriggerInteraction.Ignore);
            if (hitCnt > 0)
            {
                // The nearest hit on a downward ray is the highest surface. If it lies above the
                // target, the target is lifted to that surface plus offsetHeight: ground at 250,
                // target at 200 and offset 100 give height 350.
                RaycastHit min = rayCastHits[0];
                for (int i = 1; i < hitCnt; i++)
                {
                    RaycastHit cur = rayCastHits[i];
                    if (cur.distance < min.distance)
                        min = cur;
                }
                return min.point.y > toPosition.y ? min.point + Vector3.up * offsetHeight : toPosition;
            }
            return toPosition;
        }

        public static void SortHitResultsByDistance(RaycastHit[] hitResults, int count)
        {
            // Clamping keeps count within the array, and zero or one item needs no sorting. The
            // nested loop swaps any later, closer hit into slot i, ordering the prefix ascending
            // in place.
            count = Mathf.Clamp(count, 0, hitResults.Length);
            if (count < 2) return;
            for (int i = 0; i < count - 1; i++)
            {
                for (int j = i + 1; j < count; j++)
                {
                    if (hitResults[j].distance < hitResults[i].distance)
                    {
                        RaycastHit temp = hitResults[j];
                        hitResults[j] = hitResults[i];
                        hitResults[i] = temp;
                    }
                }
            }
        }

        public static (bool hit, Vector3 point, int index) SearchHitTerrainSurface(Camera viewCamera, Vector2 screenPosition)
        {
            (bool hit, Vector3 point, int index) result = (false, Vector3.zero, 0);
            int layerMask = LayerMgr.LayerMask_Terrain;  
            Ray ray = viewCamera.ScreenPointToRay(screenPosition);
            // int.MaxValue as the distance gives an effectively unlimited ray.
            int hitCount = Physics.RaycastNonAlloc(ray, rayCastHits, int.MaxValue, layerMask, QueryTriggerInteraction.Ignore);
            if (hitCount < 1) return result;
            SortHitResultsByDistance(rayCastHits, hitCount);
            for (int i = 0; i < hitCount; i++)
            {
                RaycastHit hit = rayCastHits[i];
                // Hits are already limited by the terrain mask, and IsHitTerrain further requires
                // the exact Layer_Terrain layer. The index returned is the hit's position in the
                // sorted buffer.
                if (IsHitTerrain(hit))
                {
                    result.hit = true;
                    result.point = hit.point;
                    result.index = i;
                    break;
                }
            }
            return result;
        }
        
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void LogRaycastHit(RaycastHit[] rayCastHits, int hitCount)
        {
            if (hitCount < 1) return;
            for (int i = 0; i < hitCount; i++)
            {
                RaycastHit hit = rayCastHits[i];
            }
        }
        
        /// <summary>
        /// 射线搜索 按距离排序 
        /// </summary>
        public static RaycastHit[] SearchRaycastHit(Camera viewCamera, Vector2 position, int layerMask, out int hitCount)
        {
            hitCount = 0;
            // With no usable camera, hitCount stays 0 and the buffer is returned unchanged, so
            // callers must rely on hitCount, not on the array contents.
            if (viewCamera == null || !viewCamera.enabled)
            {
                return rayCastHits;
            }
            Ray ray = viewCamera.ScreenPointToRay(position);
            hitCount = Physics.RaycastNonAlloc(ray, rayCastHits, int.MaxValue, layerMask, QueryTriggerInteraction.Ignore);
            if (hitCount < 1)
            {
                return rayCastHits;
            }
            SortHitResultsByDistance(rayCastHits, hitCount);
            return rayCastHits;
        }
        
        /// <summary>
        /// 射线搜索  设施
        /// </summary>
        public static RaycastHit[] SearchRaycastHitFacility(Camera viewCamera, Vector2 position, out int hitCount)
        {
            //设施射线
            int layerMask = LayerMgr.LayerMask_Building;
            Ray ray = viewCamera.ScreenPointToRay(position);
            hitCount = Physics.RaycastNonAlloc(ray, rayCastHits, int.MaxValue, layerMask, QueryTriggerInteraction.Ignore);
            if (hitCount < 1)
            {
                // Unlike SearchRaycastHit, a miss here returns null rather than the buffer, so
                // callers must check for null.
                return null;
            }
            SortHitResultsByDistance(rayCastHits, hitCount);
            return rayCastHits;
        }

        /// <summary>
        /// 射线搜索，水平面
        /// </summary>
        /// <param name="fromPosition">位置</param>
        /// <param name="dir">方向</param>
        /// <param name="hitPosition">击中点</param>
        public static bool SearchRaycastHitWater(Vector3 fromPosition, Vector3 dir,
            out  Vector3 hitPosition)
        {
            hitPosition = fromPosition;
            int layerMask = LayerMgr.LayerMask_Water;
            Ray ray = new Ray(fromPosition, dir);
            float angle = Vector3.Angle(ray.direction, Vector3.down); 
            // An angle of 90 degrees or more from straight down means the ray does not descend, so
            // no search is made.
            if(angle >= 90f) return false;
            float hypotenuse = Mathf.Cos(angle * Mathf.Deg2Rad);
            // Slant distance needed to reach height zero, plus a 10-unit margin: from height 100
            // at 60 degrees, cos is 0.5, giving 100 / 0.5 + 10 = 210.
            float maxDistance = fromPosition.y / hypotenuse + 10;
            int hitCount = Physics.RaycastNonAlloc(ray, rayCastHits, maxDistance, layerMask,
                QueryTriggerInteraction.Ignore );
            if (hitCount < 1)
            {
                return false;
            }
            // Picks the closest of the unsorted hits with a linear scan.
            var hit = rayCastHits[0];
            for (int i = 1; i < hitCount; i++)
            {
                RaycastHit cur = rayCastHits[i];
                if (cur.distance < hit.distance)
                    hit = cur;
            }
            hitPosition = hit.point;
            return true;
        }
    }
}
