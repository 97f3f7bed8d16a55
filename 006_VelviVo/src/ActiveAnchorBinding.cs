/*
 * Switches a RectTransform between two stored offset pairs as a bound boolean changes, and can
 * also shift the content of a ScrollRect on the same object. OnValidate (also run from Reset)
 * caches the RectTransform. The two context-menu commands copy the current offsets into the active
 * or inactive slot, so each layout must be arranged and captured in the editor before it is used.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class ActiveAnchorBinding : UIBinding.BooleanBinding
{
    public bool controlScroll;
    public ActiveAnchorBinding.RectValue ActiveValue;
    public ActiveAnchorBinding.RectValue DeactiveValue;
    /// <summary>
    /// Filled from this object by OnValidate when empty, and read by every other method.
    /// </summary>
    [InspectorReadOnly(InspectorDiplayMode.Always)] public RectTransform RectTransform;
    
    void Reset()
    {
        OnValidate();
    }
    
    protected override void OnValidate()
    {
        base.OnValidate();
        if (RectTransform == null)
        {
            RectTransform = GetComponent<RectTransform>();
        }
    }
    
    [UnityEngine.ContextMenu("SetActive")]
    void SetActive()
    {
        ActiveValue.OffsetMin = RectTransform.offsetMin;
        ActiveValue.OffsetMax = RectTransform.offsetMax;
    }
    
    [UnityEngine.ContextMenu("SetDeactive")]
    void SetDeactive()
    {
        DeactiveValue.OffsetMin = RectTransform.offsetMin;
        DeactiveValue.OffsetMax = RectTransform.offsetMax;
    }
    
    protected override void ApplyNewValue(bool newValue)
    {
        if (controlScroll)
        {
            ScrollRect scroll = GetComponent<ScrollRect>();
            if (scroll != null)
            {
                float contentSizeY = scroll.content.sizeDelta.y;
                Vector2 p = scroll.content.anchoredPosition;
                float contentScrollValue = p.y;
                // The scroll amount is the drop in the top offset from the inactive layout to the
                // active one; for example, an inactive OffsetMax.y of 0 and an active one of -100
                // give 100.
                float activeScrollValue = DeactiveValue.OffsetMax.y - ActiveValue.OffsetMax.y;
                // When the content left past the scroll position is within that amount, the
                // position is lowered. Otherwise, if the position itself is within it, the
                // position is raised. For example, size 500, position 450 and amount 100 give 50
                // <= 100, so the position becomes 350.
                if (contentSizeY - contentScrollValue <= activeScrollValue)
                {
                    p.y = p.y - activeScrollValue;
                    scroll.content.anchoredPosition = p;
                }
                else if (contentScrollValue <= activeScrollValue)
                {
                    p.y = p.y + activeScrollValue;
                    scroll.content.anchoredPosition = p;
                }
            }
        }

        // The offsets are applied after any scroll change, and the same path runs for both true
        // and false.
        RectTransform.offsetMax = newValue ? ActiveValue.OffsetMax : DeactiveValue.OffsetMax;
        RectTransform.offsetMin = newValue ? ActiveValue.OffsetMin : DeactiveValue.OffsetMin;
    }

    [System.Serializable]
    public class RectValue
    {
        public Vector2 OffsetMin;
        public Vector2 OffsetMax;
    }
}
