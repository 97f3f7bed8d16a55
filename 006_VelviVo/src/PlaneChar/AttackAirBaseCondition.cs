/*
 * A plane-characteristic condition that always reports unmet, so a characteristic tied to it is
 * never triggered through this check.
 */
namespace PlaneChar
{
    using GameController;
    using UnityEngine;

    public class AttackAirBaseCondition : BasePlaneCharCondition
    {
        public AttackAirBaseCondition(PlayerPlaneAction player) : base(player)
        {
        }

        protected override bool MeetTheConditions()
        {
            return false;
        }
    }
}
