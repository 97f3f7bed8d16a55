/*
 * On Start, copies the lightmap index and scale-offset from the assigned LightmapData onto this
 * object's MeshRenderer.
 */
using UnityEngine;

namespace Dravinix.BattleEfx
{
    [RequireComponent(typeof(MeshRenderer))]
    public class SingleLightmapObject : MonoBehaviour
    {
        public LightmapData LightmapData;
        public MeshRenderer MeshRenderer;
        void Start()
        {
            MeshRenderer.lightmapIndex = LightmapData.LightmapIndex;
            MeshRenderer.lightmapScaleOffset = LightmapData.LightmapOffset;
        }
        
    }
}
