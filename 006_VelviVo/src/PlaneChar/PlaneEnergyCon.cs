/*
 * Met while the plane's current energy lies in the inclusive range given at construction. For
 * example, with 0.1 to 5 as in T_24, an energy of exactly 5 counts.
 */
using Dravinix.ObscuredTypes;

namespace PlaneChar
{
    /// <summary>
    /// 角色buff条件_飞机能量(需要绑定到角色数值影响的条件)
    /// </summary>
    public class PlaneEnergyCon : BasePlaneCharCondition
    {
        private float minEnergy;
        private float maxEnergy;
        public PlaneEnergyCon(PlayerPlaneAction player, float min, float max) : base(player) {
            minEnergy = min;
            maxEnergy = max;
        }

        protected override bool MeetTheConditions() {
            ObscuredFloat inFloat = player.NowEnergy;
            if (inFloat >= minEnergy && inFloat <= maxEnergy) {
                return true;
            }
            return false;
        }
    }
}
