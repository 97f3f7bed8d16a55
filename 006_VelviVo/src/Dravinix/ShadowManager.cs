// The hangar plane's ground shadow: picks the shadow texture of the shown plane (name from the config, texture from the loader) and follows its transform; the stand-in renderer draws nothing.
using System;
using UnityEngine;

namespace Dravinix
{
    public class ShadowManager : MonoBehaviour
    {
        /// <summary>Plane code to shadow texture name; set by the config tables.</summary>
        public static Func<string, string> GetPlaneShadowTexture;
        /// <summary>Texture name to texture; set by the game's loader.</summary>
        public static Func<string, Texture2D> ShadowTextureLoader;

        public Texture2D ShadowTexture { get; private set; }
        public Transform Target { get; private set; }

        public void UpdateShadow(string planeCode, string eggPlaneName, Transform target)
        {
            Target = target;
            var textureName = GetPlaneShadowTexture?.Invoke(planeCode);
            ShadowTexture = string.IsNullOrEmpty(textureName) ? null : ShadowTextureLoader?.Invoke(textureName);
        }
    }
}
