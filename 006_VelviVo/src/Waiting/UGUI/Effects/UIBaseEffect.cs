/*
 * Base class for UI mesh effects that exposes the graphic's RectTransform geometry: size, center,
 * pivot, canvas scale, and the rect's four corners in world or local space. The corner properties
 * rebuild shared arrays from CornersOffset on every read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Waiting.UGUI.Effects
{
    public abstract class UIBaseEffect : BaseMeshEffect
    {
        public float ScaleFactor
        {
            get
            {
                // Without a graphic or canvas the scale falls back to 1, so callers can multiply
                // by it unconditionally.
                if (graphic == null || graphic.canvas == null)
                {
                    return 1f;
                }
                return graphic.canvas.scaleFactor;
            }
        }

        public RectTransform RectTransform => graphic.transform as RectTransform;

        public virtual float Width => RectTransform.rect.width;

        public virtual float Height => RectTransform.rect.height;

        public virtual Vector2 RectSize => RectTransform.rect.size;

        public Vector2 Position => (Vector2) RectTransform.TransformPoint(RectTransform.rect.center);

        public virtual Vector2 RectCenter => RectTransform.rect.center;

        public Vector2 Poivt => RectTransform.pivot;

        /// <summary>
        /// World-space corners of the rect, in CornersOffset order, following the transform's scale
        /// and rotation. Each read rewrites and returns the same shared array.
        /// </summary>
        public virtual Vector3[] WouldCorners
        {
            get
            {
                for (int i = 0; i < wouldCorners.Length; i++)
                {
                    // For a 100x50 rect centred on its pivot, the first offset (-1,-1) gives local
                    // (-50,-25), which is then converted to world space.
                    wouldCorners[i] = RectTransform.TransformPoint(RectCenter + new Vector2(CornersOffset[i][0] * Width / 2f,
                        CornersOffset[i][1] * Height / 2f));
                }

                return wouldCorners;
            }
        }

        public virtual Vector2[] RectCorners
        {
            get
            {
                for (int i = 0; i < rectCorners.Length; i++)
                {
                    rectCorners[i] = new Vector2(CornersOffset[i][0] * Width / 2f,
                        CornersOffset[i][1] * Height / 2f);
                    for (int j = 0; j < 2; j++)
                    {
                        // Shifts each corner by the pivot. With pivot (0,0) and size 100x50,
                        // corner (-1,-1) moves from (-50,-25) to (0,0) and (1,1) moves to
                        // (100,50), matching the rect's local coordinates. Like WouldCorners, each
                        // read overwrites the same array.
                        rectCorners[i][j] += (0.5f - Poivt[j]) * RectSize[j];
                    }
                }

                return rectCorners;
            }
        }

        /// <summary>
        /// Six vertices forming two triangles, (-1,-1)(-1,1)(1,1) and (1,1)(1,-1)(-1,-1), that
        /// together cover the square from -1 to 1.
        /// </summary>
        protected readonly List<Vector3> ImageOffset = new List<Vector3>
        {
            new Vector3(-1f, -1f, 0f),
            new Vector3(-1f, 1f, 0f),
            new Vector3(1f, 1f, 0f),
            new Vector3(1f, 1f, 0f),
            new Vector3(1f, -1f, 0f),
            new Vector3(-1f, -1f, 0f),
        };

        /// <summary>
        /// Corner order used by both corner properties: bottom-left, top-left, top-right,
        /// bottom-right.
        /// </summary>
        protected readonly List<Vector2> CornersOffset = new List<Vector2>
        {
            new Vector2(-1f, -1f),
            new Vector2(-1f, 1f),
            new Vector2(1f, 1f),
            new Vector2(1f, -1f),
        };

        protected Vector3[] wouldCorners = new Vector3[4];
        protected Vector2[] rectCorners = new Vector2[4];
    }
}
