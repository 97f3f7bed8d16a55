/*
 * Met while the speed reported by the plane's speed control is within the inclusive min-max range,
 * read fresh on every check. For example, with 100 to 240 a speed of exactly 240 meets it.
 */
namespace PlaneChar
{
    /// <summary>
    /// 角色buff条件_飞行的速度(需要绑定到角色数值影响的条件)
    /// </summary>
    public class PlaneFlightSpeedCon : BasePlaneCharCondition
    {
        private float minFlightSpeed;
        private float maxFlightSpeed;
        public PlaneFlightSpeedCon(PlayerPlaneAction player, float min, float max) : base(player) {
            minFlightSpeed = min;
            maxFlightSpeed = max;
        }

        protected override bool MeetTheConditions() {
            float speed = player.speedControl.GetSpeed();
            if (speed >= minFlightSpeed && speed <= maxFlightSpeed) {
                return true;
            }
            return false;
        }
    }
}
