/*
 * Holds a screen rectangle inset from the edges by Padding, computed once in Construct from the
 * screen size at that moment, and tests screen positions against it.
 */
namespace VelviVo {
using UnityEngine;

    public class FingerRect : Dravinix.MonoSingleton<FingerRect>
    {
        [InspectorReadOnly]
        public Rect Rect;
        public RectOffset Padding;

        public bool Contains(Vector3 screenPos)
        {
            return Rect.Contains(screenPos);
        }

        protected override void Construct()
        {
            Rect = Rect.MinMaxRect(Padding.left, Padding.bottom, Screen.width - Padding.right, Screen.height - Padding.top);
        }

        protected override void Release()
        {
        }

    }
}
