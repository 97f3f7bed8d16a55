using UnityEngine;
using Dravinix;

namespace PlaneChar
{
    /// <summary>
    /// 角色buff条件_飞行的高度(需要绑定到角色数值影响的条件)
    /// </summary>
    public class PlaneFlightHeightCon : BasePlaneCharCondition
    {
        private float minFlightHeight;
        private float maxFlightHeight;

        public PlaneFlightHeightCon(PlayerPlaneAction player, float min, float max) : base(player) {
            minFlightHeight = min;
            maxFlightHeight = max;
        }

        /// <summary>
        /// Height is snapped to a multiple of 10 before the inclusive range test.
        /// </summary>
        protected override bool MeetTheConditions() {
            int snappedHeight = 0;
            float y = player.UnitManager.Keeper.Model.position.y;
            // C# % keeps the sign of the dividend, so remainder is negative below zero.
            int remainder = Mathf.RoundToInt(y) % 10;
            if (remainder >= 0 && remainder <= 9) {
                // Example: y = 437.6 rounds to 438, remainder = 8, snappedHeight = 430.
                snappedHeight = Mathf.RoundToInt(y) - remainder;
            }
            else {
                // Example: y = -437.6 rounds to -438, remainder = -8, snappedHeight = -438 + 8 + 10 = -420.
                snappedHeight = Mathf.RoundToInt(y) - remainder + 10;
            }
            return snappedHeight >= minFlightHeight && snappedHeight <= maxFlightHeight;
        }
    }

}
