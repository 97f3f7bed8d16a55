/*
 * Holds tween timing settings (duration, delay and an easing curve) plus forward and reverse
 * DOTween tweeners that only this class or subclasses can assign.
 */
using DG.Tweening;
using UnityEngine;

public class PageTweener : MonoBehaviour {
    public float Duration = .2f;
    public float Delay;
    public AnimationCurve Ease = new(new Keyframe(0f, 0f, 2, 2), new Keyframe(1f, 1f, 0f, 0f));

    public Tweener ForwardTweener {
        get;
        protected set;
    }

    public Tweener ReverseTweener {
        get;
        protected set;
    }
}
