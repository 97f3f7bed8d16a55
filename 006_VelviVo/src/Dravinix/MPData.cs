// The game's own mount point of the territory map: where a region's city, airborne or attack marker sits (own code written from its users).
using System;
using UnityEngine;

namespace Dravinix
{
    public enum MountPointType
    {
        City,
        Airborne,
        AttackSign,
    }

    [Serializable]
    public class MPData
    {
        public int regionId;
        public MountPointType mpTyp;
        public Vector2 unity2DLocation;
        // For an attack sign: the neighbouring region the attack comes from or goes to.
        public int neighborRegion;

        public bool IsAttackSpot(int neighbor)
        {
            return mpTyp == MountPointType.AttackSign && neighborRegion == neighbor;
        }
    }
}
