/*
 * Plays a fade-in and scale change each time the bound boolean becomes true; false does nothing.
 * The sequence is built once, on the first play, and kept with auto-kill off, so later plays
 * restart the same tweens. It updates independently of Time.timeScale. Alpha goes to a CanvasGroup
 * when one is present, otherwise to the Graphic's colour.
 */
using UnityEngine;
using DG.Tweening;

public class ActiveFadeScaleInBinding : UIBinding.BooleanBinding
{
    [Header("动画参数")]
    public float duration = 0.3f;                                 // 总时长
    public AnimationCurve fadeCurve = AnimationCurve.EaseInOut(0,0,1,1);  // 透明度曲线
    public float scaleFrom = 2f;                                  // 起始缩放
    public float scaleTo = 1f;                                    // 结束缩放
    public AnimationCurve scaleCurve = AnimationCurve.EaseInOut(0,0,1,1); // 缩放曲线
    private Sequence _sequence;
    private CanvasGroup _canvasGroup;
    private UnityEngine.UI.Graphic _graphic;
    [Header("结束后重置绑定属性值")] public bool ResetBindValueOnComplete;
    public float delay = 0f;


    public override void Awake()
    {
        base.Awake();
        _canvasGroup = GetComponent<CanvasGroup>();
        _graphic = GetComponent<UnityEngine.UI.Graphic>();
    }

    private void InitSequence()
    {
        // Built only once, so later edits to duration, delay, curves or scale values do not reach
        // an existing sequence.
        if(_sequence != null)
            return;
        
        _sequence = DOTween.Sequence().SetUpdate(true).SetDelay(delay)
            .OnStart(() => { UpdateAlpha(0); })
            .OnComplete(() => { ResetBindValue(); })
            .SetAutoKill(false);

        float fade = 0;
        // The getters only read the captured starting values (0 here, scaleFrom below) when the
        // tweens are built. The setters never write those values back, so each run goes from 0 to
        // 1 and from scaleFrom to scaleTo.
        _sequence.Append(DOTween.To(() => fade, x => { UpdateAlpha(x); }, 1, duration).SetEase(fadeCurve));

        float scale = scaleFrom;
        // Join runs the scale tween alongside the fade tween over the same duration.
        _sequence.Join(DOTween.To(() => scale, x => { UpdateScale(x); }, scaleTo, duration).SetEase(scaleCurve));
    }

    private void UpdateAlpha(float a)
    {
        // CanvasGroup takes priority; when neither component exists, alpha changes are dropped.
        if (_canvasGroup)
        {
            _canvasGroup.alpha = a;
        }
        else if (_graphic)
        {
            var c = _graphic.color;
            c.a = a;
            _graphic.color = c;
        }
    }
    
    private void UpdateScale(float scale)
    {
        transform.localScale = Vector3.one * scale;
    }
    
    private void ResetBindValue()
    {
        if (ResetBindValueOnComplete)
        {
            // Puts the bound value back to false so a later true is a change again. ApplyNewValue
            // ignores false, so this causes no visual change here.
            ApplyInputValue(false);
        }
    }

    protected override void ApplyNewValue(bool newValue)
    {
        if (newValue)
        {
            PlayTween();
        }
    }

    private void PlayTween()
    {
        InitSequence();
        if (_sequence != null)
        {
            // A sequence still playing is first jumped to its end, then Restart runs it again from
            // the start.
            if (_sequence.IsPlaying())
                _sequence.Complete();
            _sequence.Restart();
            return;
        }

    }
}
