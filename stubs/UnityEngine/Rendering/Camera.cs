// Stand-in for UnityEngine.Camera (plain .NET; holds settings, projects points for real, draws nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Camera : Behaviour
    {
        private static readonly List<Camera> s_All = new List<Camera>();

        public Camera() { s_All.Add(this); }

        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float depth;
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public DepthTextureMode depthTextureMode;
        public bool allowHDR = true;
        public bool allowMSAA = true;
        public bool useOcclusionCulling = true;

        private float? m_Aspect;
        private Matrix4x4? m_WorldToCamera, m_Projection;

        private static IEnumerable<Camera> Alive()
        {
            s_All.RemoveAll(c => c == null);
            return s_All;
        }
        public static Camera main
        {
            get
            {
                foreach (Camera c in Alive()) if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public static Camera[] allCameras
        {
            get { var l = new List<Camera>(); foreach (Camera c in Alive()) if (c.isActiveAndEnabled) l.Add(c); return l.ToArray(); }
        }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        /// <summary>
        /// Equal to pixelWidth in this stub, while Unity scales it by the dynamic resolution
        /// factor.
        /// </summary>
        public int scaledPixelWidth => pixelWidth;
        public int scaledPixelHeight => pixelHeight;
        public float aspect
        {
            get { if (m_Aspect.HasValue) return m_Aspect.Value; Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; }
            set => m_Aspect = value;
        }

        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                if (m_WorldToCamera.HasValue) return m_WorldToCamera.Value;
                Transform t = transform;
                Matrix4x4 world = t != null ? Matrix4x4.TRS(t.position, t.rotation, Vector3.one) : Matrix4x4.identity;
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * world.inverse;
            }
            set => m_WorldToCamera = value;
        }
        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_Projection.HasValue) return m_Projection.Value;
                if (orthographic)
                {
                    float hw = orthographicSize * aspect;
                    return Matrix4x4.Ortho(-hw, hw, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set => m_Projection = value;
        }

        public Matrix4x4 CalculateObliqueMatrix(Vector4 clipPlane)
        {
            Matrix4x4 projection = projectionMatrix;
            Vector4 q = projection.inverse * new Vector4(Math.Sign(clipPlane.x), Math.Sign(clipPlane.y), 1f, 1f);
            Vector4 c = clipPlane * (2f / Vector4.Dot(clipPlane, q));
            projection[2] = c.x - projection[3];
            projection[6] = c.y - projection[7];
            projection[10] = c.z - projection[11];
            projection[14] = c.w - projection[15];
            return projection;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Matrix4x4 view = worldToCameraMatrix;
            Vector3 cam = view.MultiplyPoint(position);
            Vector4 clip = projectionMatrix * new Vector4(cam.x, cam.y, cam.z, 1f);
            float w = Math.Abs(clip.w) < 1e-12f ? 1e-12f : clip.w;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -cam.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Matrix4x4 invP = projectionMatrix.inverse;
            float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f;
            Vector3 a = invP.MultiplyPoint(new Vector3(nx, ny, -1f));
            Vector3 b = invP.MultiplyPoint(new Vector3(nx, ny, 1f));
            float da = -a.z, db = -b.z;
            float t = Math.Abs(db - da) < 1e-12f ? 0f : (position.z - da) / (db - da);
            Vector3 pc = a + (b - a) * t;
            return cameraToWorldMatrix.MultiplyPoint(pc);
        }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(position.x * r.width + r.x, position.y * r.height + r.y, position.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 o = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 f = ViewportToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
            return new Ray(o, f - o);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
        public Ray ScreenPointToRay(Vector2 position) => ScreenPointToRay((Vector3)position);

        /// <summary>
        /// Render does nothing in this stub, unlike Unity, which renders the camera's view once
        /// when called.
        /// </summary>
        public void Render() { }
        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            fieldOfView = other.fieldOfView; orthographic = other.orthographic; orthographicSize = other.orthographicSize;
            nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; cullingMask = other.cullingMask;
            clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; depth = other.depth; targetTexture = other.targetTexture;
            rect = other.rect; depthTextureMode = other.depthTextureMode; allowHDR = other.allowHDR; allowMSAA = other.allowMSAA;
            useOcclusionCulling = other.useOcclusionCulling; m_Aspect = other.m_Aspect; m_WorldToCamera = other.m_WorldToCamera; m_Projection = other.m_Projection;
            Transform t = transform, o = other.transform;
            if (t != null && o != null) { t.position = o.position; t.rotation = o.rotation; }
        }
    }
}
