/*
 * Plays a label animation. The text fades in while shrinking from triple scale to normal size,
 * holds for a given time, then fades out, all timed with Time.realtimeSinceStartup so time scale
 * does not affect it. Awake binds a new UGUI context to the root view, and the coroutines write
 * the text, visibility and alpha into that context. ShowText and DismissText each stop any running
 * animation before starting their own, and BeAniIng reports whether one is still in progress.
 */
using System.Collections;
using UnityEngine;
using Dravinix;

public class InGameLabelItem : MonoBehaviour
{
    public UIBinding.RootModelView RootModelView;
    IInGameLabelItemContext Context;
    Transform trans;

    bool beAniIng = false;
    public EasingCurvesUtil.EaseType easeTypeFadein = EasingCurvesUtil.EaseType.easeOutExpo;
    public EasingCurvesUtil.EaseType easeTypeFadeout = EasingCurvesUtil.EaseType.easeOutExpo;
    private const float SCALE_FADEIN = 3;
    private const float SCALE_FADEOUT = 1;

    void Awake()
    {
        // Falls back to a RootModelView on the same object when none is assigned.
        if (RootModelView == null)
        {
            RootModelView = GetComponent<UIBinding.RootModelView>();
        }

        var context = new InGameLabelItemContextUgui();
        RootModelView.SetContext(context);
        Context = context;

        trans = transform;
    }

    #region Action
    public void ShowText(float fadeInTime, float fadeOutTime, float showTime, string hint, string subHint = "")
    {
        beAniIng = true;
        // Cancels a show or dismiss already running, so the newest call wins.
        StopAllCoroutines();
        StartCoroutine(ShowText_IEnum(fadeInTime, fadeOutTime, showTime, hint, subHint));
    }

    IEnumerator ShowText_IEnum(float fadeInTime, float fadeOutTime, float showTime, string hint, string subHint)
    {
        float passTime = 0;
        Context.VisableHint = true;
        Context.Alpha = 0f;
        Context.Hint = hint;
        Context.SubHint = subHint;
        SetBossTalk();

        float scale = SCALE_FADEIN;
        trans.localScale = Vector3.one * scale;
        float beginTime = Time.realtimeSinceStartup;
        // fade in
        while (passTime <= fadeInTime)
        {
            // Clamp keeps progress at most 1 when the last frame overshoots fadeInTime.
            float progress = Mathf.Clamp01(passTime / fadeInTime);

            // 远近, 由小到大, 放大效果转换
            Context.Alpha = EasingCurvesUtil.Easing(0, 1, progress, easeTypeFadein);
            // Scale eases from 3 down to 1 on the same curve as alpha.
            scale = EasingCurvesUtil.Easing(SCALE_FADEIN, SCALE_FADEOUT, progress, easeTypeFadein);
            trans.localScale = Vector3.one * scale;

            passTime = Time.realtimeSinceStartup - beginTime;
            yield return null;
        }

        // Snaps to the exact end values because the loop can exit before progress reaches 1.
        Context.Alpha = 1;
        trans.localScale = Vector3.one;

        // fade out
        beginTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - beginTime < showTime)
            yield return null;

        passTime = 0;
        beginTime = Time.realtimeSinceStartup;
        while (passTime < fadeOutTime)
        {
            float progress = passTime / fadeOutTime;
            Context.Alpha = EasingCurvesUtil.Easing(1f, 0f, progress, easeTypeFadeout);
            // Start and end are both 1, so the scale stays constant while alpha fades.
            scale = EasingCurvesUtil.Easing(SCALE_FADEOUT, SCALE_FADEOUT, progress, easeTypeFadeout);
            trans.localScale = Vector3.one * scale;

            passTime = Time.realtimeSinceStartup - beginTime;
            yield return null;
        }
        Context.VisableHint = false;
        beAniIng = false;
    }

    public bool BeAniIng()
    {
        return beAniIng;
    }

    public void DismissText()
    {
        // Set before the coroutine runs, so BeAniIng is true at once.
        beAniIng = true;
        StopAllCoroutines();
        StartCoroutine(FadeOut(1f));
    }

    IEnumerator FadeOut(float fadeOutTime)
    {
        float passTime = 0;
        // Starts from the current alpha, so a dismiss during fade-in continues downward without a
        // jump.
        float orgA = Context.Alpha;
        float scale = SCALE_FADEOUT;

        float beginTime = Time.realtimeSinceStartup;
        while (passTime < fadeOutTime)
        {
            float progress = passTime/fadeOutTime;
            Context.Alpha = EasingCurvesUtil.Easing(orgA, 0f, progress, easeTypeFadeout);
            scale = EasingCurvesUtil.Easing(SCALE_FADEOUT, SCALE_FADEOUT, progress, easeTypeFadeout);
            trans.localScale = Vector3.one * scale;

            passTime = Time.realtimeSinceStartup - beginTime;
            yield return null;
        }

        // Only alpha is reset here; VisableHint keeps its current value.
        Context.Alpha = 0;

        beAniIng = false;
    }
    #endregion

    #region Logic
    void SetBossTalk()
    {
        Context.BossTalk = string.Empty;
    }
    #endregion
}
