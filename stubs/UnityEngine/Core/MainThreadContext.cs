// The main-thread SynchronizationContext of the Unity stand-in: awaits on the frame-loop thread continue inside a later frame, as in Unity.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    internal sealed class MainThreadContext : SynchronizationContext
    {
        readonly Queue<KeyValuePair<SendOrPostCallback, object>> m_Queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();
        internal int m_ThreadId;

        public override void Post(SendOrPostCallback d, object state) { lock (m_Queue) m_Queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state)); }
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread.ManagedThreadId == m_ThreadId) { d(state); return; }
            using ManualResetEventSlim done = new ManualResetEventSlim();
            Post(s => { try { d(s); } finally { done.Set(); } }, state);
            done.Wait();
        }
        public override SynchronizationContext CreateCopy() { return this; }

        internal void Run()
        {
            int n;
            lock (m_Queue) n = m_Queue.Count;
            for (int i = 0; i < n; i++)
            {
                KeyValuePair<SendOrPostCallback, object> w;
                lock (m_Queue) { if (m_Queue.Count == 0) return; w = m_Queue.Dequeue(); }
                try { w.Key(w.Value); } catch (Exception e) { Debug.LogException(e); }
            }
        }
        internal void Clear() { lock (m_Queue) m_Queue.Clear(); }
    }
}
