/*
 * Gives UI behaviours shared geometry helpers over their RectTransform: size, center and pivot,
 * plus four rect corners, either in world space or locally relative to the pivot. Corners are
 * filled in the same order as CornersOffset, and both corner getters rebuild the same buffers on
 * every read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UIComponent
{ 
   public abstract class UIRectTransform : UIBehaviour
    {
        #pragma warning disable
        /// <summary>
        /// Sign of each corner's half-extent, in order bottom-left, top-left, top-right,
        /// bottom-right.
        /// </summary>
        protected readonly List<Vector2> CornersOffset = new List<Vector2>()
        { new Vector2(-1, -1), new Vector2(-1, 1), new Vector2(1, 1), new Vector2(1, -1) };
        [InspectorReadOnly] protected RectTransform m_RectTransform;

        /// <summary>
        /// Reused buffers: each getter call overwrites the array returned by the previous call.
        /// </summary>
        protected Vector3[] wouldCorners = new Vector3[4];
        protected Vector2[] rectCorners = new Vector2[4];
        /// <summary>
        /// Cached on first access; stays null if the transform is not a RectTransform.
        /// </summary>
        public RectTransform RectTransform 
        { get { if (m_RectTransform == null) { m_RectTransform = transform as RectTransform; } return m_RectTransform; } }
        public virtual float Width { get { return RectTransform.rect.width; } }
        public virtual float Height { get { return RectTransform.rect.height; } }
        public virtual Vector2 RectSize { get { return RectTransform.rect.size; } }
        public Vector2 Position { get { return RectTransform.TransformPoint(RectTransform.rect.center); } }
        public virtual Vector2 RectCenter { get { return RectTransform.rect.center; } }
        public Vector2 Poivt { get { return RectTransform.pivot; } }
        public virtual Vector3[] WouldCorners
        {
            get
            {
                for (int i = 0; i < wouldCorners.Length; i++) 
                { wouldCorners[i] = RectTransform.TransformPoint(RectCenter + new Vector2(CornersOffset[i][0] * Width / 2, CornersOffset[i][1] * Height / 2)); }
                return wouldCorners;
            }
        }
        public virtual Vector2[] RectCorners
        {
            get
            {
                for (int i = 0; i < rectCorners.Length; i++)
                {
                    rectCorners[i] = new Vector2(CornersOffset[i][0] * Width / 2, CornersOffset[i][1] * Height / 2);
                    // Shifts from rect center to pivot-relative space; for 100x50 with pivot
                    // (0,0), corner 0 becomes (-50,-25)+(50,25)=(0,0) and corner 2 becomes
                    // (100,50).
                    for (int j = 0; j < 2; j++) { rectCorners[i][j] += (0.5f - Poivt[j]) * RectSize[j]; }
                }
                return rectCorners;
            }
        }
    #pragma warning restore
  }
}
