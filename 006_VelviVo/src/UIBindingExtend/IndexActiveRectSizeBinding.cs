/*
 * Sets this RectTransform's sizeDelta to the RectSize entry at the bound index; an index at or
 * past the array end leaves the size unchanged.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

namespace UIBindingExtend
{
    public class IndexActiveRectSizeBinding : IndexActiveBinding
    {
        protected override void ApplyNewValue(int index)
        {
            if (RectSize.Length > index && RectTransform != null)
            {
                RectTransform.sizeDelta = RectSize[index];
            }
        }

        public Vector2[] RectSize;

        /// <summary>
        /// Filled by OnValidate, which runs only in the editor, so the reference must be saved with
        /// the object.
        /// </summary>
        [InspectorReadOnly]
        public RectTransform RectTransform;

        protected override void OnValidate()
        {
            base.OnValidate();
            if (RectTransform == null)
            {
                RectTransform = GetComponent<RectTransform>();
            }
        }
    }
}
