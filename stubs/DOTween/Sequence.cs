// Replacement for DOTween: Sequence (tweens and callbacks placed on one timeline), own code.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        internal sealed class Item
        {
            internal Tween tween;
            internal TweenCallback callback;
            internal float position;
        }

        internal readonly List<Item> items = new List<Item>();
        internal float lastTweenInsertTime;
        const double Snap = 1e-5; // float rounding of positions must not leave a finished child just short of its end
        double innerPos;

        internal override bool Startup()
        {
            startupDone = creationLocked = true;
            return true;
        }

        internal bool CanAdd(Tween t)
        {
            return active && !creationLocked && t != null && t.active && t.sequenceParent == null && t != this;
        }

        internal void AddItem(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].position > item.position) i--;
            items.Insert(i, item);
        }

        internal void DoInsert(float atPosition, Tween t)
        {
            t.sequenceParent = this;
            t.creationLocked = true;
            t.isBackwards = false;
            atPosition += t.delay;
            t.delay = t.elapsedDelay = 0;
            t.delayComplete = true;
            t.autoKill = false;
            if (t.loops < 0) t.loops = 1;
            lastTweenInsertTime = atPosition;
            AddItem(new Item { tween = t, position = atPosition });
            float end = atPosition + (float)t.FullDuration;
            if (end > duration) duration = end;
        }

        internal override void KillChildren()
        {
            foreach (Item it in items)
                if (it.tween != null) it.tween.DoKill();
        }

        // Time inside the timeline for a position inside loop 'loopIdx' (yoyo and ease applied).
        double Inner(int loopIdx, float pos)
        {
            float p = loopType == LoopType.Yoyo && loopIdx % 2 == 1 ? D - pos : pos;
            double v = (double)EaseValue(p) * D;
            return v < 0 ? 0 : v > D ? D : v;
        }

        internal override bool ApplyTween(double from, double to, UpdateMode mode)
        {
            Split(from, out int pl, out float pp);
            Split(to, out int nl, out float np);
            if (pl == nl)
            {
                MoveInner(Inner(nl, np), mode);
                return true;
            }
            int dir = nl > pl ? 1 : -1;
            float loopEnd = dir > 0 ? D : 0;
            MoveInner(Inner(pl, loopEnd), mode);
            int first = pl + dir;
            if (Math.Abs(nl - pl) > 2) first = nl - dir; // don't replay many whole loops in one step
            for (int l = first; active; l += dir)
            {
                float loopStart = dir > 0 ? 0 : D;
                double enter = Inner(l, loopStart);
                if (loopType != LoopType.Yoyo) MoveInner(enter, UpdateMode.IgnoreOnUpdate);
                MoveInner(Inner(l, l == nl ? np : loopEnd), mode);
                if (l == nl) break;
            }
            return true;
        }

        void MoveInner(double to, UpdateMode mode)
        {
            double from = innerPos;
            innerPos = to;
            bool callbacks = mode == UpdateMode.Update || mode == UpdateMode.Goto && callbacksOnGoto;
            if (to >= from)
            {
                for (int i = 0; i < items.Count && active; i++)
                {
                    Item it = items[i];
                    if (it.callback != null)
                    {
                        if (callbacks && to > from && (it.position > from || from <= 0 && it.position <= 0) && it.position <= to)
                            Fire(it.callback);
                        continue;
                    }
                    Tween t = it.tween;
                    if (!t.active || it.position > to) continue;
                    double local = to - it.position;
                    if (local >= t.FullDuration - Snap) local = t.FullDuration;
                    if (t.startupDone && local == t.elapsed) continue;
                    t.Goto(local, mode);
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0 && active; i--)
                {
                    Item it = items[i];
                    if (it.callback != null)
                    {
                        if (callbacks && loopType == LoopType.Yoyo && it.position < from && it.position >= to)
                            Fire(it.callback);
                        continue;
                    }
                    Tween t = it.tween;
                    if (!t.active || it.position > from || !t.startupDone) continue;
                    double local = to - it.position;
                    if (local <= Snap) local = 0;
                    else if (local > t.FullDuration) local = t.FullDuration;
                    if (local == t.elapsed) continue;
                    t.Goto(local, mode);
                }
            }
        }
    }
}
