/*
 * Moves one edge of this RectTransform between two inset distances when the bound boolean changes.
 * Awake caches the RectTransform, so ApplyNewValue depends on Awake having run first. The edge
 * field picks which offset component is rewritten, and the other edges are kept.
 */
using UIBinding;
using UnityEngine;

public class ActiveRectInsetBinding : BooleanBinding
{
    public RectTransform.Edge edge;
    public float active;
    public float inactive;

    [InspectorReadOnly]
    private RectTransform _rectTransform;

    public override void Awake()
    {
        base.Awake();
        _rectTransform = GetComponent<RectTransform>();
    }

    protected override void ApplyNewValue(bool newValue)
    {
        switch (edge)
        {
            case RectTransform.Edge.Left:
                var dleft = _rectTransform.offsetMin;
                dleft.x = newValue ? active : inactive;
                _rectTransform.offsetMin = dleft;
                break;

            case RectTransform.Edge.Right:
                var dright = _rectTransform.offsetMax;
                // offsetMax is measured from the upper anchors, so a positive inset is negated.
                // For example, active 10 puts the right edge 10 units inside, with offsetMax.x =
                // -10.
                dright.x = newValue ? -active : -inactive;
                _rectTransform.offsetMax = dright;
                break;

            case RectTransform.Edge.Top:
                var dtop = _rectTransform.offsetMax;
                dtop.y = newValue ? -active : -inactive;
                _rectTransform.offsetMax = dtop;
                break;

            case RectTransform.Edge.Bottom:
                var dbottom = _rectTransform.offsetMin;
                dbottom.y = newValue ? active : inactive;
                _rectTransform.offsetMin = dbottom;
                break;

            default:
                break;
        }
    }
}
