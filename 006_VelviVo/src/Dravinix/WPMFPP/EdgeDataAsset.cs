// The game's own map asset holding the territory borders: line points, the point lists of each edge and each region's neighbours (own code written from its users).
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix.WPMFPP
{
    public class EdgeDataAsset : ScriptableObject
    {
        public Vector3[] points = new Vector3[0];
        // Edge id ("<a*10000+b>_<i>") -> indexes into points.
        public Dictionary<string, List<int>> pointsIndex = new Dictionary<string, List<int>>();
        // Region id (as text) -> ids of the regions that share a border with it.
        public Dictionary<string, List<int>> neighborDic = new Dictionary<string, List<int>>();
    }
}
