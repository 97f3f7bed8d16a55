/*
 * Forwards Unity's dimension-change callback to an optional rectSizeChanged action after the base
 * handling runs, so other code can react when this UI element's size changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using VelviVo;
using UnityEngine.Events;

namespace UGUIExtend
{
    [RequireComponent(typeof(RectTransform))]
    public class RectTransformListener : UIBehaviour
    {
        public UnityAction rectSizeChanged;
        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            if (rectSizeChanged != null)
            {
                rectSizeChanged.Invoke();
            }
        }
    }
}
