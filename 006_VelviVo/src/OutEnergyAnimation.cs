/*
 * Plays a one-shot out-of-energy flash. The bar image fades from half alpha to zero over one
 * second, while a light image grows from zero to scale 4 along ScaleCurve and fades out over half
 * a second. The three tweeners are built on the first Play with auto-kill off and are restarted on
 * later calls. Play is ignored while the bar fade, the longest of them, is still playing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class OutEnergyAnimation : MonoBehaviour 
{
    public Image LightSprite;
    public Image BarSprite;
    Color _barColor;
    Color _lightColor;

    public AnimationCurve ScaleCurve;

    Tweener _barTweener;
    Tweener _lightAlphaTweener;
    Tweener _lightScaleTweener;

    public float ToScale = 4;

    void Start()
    {
        // Colours are captured once so Play changes only alpha and keeps the original RGB.
        _barColor = BarSprite.color;
        _lightColor = LightSprite.color;
    }

    [InspectorButton(InspectorDiplayMode.EditorOnly)]
    public void Play()
    {
        if (IsPlaying())
            return;

        _barColor.a = 0.5f;
        BarSprite.color = _barColor;
        BarSprite.enabled = true;
        if (_barTweener == null)
        {
            // On completion the image is disabled and its stored alpha is set to zero.
            _barTweener = BarSprite.DOFade(0, 1).SetEase(Ease.Linear).OnComplete(()=>
            {
                _barColor.a = 0;
                BarSprite.enabled = false;
                BarSprite.color = _barColor;
            }).SetAutoKill(false);
        }else
        {
            // Restart replays the tween kept alive by SetAutoKill(false) instead of building a new
            // one.
            _barTweener.Restart();
        }

        LightSprite.transform.localScale = Vector3.zero;
        if (_lightScaleTweener == null)
        {
            _lightScaleTweener = LightSprite.transform.DOScale(4, 0.5f).SetEase(ScaleCurve).SetAutoKill(false);
        }
        else
        {
            _lightScaleTweener.Restart();
        }

        _lightColor.a = 0.5f;
        LightSprite.color = _lightColor;
        LightSprite.enabled = true;
        if (_lightAlphaTweener == null)
        {
            _lightAlphaTweener = LightSprite.DOFade(0, 0.5f).SetEase(Ease.Linear).OnComplete(()=>
            {
                _lightColor.a = 0;
                LightSprite.color = _lightColor;
                LightSprite.enabled = false;
            }).SetAutoKill(false);
        }
        else
        {
            _lightAlphaTweener.Restart();
        }
    }

    public bool IsPlaying()
    {
        return _barTweener != null && _barTweener.IsPlaying();
    }

    public void Reset()
    {

    }
}
