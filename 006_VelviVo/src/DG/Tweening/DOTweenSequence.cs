/*
 * Builds one paused DOTween Sequence from the SequenceTween components under this object and then
 * plays it. Create collects the components, and AddTween first appends the Append-mode tweens in
 * order. It then places the Insert-mode tweens at fixed or accumulated times, each with an
 * optional joined tween and an OnInsert callback at its start time. OnComplete fires when the
 * sequence finishes, and disabling the object rewinds and then completes it. Create reads each
 * component's tween field, so it should run after those components' Start has copied their tweens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
    /// <summary>
    /// Sequence同时播放
    /// </summary>
    public class DOTweenSequence : MonoBehaviour
    {
        [NonSerialized, InspectorReadOnly]
        public Sequence sequence;

        [NonSerialized]
        public List<SequenceTween> sequenceTweens = new List<SequenceTween>();

        [SerializeField]
        public DOTweenSequenceEvent OnInsert = new DOTweenSequenceEvent();

        public DOTweenSequenceEvent OnComplete = new DOTweenSequenceEvent();

        [Serializable]
        public class DOTweenSequenceEvent : UnityEvent
        {
        }

        /// <summary>
        /// 创建
        /// </summary>
        public void Create()
        {
            // Includes this object and its active children in hierarchy order, and replaces the
            // previous list on each call.
            sequenceTweens = GetComponentsInChildren<SequenceTween>().ToList();
            // Paused so nothing plays while tweens are still being added; AddTween restarts it
            // once it is built.
            sequence = DOTween.Sequence().Pause();
            //完成播放后回调
            sequence.OnComplete(() => { OnComplete.Invoke(); });

            //添加所有动画
            AddTween();
        }

        private void AddTween()
        {
            // Appended items run back to back. Insert items are placed afterwards at absolute
            // times from the sequence start, so they overlap the appended chain instead of
            // following it.
            Append(sequenceTweens.Where(tweens => tweens.mode == Mode.Append).ToList());
            Insert(sequenceTweens.Where(tweens => tweens.mode == Mode.Insert).ToList());

            foreach (var tweens in sequenceTweens)
            {
                // Marks every collected item, including any whose mode was neither Append nor
                // Insert and so was not added.
                tweens.isRegistered = true;
            }

            sequence.Restart(true);
        }

        /// <summary>
        /// 添加动画
        /// </summary>
        /// <param name="SequenceTween"></param>
        private void Append(List<SequenceTween> SequenceTween)
        {
            for (int i = 0; i < SequenceTween.Count; i++)
            {
                //添加动画
                sequence.Append(SequenceTween[i].tween);
                if (SequenceTween[i].joinTween != null)
                {
                    //加入动画
                    sequence.Join(SequenceTween[i].joinTween);
                }
            }
        }

        /// <summary>
        /// 插入动画
        /// </summary>
        /// <param name="SequenceTween"></param>
        private void Insert(List<SequenceTween> SequenceTween)
        {
            float insertTime = 0;

            //插入动画
            for (int i = 0; i < SequenceTween.Count; i++)
            {
                var sequenceTween = SequenceTween[i];

                if (sequenceTween.incremental)
                {
                    // Incremental positions add up: atPosition 0.1, 0.1, 0.1 gives 0.1, 0.2, 0.3.
                    // A non-incremental item between them uses its own time and leaves the running
                    // total unchanged.
                    insertTime += sequenceTween.atPosition;

                    //插入动画
                    Insert(insertTime, sequenceTween.tween);
                    //插入回调
                    sequence.InsertCallback(insertTime, () => { OnInsert.Invoke(); });
                }
                else
                {
                    Insert(sequenceTween.atPosition, sequenceTween.tween);
                    //插入回调
                    sequence.InsertCallback(sequenceTween.atPosition, () => { OnInsert.Invoke(); });
                }

                if (SequenceTween[i].joinTween != null)
                {
                    // Join uses the time of the tween just inserted, so joinTween starts together
                    // with it.
                    sequence.Join(SequenceTween[i].joinTween);
                }
            }
        }

        private void Insert(float atPosition, Tween tween)
        {
            sequence.Insert(atPosition, tween);
        }

        private void OnDisable()
        {
            // Leaves the sequence at its end state when the object is disabled.
            sequence.Rewind(true);
            sequence.Complete();
        }
    }
}
