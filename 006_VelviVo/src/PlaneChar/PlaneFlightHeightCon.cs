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
            int num = 0;
            float y = player.UnitManager.Keeper.Model.position.y;
            // C# % keeps the sign of the dividend, so num2 is negative below zero.
            int num2 = Mathf.RoundToInt(y) % 10;
            if (num2 >= 0 && num2 <= 9) {
                // Example: y = 437.6 rounds to 438, num2 = 8, num = 430.
                num = Mathf.RoundToInt(y) - num2;
            }
            else {
                // Example: y = -437.6 rounds to -438, num2 = -8, num = -438 + 8 + 10 = -420.
                num = Mathf.RoundToInt(y) - num2 + 10;
            }
            return num >= minFlightHeight && num <= maxFlightHeight;
        }
    }

}
