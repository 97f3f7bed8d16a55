// Replacement for UniTask's player loop: a hidden runner component drives pending waits each frame and runs work posted from other threads.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;

namespace Cysharp.Threading.Tasks.Internal
{
    internal static class UniTaskLoop
    {
        static int mainThreadId = -1;
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly List<Func<bool>> update = new List<Func<bool>>(), pendingUpdate = new List<Func<bool>>();
        static List<Action> endOfFrame = new List<Action>();
        static UniTaskRunner runner;

        // Until the loop has run, the first thread that used UniTask counts as the main thread.
        internal static bool IsMainThread
        {
            get
            {
                int id = mainThreadId;
                return id == -1 || id == Environment.CurrentManagedThreadId;
            }
        }

        internal static void Post(Action action) => posted.Enqueue(action);

        internal static void EnsureRunner()
        {
            if (mainThreadId == -1) mainThreadId = Environment.CurrentManagedThreadId;
            if (!IsMainThread || runner != null) return;
            // UniTask hooks into the player loop; here waits advance only while this runner object
            // exists and is active.
            var go = new GameObject("[UniTask]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<UniTaskRunner>();
        }

        // Adds a per-frame step (run in Update); it is dropped once it returns false.
        internal static void AddUpdate(Func<bool> moveNext)
        {
            if (!IsMainThread) { Post(() => AddUpdate(moveNext)); return; }
            EnsureRunner();
            pendingUpdate.Add(moveNext);
        }

        internal static void AddEndOfFrame(Action action)
        {
            if (!IsMainThread) { Post(() => AddEndOfFrame(action)); return; }
            EnsureRunner();
            endOfFrame.Add(action);
        }

        static void RunPosted()
        {
            for (int n = posted.Count; n > 0 && posted.TryDequeue(out Action a); n--)
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void RunUpdate()
        {
            mainThreadId = Environment.CurrentManagedThreadId;
            RunPosted();
            update.AddRange(pendingUpdate);
            pendingUpdate.Clear();
            int keep = 0;
            for (int i = 0; i < update.Count; i++)
            {
                bool alive;
                try { alive = update[i](); }
                catch (Exception e) { Debug.LogException(e); alive = false; }
                if (alive) update[keep++] = update[i];
            }
            update.RemoveRange(keep, update.Count - keep);
        }

        internal static void RunLateUpdate()
        {
            RunPosted();
            if (endOfFrame.Count == 0) return;
            List<Action> now = endOfFrame;
            endOfFrame = new List<Action>();
            foreach (Action a in now)
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    internal sealed class UniTaskRunner : MonoBehaviour
    {
        void Update() => UniTaskLoop.RunUpdate();
        void LateUpdate() => UniTaskLoop.RunLateUpdate();
    }
}
