/*
 * Met while the plane's current missile weapon name equals "M" followed by the number given at
 * construction. The comparison is exact and case-sensitive.
 */
namespace PlaneChar
{
    /// <summary>
    /// 角色等级条件_使用[武器ID]发射导弹(需要绑定到角色数值影响的条件)
    /// </summary>
    public class UseMissileIdCon : BasePlaneCharCondition
    {
        private string needMissileCode;
        public UseMissileIdCon(PlayerPlaneAction player, int missileId) : base(player) {
            needMissileCode = "M" + missileId.ToString();
        }

        protected override bool MeetTheConditions() {
            return player.MissileProperty.WeaponName == needMissileCode;
        }
    }
}
