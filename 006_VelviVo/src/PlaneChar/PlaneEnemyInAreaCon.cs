/*
 * Met when the plane's precomputed enemy count for the configured distance band is above zero. The
 * band selects a counter by exact float comparison, so any min/max pair that matches none leaves
 * MeetCnt at 0 and the condition unmet.
 */
namespace PlaneChar
{
    /// <summary>
    /// 角色buff条件_范围内有敌方飞机(需要绑定到角色数值影响的条件)
    /// </summary>
    public class PlaneEnemyInAreaCon : BasePlaneCharCondition
    {
        private float minDistance;
        private float maxDistance;

        public PlaneEnemyInAreaCon(PlayerPlaneAction player, float min, float max) :base(player)
        {
            minDistance = min;
            maxDistance = max;
        }

        protected override bool MeetTheConditions() {
            MeetCnt = 0;
            // Only max is checked here, so any min paired with max 600 reads the 600 counter.
            if (maxDistance == 600f) {
                MeetCnt = player.EnemyCntDis600;
            }else if (maxDistance == 1600f && minDistance == 600f) {
                MeetCnt = player.EnemyCntDis60021600;
            }else if (maxDistance == 1600f && minDistance == 1000f) {
                MeetCnt = player.EnemyCntDis100021600;
            }else if (maxDistance == 2000f && minDistance == 1f) {
                MeetCnt = player.EnemyCntDis022000;
            }
            return MeetCnt > 0;
        }
    }
}
