/*
 * Scales the object relative to its scale at Awake, multiplying it component by component by the
 * tweened vector, so (1,1,1) restores it.
 */
using UnityEngine;
using DG.Tweening;

public class PageScaleTweener : DoTweenPageTweener
{
    private Vector3 originalScale;

    protected override void InitTweenParams()
    {
        originalScale = transform.localScale;
    }

    protected override void UpdateValue(Vector3 newValue)
    {
        transform.localScale = Vector3.Scale(originalScale, newValue);
    }
}
