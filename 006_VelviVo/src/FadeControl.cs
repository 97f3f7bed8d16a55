/*
 * Fades a full-screen Image between transparent and black over time, in real time by default so
 * paused time scales do not stall it. Each public fade stops any running fade before starting its
 * own coroutine. Construct leaves the image black, so the screen stays covered until a fade to
 * transparent runs.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Dravinix;

public class FadeControl : MonoSingleton<FadeControl> {

    [FormerlySerializedAs("image")] public Image Image;

    const float NeedTime = 1.0f;

    /// <summary>
    /// Set by Fade before the coroutine starts and read at its end, so a newer Fade replaces the
    /// callback of one it interrupts.
    /// </summary>
    Action CallBackOnFinish;

    public void Fade(float needTime, bool toBlack, bool persistent, bool ignoreTimeScale = true, Action callBackOnFinish = null) {
        CallBackOnFinish = callBackOnFinish;
        StopAllCoroutines();
        StartCoroutine(FadeCoroutine(needTime, toBlack, persistent, ignoreTimeScale));
    }

    public void ToBlack(Action callBackOnFinish = null) {
        Fade(NeedTime, true, false, true, callBackOnFinish);
    }

    public void ToTransparent() {
        Fade(NeedTime, false, false, true, null);
    }

    IEnumerator FadeCoroutine(float needTime, bool toBlack, bool persistent, bool ignoreTimeScale) {
        float beginTime = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
        SetSpriteEnabled(true);
        float passedTime = 0;
        // With needTime 0 or less the loop never runs; the image is only enabled and, unless
        // persistent, disabled again.
        while (passedTime < needTime) {
            // Alpha is the fraction of time elapsed: at 0.25 s of 1 s, fading to black gives 0.25
            // and fading out gives 0.75.
            float alpha = toBlack ? (passedTime / needTime) : (1 - (passedTime / needTime));
            SetSpriteAlpha(alpha);

            yield return null;

            passedTime = (ignoreTimeScale ? Time.realtimeSinceStartup : Time.time) - beginTime;
        }
        // A persistent fade leaves the image enabled at its last alpha.
        if (!persistent)
            SetSpriteEnabled(false);
        if (CallBackOnFinish != null) {
            CallBackOnFinish();
        }
    }

    private const float IN_NEED_TIME = 0.5f;
    private const float OUT_NEED_TIME = 0.5f;

    public void FadeOutThenFadeIn(bool ignoreTimeScale = true, Action callBackOnFinish = null) {
        StopAllCoroutines();
        StartCoroutine(FadeOutThenFadeInCoroutine(ignoreTimeScale, callBackOnFinish));
    }

    [InspectorButton]
    IEnumerator FadeOutThenFadeInCoroutine(bool ignoreTimeScale, Action callBackOnFinish = null) {
        Debug.Log("----->FadeOutThenFadeInCoroutine");
        float beginTime = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
        float passedTime = 0;
        SetSpriteEnabled(true);
        while (passedTime < IN_NEED_TIME) {
            float alpha = passedTime / IN_NEED_TIME;
            SetSpriteAlpha(alpha);
            yield return null;
            passedTime = (ignoreTimeScale ? Time.realtimeSinceStartup : Time.time) - beginTime;
        }
        yield return null;
        // Forces full black between the two halves, since the first loop stops just short of 1.
        SetSpriteAlpha(1);

        beginTime = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
        passedTime = 0;
        while (passedTime < OUT_NEED_TIME) {
            float alpha = 1 - (passedTime / OUT_NEED_TIME);
            SetSpriteAlpha(alpha);

            yield return null;

            passedTime = (ignoreTimeScale ? Time.realtimeSinceStartup : Time.time) - beginTime;
        }
        SetSpriteAlpha(0);
        SetSpriteEnabled(false);
        if (callBackOnFinish != null) {
            callBackOnFinish();
        }
    }

    void SetToBlack() {
        SetSpriteEnabled(true);
        SetSpriteAlpha(1);
    }

    public void SetToTransparent() {
        SetSpriteEnabled(false);
        SetSpriteAlpha(0);
    }

    void SetSpriteEnabled(bool isEnabled) {
        if (Image != null)
            Image.enabled = isEnabled;
    }

    void SetSpriteAlpha(float alpha) {
        if (Image != null) {
            Color color = Image.color;
            color.a = alpha;
            Image.color = color;
        }
    }

    protected override void Construct() {
        transform.localPosition = Vector3.zero;
        // Starts covered in black.
        SetToBlack();
    }

    protected override void Release() {
    }
}
