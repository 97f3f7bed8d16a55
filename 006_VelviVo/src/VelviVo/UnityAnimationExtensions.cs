// The game's own coroutine helper: plays an Animation clip and calls back once the clip's length has passed.
using System;
using System.Collections;
using UnityEngine;

namespace VelviVo
{
    public static class UnityAnimationExtensions
    {
        public static IEnumerator Play(this Animation anim, string clipName, bool useTimeScale, Action onComplete)
        {
            anim.Play(clipName);
            AnimationState state = anim[clipName];
            float length = state != null ? state.length / Mathf.Max(0.0001f, Mathf.Abs(state.speed)) : 0f;
            if (useTimeScale) yield return new WaitForSeconds(length);
            else yield return new WaitForSecondsRealtime(length);
            onComplete?.Invoke();
        }
    }
}
