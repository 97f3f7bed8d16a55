/*
 * Moves the object's RectTransform by writing each tweened vector to its anchoredPosition3D,
 * skipping updates when the object has no RectTransform.
 */
using UnityEngine;
using DG.Tweening;

public class PagePositionTweener : DoTweenPageTweener
{
    private RectTransform targetRect;

    protected override void UpdateValue(Vector3 newValue)
    {
        if (targetRect)
        {
            targetRect.anchoredPosition3D = newValue;
        }
    }

    protected override void InitTweenParams()
    {
        targetRect = GetComponent<RectTransform>();
    }
}
