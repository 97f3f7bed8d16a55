/*
 * Hands a drag to an outer ScrollRect when it runs across this rect's scroll axis. The direction
 * is judged once at drag start: lastDragTarget becomes 2 for a cross-axis drag that CanOnDrag
 * allows, and 1 otherwise. OnDrag then feeds either the associate or the base class, while begin
 * and end events reach both.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NestedScrollRect : ScrollRect
{
    const float delta = 10f;
    [Range(0, 1)] public float sensitivity = 0.5f;
    [Range(0, 90)] public float maxAngle = 30.0f;
    public ScrollRect associateScrollRect;

    /// <summary>
    /// Starts at 0 before any drag, and OnDrag treats 0 like 1.
    /// </summary>
    int lastDragTarget = 0;

    void SetDragTarget(int dragTarget)
    {
        lastDragTarget = dragTarget;
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        if (associateScrollRect != null)
        {
            associateScrollRect.OnBeginDrag(eventData);
        }

        // The absolute delta is measured against the axis this rect does not scroll, so a small
        // angle means a cross-axis drag; the angle never exceeds 90.
        var angle = Vector2.Angle(new Vector2(Mathf.Abs(eventData.delta.x), Mathf.Abs(eventData.delta.y)),
            horizontal ? Vector2.up : Vector2.right);

        if (angle > maxAngle)
        {
            SetDragTarget(1);
            return;
        }

        if (CanOnDrag(eventData))
        {
            SetDragTarget(2);
            return;
        }

        SetDragTarget(1);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (lastDragTarget == 2)
        {
            if (associateScrollRect != null)
            {
                associateScrollRect.OnDrag(eventData);
            }
        }
        else
        {
            base.OnDrag(eventData);
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        if (associateScrollRect != null)
        {
            associateScrollRect.OnEndDrag(eventData);
        }
    }

    /// <summary>
    /// Returns true only when the associate scrolls on exactly one axis that this rect does not,
    /// and the delta along that axis is at least (1 - sensitivity) * 10, which is 5 at the default
    /// sensitivity. Example: a horizontal rect inside a vertical one with delta (1, 8) is about 7
    /// degrees from up, under 30, and 8 passes, so the target is 2.
    /// </summary>
    bool CanOnDrag(PointerEventData eventData)
    {
        if (associateScrollRect != null)
        {
            if (!(associateScrollRect.horizontal && associateScrollRect.vertical))
            {
                return (!horizontal && associateScrollRect.horizontal && Mathf.Abs(eventData.delta.x) >= (1 - sensitivity) * delta)
                       || (!vertical && associateScrollRect.vertical && Mathf.Abs(eventData.delta.y) >= (1 - sensitivity) * delta);
            }
        }

        return false;
    }

    void Old_OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        if (associateScrollRect != null)
        {
            associateScrollRect.OnBeginDrag(eventData);
        }
    }

    void Old_OnDrag(PointerEventData eventData)
    {
        var angle = Vector2.Angle(new Vector2(Mathf.Abs(eventData.delta.x), Mathf.Abs(eventData.delta.y)),
            horizontal ? Vector2.up : Vector2.right);
        if (CanOnDrag(eventData))
        {
            if (angle >= 0 && angle <= maxAngle)
            {
                associateScrollRect.OnDrag(eventData);
            }
        }
        else
        {
            if (angle >= 0 && angle > maxAngle)
            {
                base.OnDrag(eventData);
            }
        }
    }
}
