/*
 * Distorts a camera's image only where objects on chosen layers are visible. Before each cull of
 * the host camera, a hidden helper camera copies the host's settings and renders those layers
 * against black into a small single-channel temporary texture. OnRenderImage then gives that mask,
 * a noise texture and the strength values to the material and blits through it. A messenger event
 * turns the component on and off, and a global flag bypasses it with a plain copy.
 */
using UnityEngine;

namespace Dravinix
{
    public class EngineFlameDistortEffect : PostEffectBase
    {
        private static readonly int NoiseTex = Shader.PropertyToID("_NoiseTex");
        [Range(0,1)]
        public float DistortTimeFactor =  0.15f;
        [Range(0,0.2f)]
        public float DistortStrength = 0.01f;
        public Texture NoiseTexture;
        private static readonly int TimeFactor = Shader.PropertyToID("_DistortTimeFactor");
        private static readonly int Strength = Shader.PropertyToID("_DistortStrength");
        private static readonly int MaskTex = Shader.PropertyToID("_MaskTex");
        
        public LayerMask LayerMask;
        public float FarClipPlane = 10f;
        /// <summary>
        /// downSample is a right shift on the camera size: with 1, a 1920x1080 view gives a 960x540
        /// mask, and with 2 it gives 480x270.
        /// </summary>
        [Range(0, 5)]
        public int downSample = 1;
        private Camera _maskCam;
        private RenderTexture _maskCameraTargetTexture;

        /// <summary>
        /// Pushes the edited layer mask and far-clip value to the helper camera, if that camera has
        /// been created.
        /// </summary>
        [InspectorButton]
        public void UpdateMaskCam()
        {
            if (_maskCam != null)
            {
                _maskCam.cullingMask = LayerMask;
                _maskCam.farClipPlane = FarClipPlane;
            }
        }

        private void Awake()
        {
            Messenger<bool>.AddListener("PlaneEngineFlameOpen", OnPlaneEngineStateChanged);
        }
        
        private void OnDestroy()
        {
            Messenger<bool>.RemoveListener("PlaneEngineFlameOpen", OnPlaneEngineStateChanged);
        }

        RenderTexture CreateMaskTex(Camera cam)
        {
            var w = cam.scaledPixelWidth >> downSample;
            var h = cam.scaledPixelHeight >> downSample;
            RenderTexture rt = new RenderTexture(w, h, 0, RenderTextureFormat.R8);
            cam.targetTexture = rt;
            return rt;
        }
        
        void OnPlaneEngineStateChanged(bool open)
        {
            this.enabled = open;
        }
        
        void OnPreCull()
        {
            // The previous frame's mask is released first, so at most one temporary texture is
            // held at a time. When the global disable flag is set, the mask stays null after this.
            if (_maskCameraTargetTexture)
            {
                RenderTexture.ReleaseTemporary(_maskCameraTargetTexture);
                _maskCameraTargetTexture = null;
            }
            
            if (AppearanceControl.FlameDistortEffectDisable) return;
            
            if (!_maskCam)
            {
                // The helper camera is created lazily, hidden and not saved. It is kept disabled
                // so it renders only when Render is called explicitly.
                var maskCam = new GameObject("FlameDistortCamera", typeof(Camera));
                maskCam.hideFlags = HideFlags.HideAndDontSave; 
                _maskCam = maskCam.GetComponent<Camera>();
                _maskCam.enabled = false;
            }

            _maskCameraTargetTexture =
                RenderTexture.GetTemporary(TargetCamera.pixelWidth >> downSample, 
                    TargetCamera.pixelHeight >> downSample, 0, RenderTextureFormat.R8);
            
            if (_maskCam != null)
            {
                // Settings are copied every frame, so the mask follows the host camera's view as
                // it moves.
                SyncCameraParameter();
                _maskCam.targetTexture = _maskCameraTargetTexture;
                _maskCam.Render();
            }
        }
        
        private void SyncCameraParameter()
        {
            _maskCam.CopyFrom(TargetCamera);
            _maskCam.depthTextureMode = DepthTextureMode.None;
            _maskCam.cullingMask = LayerMask;
            _maskCam.allowHDR = false;
            _maskCam.allowMSAA = false;
            _maskCam.depth = -999;
            _maskCam.backgroundColor = Color.black;
            // With a black clear and an R8 target, pixels that show no masked object hold zero.
            _maskCam.clearFlags = CameraClearFlags.SolidColor;
            _maskCam.useOcclusionCulling = false;
        }
        
        void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            if (AppearanceControl.FlameDistortEffectDisable)
            {
                Graphics.Blit(src, dest);
                return;
            }
            
            // With no usable material (no shader, or an unsupported one), the image is copied
            // through unchanged.
            if (Material!=null)
            {
                Material.SetTexture(NoiseTex, NoiseTexture);
                Material.SetFloat(TimeFactor, DistortTimeFactor);
                Material.SetFloat(Strength, DistortStrength);
                Material.SetTexture(MaskTex, _maskCameraTargetTexture);
                Graphics.Blit(src, dest,Material);
            }
            else
            {
                Graphics.Blit(src, dest);
            }
        }
    }
}
