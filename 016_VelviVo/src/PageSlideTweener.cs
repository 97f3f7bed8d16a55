/*
 * Slides a chosen RectTransform, or this object's own when none is assigned, by setting its
 * anchoredPosition3D to each tweened vector.
 */
using UnityEngine;
using DG.Tweening;
using VelviVo;

public class PageSlideTweener : DoTweenPageTweener
{
    public RectTransform target;

    protected override void InitTweenParams()
    {
        if (target == null)
        {
            target = GetComponent<RectTransform>();
        }
    }

    protected override void UpdateValue(Vector3 newValue)
    {
        if (target != null)
        {
            target.anchoredPosition3D = newValue;
        }
    }
}
