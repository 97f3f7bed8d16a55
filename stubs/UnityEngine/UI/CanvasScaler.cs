// Stand-in for UnityEngine.UI CanvasScaler and GraphicRaycaster: the scaler works out the canvas scale from Screen; the raycaster hits nothing.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    [ExecuteAlways]
    [DisallowMultipleComponent]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        [SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] private ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] private float m_MatchWidthOrHeight;

        protected CanvasScaler() { }

        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }

        protected override void OnEnable() { base.OnEnable(); Handle(); }
        protected virtual void Update() { Handle(); }

        // Sets the canvas scale, and for a root screen-space canvas sizes its rect to the screen in canvas units.
        protected virtual void Handle()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace) return;
            float sw = Screen.width, sh = Screen.height, scale = m_ScaleFactor;
            // ConstantPhysicalSize falls back to the set scale factor here; Unity derives that
            // scale from the screen DPI.
            if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize && m_ReferenceResolution.x > 0 && m_ReferenceResolution.y > 0 && sw > 0 && sh > 0)
            {
                float rw = sw / m_ReferenceResolution.x, rh = sh / m_ReferenceResolution.y;
                if (m_ScreenMatchMode == ScreenMatchMode.Expand) scale = Mathf.Min(rw, rh);
                else if (m_ScreenMatchMode == ScreenMatchMode.Shrink) scale = Mathf.Max(rw, rh);
                else scale = Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(rw, 2f), Mathf.Log(rh, 2f), m_MatchWidthOrHeight));
            }
            if (scale <= 0f) scale = 1f;
            canvas.scaleFactor = scale;
            if (transform is RectTransform rt && sw > 0 && sh > 0)
            {
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.zero;
                rt.sizeDelta = new Vector2(sw / scale, sh / scale);
                rt.localScale = new Vector3(scale, scale, scale);
            }
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        protected GraphicRaycaster() { }

        public override Camera eventCamera
        {
            get
            {
                Canvas c = GetComponent<Canvas>();
                return c == null || c.renderMode == RenderMode.ScreenSpaceOverlay ? null : c.worldCamera;
            }
        }

        // Nothing is drawn, so no graphic is ever under the pointer.
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }
}
