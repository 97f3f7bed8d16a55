/*
 * Met when at least one target currently returned by the plane's target locker is a ship, tank or
 * radar unit. The first such target ends the scan with true, and an empty target list gives false.
 */
namespace PlaneChar
{
    /// <summary>
    /// 角色buff条件_攻击陆海目标成功(需要绑定到角色数值影响的条件)
    /// </summary>
    public class LockGroundOrSeaTargetCon : BasePlaneCharCondition
    {
        public LockGroundOrSeaTargetCon(PlayerPlaneAction player) : base(player) {
        }

        protected override bool MeetTheConditions() {
            foreach (MissileTarget item in player.TargetLockerManager.GetTargets()) {
                if (item.UnitManager.SpecificType == SpecificType.Ship) {
                    return true;
                }
                if (item.UnitManager.SpecificType == SpecificType.Tank) {
                    return true;
                }
                if (item.UnitManager.SpecificType == SpecificType.RadarUnit) {
                    return true;
                }
            }
            return false;
        }
    }
}
