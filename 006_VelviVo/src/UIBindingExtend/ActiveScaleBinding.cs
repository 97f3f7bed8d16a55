/*
 * Sets the local scale to ActiveScale when the bound boolean is true and to DeActiveScale when it
 * is false; both default to one, so nothing changes until one is edited.
 */
using UIBinding;
using UnityEngine;

namespace UIBindingExtend
{
    public class ActiveScaleBinding : BooleanBinding
    {
        public Vector3 ActiveScale = Vector3.one;
        public Vector3 DeActiveScale = Vector3.one;

        protected override void ApplyNewValue(bool newValue)
        {
            transform.localScale = newValue ? ActiveScale : DeActiveScale;
        }
    }
}
