/*
 * A plane-characteristic condition that always reports unmet, so a characteristic tied to it is
 * never triggered through this check.
 */
namespace PlaneChar
{
    using GameController;
    using Dravinix;

    public class Damage2GroundOrSeaCon : BasePlaneCharCondition
    {
        public Damage2GroundOrSeaCon(PlayerPlaneAction player) : base(player)
        {
        }

        protected override bool MeetTheConditions()
        {
            return false;
        }
    }
}
