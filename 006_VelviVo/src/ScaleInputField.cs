/*
 * An InputField that shrinks its target graphic while pressed and springs it back on release,
 * using two DOTween tweens that drive targetGraphic's localScale between From and To. Each play
 * method first completes the opposite tween, so only one writes the scale at a time, and reuses
 * its own tween through Restart while it still exists. Releasing on the active Social_Global page
 * while world chat is locked also shows a tip.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using VelviVo;

public class ScaleInputField : InputField 
{
    public AnimationCurve ForwardEase = AnimationCurve.Linear(0, 0, 1, 1);
    /// <summary>
    /// The middle key pushes the ease value to 2, so with the default From 1 and To 0.9 the reverse
    /// tween overshoots to 0.9 + 2 × 0.1 = 1.1 at 70% of its time before settling at 1.
    /// </summary>
    public AnimationCurve ReverseEase = new AnimationCurve(new Keyframe[] { new Keyframe(0, 0, 2, 2), new Keyframe(0.7f, 2, 0.02159632f, 0.02159632f), new Keyframe(1, 1, 0, 0) });
    public Vector3 From = Vector3.one;
    public Vector3 To = new Vector3(0.9f, 0.9f, 0.9f);
    public float ForwardDuration = 0.15f;
    public float ReverseDuration = 0.05f;

    private Tween _reverseTweener;
    private Tween _forwardTweener;

    public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        PlayReverse();
        // The level lock tip takes precedence; if neither specific flag is false, no tip appears.
        if (PageMgr.IsPageActive("Social_Global") && !GameFuncMgr.IsWorldChatUnlock)
        {
            if (!GameFuncMgr.IsWorldChatLevelUnlock)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("GlobalChatUnlockTip");
            }
            else if (!GameFuncMgr.IsWorldChatRegisterTimeUnlock)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("SpeakingTimeTip");
            }
        }
    }

    public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        PlayForward();
    }
    
    public float Delay;
  
    private void UpdateValue(Vector3 newValue)
    {
        targetGraphic.rectTransform.localScale = newValue;
    }

    /// <summary>
    /// 反向播放缩放动画
    /// </summary>
    public void PlayReverse()
    {
        if (interactable == false || targetGraphic == null)
            return;

        if (_forwardTweener != null && _forwardTweener.IsPlaying())
            _forwardTweener.Complete();

        if (_reverseTweener == null)
        {
            // In the editor the tween is killed on completion and OnKill clears the field, so the
            // next release builds a new one; elsewhere it is kept and restarted.
            _reverseTweener =
                DOTween.To(() => To, UpdateValue, From, ForwardDuration)
                    .SetDelay(Delay).SetEase(ReverseEase).SetAutoKill(UnityEngine.Application.isEditor)
                    .OnComplete(() => { }).OnKill(() => _reverseTweener = null);
        }
        else
        {
            _reverseTweener.Restart();
        }
    }

    /// <summary>
    /// 正向播放缩放动画
    /// </summary>
    public void PlayForward()
    {
        if (interactable == false || targetGraphic == null)
            return;

        if (_reverseTweener != null && _reverseTweener.IsPlaying())
            _reverseTweener.Complete();

        if (_forwardTweener == null)
        {
            _forwardTweener =
                DOTween.To(() => From, UpdateValue, To, ReverseDuration)
                    .SetDelay(Delay).SetEase(ForwardEase).SetAutoKill(UnityEngine.Application.isEditor)
                    .OnComplete(() => { }).OnKill(() => _forwardTweener = null);
        }
        else
        {
            _forwardTweener.Restart();
        }
    }

}
