/*
 * Holds one sequence entry: the tween to add, an optional tween to play alongside it, and whether
 * and where it is inserted. Start copies both tweens from DOTweenAnimation components and leaves
 * them unchanged for any other component type.
 */
using System;
using UnityEngine;

namespace DG.Tweening
{
    public class SequenceTween : MonoBehaviour
    {
        [NonSerialized, InspectorReadOnly]
        public bool isRegistered = false;

        public Component  component;

        public Tween tween;
        public Component joinComponent;
        public Tween     joinTween;
        public Mode      mode        = Mode.Append;
        public float     atPosition  = 0.1f;
        public bool      incremental = true; //此时间在前面插入时间上累加

        public void Start()
        {
            if (component is DOTweenAnimation animation)
            {
                tween = animation.tween;
            }

            if (joinComponent is DOTweenAnimation join)
            {
                joinTween = join.tween;
            }
        }
    }
}
