/*
 * Builds paired DOTween tweens for a page: Awake first lets the subclass prepare through
 * InitTweenParams, then creates paused forward (From to To) and reverse (To to From) tweeners that
 * feed each interpolated vector to UpdateValue.
 */
using UnityEngine;
using VelviVo;
using DG.Tweening;

/// <summary>
/// Dotween控制界面移动
/// 实现{PageTweener}的相关内联方法
/// </summary>
public abstract class DoTweenPageTweener : PageTweener
{
    public Vector3 From = Vector3.one;
    public Vector3 To = Vector3.one;

    protected abstract void InitTweenParams();
    protected abstract void UpdateValue(Vector3 newValue);

    void Awake()
    {
        InitTweenParams();
        ForwardTweener = DOTween.To(() => { return From; }, UpdateValue, To, Duration).SetDelay(Delay).SetEase(Ease).Pause();
        ReverseTweener = DOTween.To(() => { return To; }, UpdateValue, From, Duration).SetDelay(Delay).SetEase(Ease).Pause();
    }
}
