/*
 * Met whenever the plane's own LockedByOtherMissile query returns true; the query is repeated on
 * every check and nothing is cached.
 */
namespace PlaneChar
{
    /// <summary>
    /// 角色buff条件_飞机是否处于被其他飞机锁定中
    /// </summary>
    public class LockedByOtherMissileCon : BasePlaneCharCondition
    {
        public LockedByOtherMissileCon(PlayerPlaneAction player, float charArea) : base(player) {
        }

        protected override bool MeetTheConditions() {
            return player.LockedByOtherMissile();
        }
    }
}
