// The game's own map asset holding the territory map's mount points and war-area points (own code written from its users).
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix.WPMFPP
{
    public enum AreaMapType
    {
        Zone,
        Periphery,
    }

    public class MountPointDataAssets : ScriptableObject
    {
        // The first war-area points belong to the three zones; the periphery areas follow them.
        public const int ZoneCount = 3;

        public List<MPData> mpDatas = new List<MPData>();
        public Vector2[] warAreaMp = new Vector2[0];

        // Index of the first war-area point of the given kind of area.
        public static int GetAreaPointOffset(AreaMapType type)
        {
            return type == AreaMapType.Periphery ? ZoneCount : 0;
        }
    }
}
