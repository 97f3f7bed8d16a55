namespace PlaneChar
{
    /// <summary>
    /// 角色buff条件_范围内无敌方飞机(需要绑定到角色数值影响的条件)
    /// </summary>
    public class NotPlaneEnemyInAreaCon : BasePlaneCharCondition
    {
        private float minDistance;
        private float maxDistance;

        /// <summary>
        /// min and max must match the values the check below expects, or no enemy count is read.
        /// </summary>
        public NotPlaneEnemyInAreaCon(PlayerPlaneAction player, float min, float max) : base(player) {
            minDistance = min;
            maxDistance = max;
        }

        /// <summary>
        /// Only the 0-to-1600 band is backed by a stored count: max must be exactly 1600 and min at
        /// most 1.
        /// </summary>
        protected override bool MeetTheConditions() {
            int enemyCount = 0;
            // For any other band, enemyCount stays 0, so the condition reports "no enemy" and is met.
            if (maxDistance == 1600f && minDistance <= 1f) {
                enemyCount = player.EnemyCntDisIn1600;
            }
            return enemyCount == 0;
        }
    }
}
