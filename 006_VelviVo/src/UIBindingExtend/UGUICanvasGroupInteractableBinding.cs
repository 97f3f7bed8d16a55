/*
 * Sets a CanvasGroup's interactable and blocksRaycasts together from a boolean, so false also lets
 * clicks pass through. OnValidate, which Reset also runs, fills an empty CanvasGroup field from
 * the same object.
 */
using UIBinding;
using UnityEngine;

namespace UIBindingExtend
{
    public class UGUICanvasGroupInteractableBinding : BooleanBinding
    {
        public CanvasGroup CanvasGroup;
        protected override void OnValidate()
        {
            base.OnValidate();

            if (!CanvasGroup)
            {
                CanvasGroup = GetComponent<CanvasGroup>();
            }
        }
        void Reset()
        {
            OnValidate();
        }
        protected override void ApplyNewValue(bool newValue)
        {
            if (CanvasGroup)
            {
                CanvasGroup.interactable = newValue;
                CanvasGroup.blocksRaycasts = newValue;
            }
        }
    }

}
