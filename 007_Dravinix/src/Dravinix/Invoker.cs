/*
 * Runs callbacks later: once a polled condition turns true, after a scaled or real-time delay, or
 * after a number of frames. Pending entries sit in one list that Update scans every frame. An
 * entry fires when its condition returns true and is then removed. Cancelling or forcing an entry
 * only sets its id to -1, and the next Update pass drops marked entries without running them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
    public class Invoker : MonoSingletonAC<Invoker>
    {
        protected override void Construct()
        {
            gameObject.name = "Invoker";
            // Keeps the invoker, and with it every pending entry, alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }

        protected override void Release()
        {
        }

        private class InvokEvent
        {
            public int id;
            public int groupId;
            public Action callback;
            public Func<bool> cond;
        }

        private List<InvokEvent> eventList = new List<InvokEvent>();
        /// <summary>
        /// Incremented before use, so the first id handed out is 2.
        /// </summary>
        private int eventID = 1;

        void Update()
        {
            if (eventList.Count > 0)
            {
                int index = 0;

                while (index < eventList.Count)
                {
                    try
                    {
                        InvokEvent evt = eventList[index];

                        // Entries marked -1 by a cancel or immediate call are removed here without
                        // advancing the index.
                        if (evt.id < 0)
                        {
                            eventList.RemoveAt(index);
                            continue;
                        }

                        // A throw from cond or from the callback, including one from a null cond,
                        // is logged below and the entry at this index is removed.
                        if (evt.cond())
                        {
                            if (evt.callback != null)
                            {
                                evt.callback();
                            }
                            evt.id = -1;
                            // The callback may have changed the list, so the entry is removed only
                            // if it is still at this index. Otherwise a later pass drops it by its
                            // -1 id.
                            if (index < eventList.Count && eventList[index] == evt)
                            {
                                eventList.RemoveAt(index);
                            }
                            continue;
                        }
                    }
                    catch (Exception err)
                    {
                        Debug.LogException(err);
                        eventList.RemoveAt(index);
                        continue;
                    }
                    ++index;
                }
            }
        }

        public int InvokeEventWhile(Action callback, Func<bool> cond, int groupId)
        {
            eventID++;

            InvokEvent evt = new InvokEvent();
            evt.id = eventID;
            evt.groupId = groupId;
            evt.callback = callback;
            evt.cond = cond;

            eventList.Add(evt);

            return eventID;
        }

        /// <summary>
        /// Returns true only if a matching entry was still live. Entries already marked are marked
        /// again without counting.
        /// </summary>
        public bool CancelInvokeEvent(int evtId)
        {
            bool result = false;
            for (int i = 0; i < eventList.Count; i++)
            {
                if (eventList[i].id == evtId)
                {
                    if (eventList[i].id > 0)
                    {
                        result = true;
                    }
                    eventList[i].id = -1;
                }
            }
            return result;
        }

        /// <summary>
        /// InvokeDelay and InvokeDelayRealTime default to group 0, so passing 0 cancels every entry
        /// scheduled without a group.
        /// </summary>
        public bool CancelInvokeEventByGroupId(int groupId)
        {
            bool result = false;
            for (int i = 0; i < eventList.Count; i++)
            {
                if (eventList[i].groupId == groupId)
                {
                    if (eventList[i].id > 0)
                    {
                        result = true;
                    }
                    eventList[i].id = -1;
                }
            }

            return result;
        }

        public bool ImmediatelyInvokeEvent(int evtId)
        {
            bool result = false;

            for (int i = 0; i < eventList.Count; i++)
            {
                var evt = eventList[i];

                if (evt.id > 0)
                {
                    if (evt.id == evtId)
                    {
                        result = true;

                        if (evt.callback != null)
                        {
                            evt.callback();
                        }
                        evt.id = -1;
                        break;
                    }
                }
            }

            return result;
        }

        public bool ImmediatelyInvokeEventByGroupId(int groupId)
        {
            bool result = false;

            // Count is read on every step, so entries that a callback adds to the same group are
            // reached and fired by this same loop.
            for (int i = 0; i < eventList.Count; i++)
            {
                var evt = eventList[i];

                if (evt.id > 0)
                {
                    if (evt.groupId == groupId)
                    {
                        result = true;

                        if (evt.callback != null)
                        {
                            evt.callback();
                        }
                        evt.id = -1;
                    }
                }
            }

            return result;
        }

        public int InvokeDelayRealTime(Action callback, float delayRealTime, int groupId = 0)
        {
            var nowTime = Time.realtimeSinceStartup;

            return InvokeEventWhile(callback, delegate
            {
                // realtimeSinceStartup ignores Time.timeScale, so this delay runs out even while
                // the game is paused.
                return Time.realtimeSinceStartup - nowTime > delayRealTime;
            }, groupId);
        }

        public int InvokeDelay(Action callback, float delay, int groupId = 0)
        {
            float nowTime = Time.time;
            return InvokeEventWhile(callback, delegate
            {
                // Time.time is scaled. With a delay of 2 set at time 10, the callback fires on the
                // first Update after Time.time passes 12, and it waits while timeScale is 0.
                return Time.time - nowTime > delay;
            }
            , groupId);
        }

        public static void Clear()
        {
            if (Exist())
            {
                // Drops every pending entry without running its callback. Coroutines started by
                // InvokeNextFrames are not in this list and keep running.
                Inst.eventList.Clear();
            }
        }

        /// <summary> 下一帧调用 </summary>
        /// <param name="action"></param>
        /// <param name="frame"> 多少帧以后 </param>
        public void InvokeNextFrames(Action action, int frame = 1)
        {
            StartCoroutine(NextFrameCoroutine(action, frame));
        }
        
        /// <summary>
        /// Each yield waits one frame, so a frame count of 1 runs the action on the next frame.
        /// With 0 or less the loop is skipped and StartCoroutine runs the action before it returns.
        /// </summary>
        static System.Collections.IEnumerator NextFrameCoroutine(Action action, int frame)
        {
            for (int i = 0; i < frame; i++)
            {
                yield return null;
            }
            action?.Invoke();
        }
    }
}
