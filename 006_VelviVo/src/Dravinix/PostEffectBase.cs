/*
 * Base class for camera image effects. It requires a Camera on the same object, and it lazily
 * supplies that camera and a material built from the shader field, caching each of them on first
 * access.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Dravinix
{
    [RequireComponent(typeof(Camera))]
    public class PostEffectBase : MonoBehaviour
    {
        private Camera _targetCamera;
        public Shader shader;
        public Camera TargetCamera
        {
            get
            {
                if (_targetCamera == null)
                {
                    _targetCamera = GetComponent<Camera>();
                }
                return _targetCamera;
            }
        }
        private Material _material;
        public Material Material
        {
            get{
                // A null result is not cached, so a missing or unsupported shader is tried again
                // on every access.
                if (_material == null) 
                {
                    _material = GenerateMaterial(shader);
                }
                return _material;
            }
        }
    
        protected Material GenerateMaterial(Shader shader)
        {
            if (shader == null) 
            {
                return null;
            } 
            if (shader.isSupported == false) 
            {
                return null;
            }

            var mat = new Material(shader);
            // DontSave keeps this runtime-created material out of saved scenes.
            mat.hideFlags = HideFlags.DontSave;
            if (mat == null)
            {
                return null;
            }
            return mat;
        }
    }
}
