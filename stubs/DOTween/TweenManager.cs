// Replacement for DOTween: the list of running tweens, advanced each frame by a hidden runner component.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;
        static bool updating;

        internal static DOTweenComponent Runner
        {
            get
            {
                if (runner == null)
                {
                    var go = new GameObject("[DOTween]");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    runner = go.AddComponent<DOTweenComponent>();
                }
                return runner;
            }
        }

        internal static T Add<T>(T t) where T : Tween
        {
            _ = Runner;
            tweens.Add(t);
            return t;
        }

        internal static void Update()
        {
            if (updating) return;
            updating = true;
            try
            {
                float dt = Time.deltaTime, udt = Time.unscaledDeltaTime;
                for (int i = 0; i < tweens.Count; i++)
                {
                    Tween t = tweens[i];
                    if (!t.active || t.sequenceParent != null || !t.isPlaying) continue;
                    if (t.target is UnityEngine.Object o && o == null) { t.DoKill(); continue; }
                    if (t.link is not null && t.link == null) { t.DoKill(); continue; }
                    t.Update((t.isIndependentUpdate ? udt : dt) * t.timeScale);
                }
            }
            finally
            {
                tweens.RemoveAll(t => !t.active || t.sequenceParent != null);
                updating = false;
            }
        }

        // The top-level live tweens whose target or id is the given object.
        internal static List<Tween> Filter(object targetOrId)
        {
            var list = new List<Tween>();
            if (targetOrId == null) return list;
            foreach (Tween t in tweens)
            {
                if (!t.active || t.sequenceParent != null) continue;
                if (Equals(t.target, targetOrId) || t.id != null && t.id.Equals(targetOrId)) list.Add(t);
            }
            return list;
        }

        internal static int ForEach(object targetOrId, Action<Tween> action)
        {
            List<Tween> list = Filter(targetOrId);
            foreach (Tween t in list) action(t);
            return list.Count;
        }

        internal static void Clear()
        {
            foreach (Tween t in tweens.ToArray()) t.DoKill();
            tweens.Clear();
        }

        internal static IEnumerator WaitForCompletion(Tween t)
        {
            while (t.active && !t.isComplete) yield return null;
        }
    }

    // Hidden component on a DontDestroyOnLoad object: advances the tweens once per frame.
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        /// <summary>
        /// Tweens advance only in Update here. DOTween's own component also drives tweens from
        /// LateUpdate and FixedUpdate.
        /// </summary>
        void Update() => TweenManager.Update();
    }
}
