// Replacement for DOTween's DOTweenAnimation component: builds one tween from its fields on Awake, own code.
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    /// <summary>
    /// Only part of DOTween's list is kept. Rotate, Text, the punch, shake and camera types are
    /// absent.
    /// </summary>
    public enum DOTweenAnimationType { None = 0, Move = 1, LocalMove = 2, LocalRotate = 4, Scale = 5, Color = 6, Fade = 7, UIWidthHeight = 21 }
}

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType;
        public Component target;
        public float delay;
        public float duration = 1;
        public Ease easeType = Ease.OutQuad;
        public AnimationCurve easeCurve;
        public LoopType loopType;
        public int loops = 1;
        public string id = "";
        public bool isRelative, isFrom, isIndependentUpdate;
        public bool autoKill = true, autoPlay = true, isActive = true, isValid = true;
        public float endValueFloat;
        public Vector3 endValueV3;
        public Vector2 endValueV2;
        public Color endValueColor = Color.white;
        public UnityEvent onStart, onPlay, onUpdate, onStepComplete, onComplete;
        public Tween tween;

        void Awake()
        {
            if (isActive && isValid) CreateTween();
        }

        void OnDestroy()
        {
            if (tween != null && tween.IsActive()) tween.Kill();
            tween = null;
        }

        void CreateTween()
        {
            Component c = target != null ? target : transform;
            Tween t = null;
            switch (animationType)
            {
                case DOTweenAnimationType.Move:
                    t = c.transform is RectTransform rt ? (Tween)rt.DOAnchorPos(endValueV3, duration) : c.transform.DOMove(endValueV3, duration);
                    break;
                case DOTweenAnimationType.LocalMove: t = c.transform.DOLocalMove(endValueV3, duration); break;
                case DOTweenAnimationType.LocalRotate: t = c.transform.DOLocalRotate(endValueV3, duration); break;
                case DOTweenAnimationType.Scale: t = c.transform.DOScale(endValueV3, duration); break;
                case DOTweenAnimationType.Color:
                    // Only Graphic targets get a tween here. DOTween also colours or fades
                    // renderers and lights.
                    if (Find<Graphic>(c) is Graphic g) t = g.DOColor(endValueColor, duration);
                    break;
                case DOTweenAnimationType.Fade:
                    if (Find<Graphic>(c) is Graphic fg) t = fg.DOFade(endValueFloat, duration);
                    else if (Find<CanvasGroup>(c) is CanvasGroup cg) t = cg.DOFade(endValueFloat, duration);
                    break;
                case DOTweenAnimationType.UIWidthHeight:
                    if (c.transform is RectTransform wr) t = wr.DOSizeDelta(endValueV2, duration);
                    break;
            }
            if (t == null) return;
            if (isFrom && t is Tweener tw) tw.From(isRelative);
            else t.SetRelative(isRelative);
            t.SetTarget(gameObject).SetDelay(delay).SetLoops(loops, loopType).SetAutoKill(autoKill).OnKill(() => tween = null);
            if (easeType == Ease.INTERNAL_Custom) t.SetEase(easeCurve); else t.SetEase(easeType);
            if (!string.IsNullOrEmpty(id)) t.SetId(id);
            t.SetUpdate(isIndependentUpdate);
            if (onStart != null) t.OnStart(onStart.Invoke);
            if (onPlay != null) t.OnPlay(onPlay.Invoke);
            if (onUpdate != null) t.OnUpdate(onUpdate.Invoke);
            if (onStepComplete != null) t.OnStepComplete(onStepComplete.Invoke);
            if (onComplete != null) t.OnComplete(onComplete.Invoke);
            if (!autoPlay) t.Pause();
            tween = t;
        }

        static T Find<T>(Component c) where T : Component => c as T ?? c.GetComponent<T>();

        public void DOPlay() => DOTween.Play(gameObject);
        public void DOPause() => DOTween.Pause(gameObject);
        public void DORewind() => DOTween.Rewind(gameObject);
        public void DORestart() => DOTween.Restart(gameObject);
        public void DOPlayForward() => DOTween.PlayForward(gameObject);
        public void DOPlayBackwards() => DOTween.PlayBackwards(gameObject);
    }
}
