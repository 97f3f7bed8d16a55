/*
 * Moves this RectTransform's anchored position to the list entry chosen by the bound index; an
 * index at or past the list end leaves the position unchanged.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine;

namespace UIBindingExtend
{
    public class IndexActiveAnchorPosBinding : IndexActiveBinding
    {
        public List<Vector2> AnchorPosList = new List<Vector2>();
        
        [InspectorReadOnly]
        public RectTransform RectTransform;

        protected override void OnValidate()
        {
            base.OnValidate();
            // OnValidate runs only in the editor, so this reference must be saved with the object
            // for play mode to use it.
            if (RectTransform == null)
            {
                RectTransform = GetComponent<RectTransform>();
            }
        }

        protected override void ApplyNewValue(int index)
        {
            if (AnchorPosList.Count > index && RectTransform != null)
            {
                RectTransform.anchoredPosition = AnchorPosList[index];
            }
        }

    }
}
