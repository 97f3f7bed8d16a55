// Stand-in for Ara trails' AraTrail component: holds its lifetime and materials; draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Ara
{
    public class AraTrail : MonoBehaviour
    {
        public float time = 1f;
        public List<Material> materials = new List<Material> { null };

        public void Clear() { }
    }
}
