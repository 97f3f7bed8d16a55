/*
 * Met while the plane's nose points above horizontal, meaning the angle between its forward vector
 * and world up is under 90 degrees. Exactly level flight gives false.
 */
using UnityEngine;

namespace PlaneChar
{
    /// <summary>
    /// 角色buff条件_飞机处于爬升中(需要绑定到角色数值影响的条件)
    /// </summary>
    public class PlaneStateInClimbCon : BasePlaneCharCondition
    {
        public PlaneStateInClimbCon(PlayerPlaneAction player) : base(player) {
        }

        protected override bool MeetTheConditions() {
            if (Vector3.Angle(player.transform.forward, Vector3.up) - 90 < 0) {
                return true;
            }
            return false;
        }
    }
}
