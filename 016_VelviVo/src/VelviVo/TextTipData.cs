/*
 * Plays a reusable fade-and-rise animation for a single text tip. Restart sets the text and color,
 * then replays one DOTween sequence that is built on first use and kept alive between tips.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace VelviVo
{
public class TextTipData : MonoBehaviour {

    [Header("移动动画时间")]
    public float moveDuration = 1.5f;
    [Header("移动起始位置")]
    public float moveStart = 300;
    [Header("移动终止位置")]
    public float moveEnd = 450;
    [Header("移动曲线")]
    public AnimationCurve moveAnimationCurve = new AnimationCurve();

    [Header("Alpha动画时间")]
    public float alphaDuration = 2.5f;
    [Header("Alpha起始值")]
    public float alphaStart = 1;
    [Header("Alpha终止值")]
    public float alphaEnd = 0;
    [Header("Alpha曲线")]
    public AnimationCurve alphaAnimationCurve = new AnimationCurve();

    private Sequence sequence;

    public bool IsPlaying
    {
        // Becomes false once the sequence finishes, even though the sequence object is kept alive.
        get { return sequence != null && sequence.IsActive() && sequence.IsPlaying(); }
    }
    
    public CanvasGroup canvasGroup;
    public RectTransform rectTransform;
    public Text text;
    
    public void Create()
    {
        // Completing an existing sequence jumps it to its end state. Since it is never killed, the
        // field stays set and the sequence is built only once.
        if (this.sequence != null)
        {
            this.sequence.Complete();
        }

        if (this.sequence == null)
        {
            this.sequence = DOTween.Sequence();
            // The getter always returns alphaStart, so every play fades from alphaStart to
            // alphaEnd. The joined tweens run together, so one play lasts the longer duration, 2.5
            // s with the defaults.
            this.sequence.Join(DOTween.To(() => alphaStart, x => canvasGroup.alpha = x, alphaEnd, alphaDuration).SetEase(alphaAnimationCurve));
            // ChangeStartValue pins the start at x 0, y moveStart.
            this.sequence.Join(rectTransform.DOAnchorPosY(moveEnd, moveDuration).SetEase(moveAnimationCurve).ChangeStartValue(new Vector2(0,moveStart)));
            // Passing true runs the sequence on unscaled time, so it keeps playing when
            // Time.timeScale is 0.
            this.sequence.SetUpdate(true);
            // With auto-kill off, the sequence survives completion and can be restarted.
            this.sequence.SetAutoKill(false);
        }
    }

    public void Restart(string txt, Color color)
    {
        text.text = txt;
        text.color = color;

        Create();
        // Passing true to Restart also replays any delay on the sequence.
        this.sequence.Restart(true);
    }
}
}
