/*
 * Fades a page by setting the required CanvasGroup's alpha to the z component of each tweened
 * vector, ignoring x and y.
 */
using UnityEngine;
using VelviVo;
using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
public class PageAlphaTweener : DoTweenPageTweener
{
    private CanvasGroup _canvasGroup;

    protected override void InitTweenParams()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    protected override void UpdateValue(Vector3 newValue)
    {
        _canvasGroup.alpha = newValue.z;
    }
}
