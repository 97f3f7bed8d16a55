/*
 * Holds the renderers and two colours of a flag base, and caches the _TintColor shader property ID
 * in a static field the first time Awake runs.
 */
using UnityEngine;

namespace Dravinix
{
    public class FlagLightBaseHierarchyKeeper : MonoBehaviour
    {
        public Renderer[] Renderers;


        public Color MateColor;
        public Color OppenColor;

        static int _tintColor;
        private void Awake()
        {
            if (_tintColor == 0)
            {
                _tintColor = Shader.PropertyToID("_TintColor");
            }
        }

        public void SetUp(BattleFlagBase flagBase)
        {
            var matPro = new MaterialPropertyBlock();
            
            foreach (var rd in Renderers)
            {
            }
        }
    }
}
