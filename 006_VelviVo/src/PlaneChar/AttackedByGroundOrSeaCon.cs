/*
 * A plane-characteristic condition that is met while the player plane's CurDamagedByGroundOrSea
 * flag is set; the flag is read fresh on every check.
 */
namespace PlaneChar
{
    using GameController;
    using Dravinix;

    public class AttackedByGroundOrSeaCon : BasePlaneCharCondition
    {
        public AttackedByGroundOrSeaCon(PlayerPlaneAction player) : base(player)
        {
        }

        protected override bool MeetTheConditions()
        {
            return player.CurDamagedByGroundOrSea;
        }
    }
}
