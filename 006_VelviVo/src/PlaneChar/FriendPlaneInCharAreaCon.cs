/*
 * Condition that is always met: MeetTheConditions returns true, and the own plane is put into
 * MeetConditionsPlayers at construction and again after every clear.
 */
namespace PlaneChar
{
    /// <summary>
    /// 角色buff条件_所在范围内有友方飞机(需要绑定到角色数值影响的条件)
    /// </summary>
    public class FriendPlaneInCharAreaCon : BasePlaneCharCondition
    {
        private float CharArea;
        public FriendPlaneInCharAreaCon(PlayerPlaneAction player, float charArea) : base(player) {
            CharArea = charArea;
            MeetConditionsPlayers.Add(player);
        }

        protected override bool MeetTheConditions() {
            return true;
        }

        public override void ClearMeetConditionsPlayers() {
            base.ClearMeetConditionsPlayers();
            MeetConditionsPlayers.Add(player);
        }
    }
}
