/*
 * MeetTheConditions returns false on every call, so this condition is never met through its own
 * check.
 */
namespace PlaneChar
{
    /// <summary>
    /// 角色等级条件_其他飞机角色ID等于自己(需要绑定到其他飞机的条件)
    /// </summary>
    public class OtherPlaneIDEqualMeCon : BasePlaneCharCondition
    {
        public OtherPlaneIDEqualMeCon(PlayerPlaneAction player, int missileId) : base(player) {
        }

        protected override bool MeetTheConditions() {
            return false;
        }
    }
}
