// Stand-in for UnityEngine.UI LayoutRebuilder and LayoutUtility: runs the layout passes over a RectTransform tree.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis) { return axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect); }
        public static float GetPreferredSize(RectTransform rect, int axis) { return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect); }
        public static float GetFlexibleSize(RectTransform rect, int axis) { return axis == 0 ? GetFlexibleWidth(rect) : GetFlexibleHeight(rect); }

        public static float GetMinWidth(RectTransform rect) { return GetLayoutProperty(rect, e => e.minWidth, 0f); }
        public static float GetPreferredWidth(RectTransform rect) { return Mathf.Max(GetMinWidth(rect), GetLayoutProperty(rect, e => e.preferredWidth, 0f)); }
        public static float GetFlexibleWidth(RectTransform rect) { return GetLayoutProperty(rect, e => e.flexibleWidth, 0f); }
        public static float GetMinHeight(RectTransform rect) { return GetLayoutProperty(rect, e => e.minHeight, 0f); }
        public static float GetPreferredHeight(RectTransform rect) { return Mathf.Max(GetMinHeight(rect), GetLayoutProperty(rect, e => e.preferredHeight, 0f)); }
        public static float GetFlexibleHeight(RectTransform rect) { return GetLayoutProperty(rect, e => e.flexibleHeight, 0f); }

        // The value of the highest-priority enabled layout element that sets one (>= 0); the largest wins a tie.
        private static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
        {
            if (rect == null) return 0f;
            float result = defaultValue;
            int best = int.MinValue;
            foreach (ILayoutElement e in rect.GetComponents<ILayoutElement>())
            {
                if (e is Behaviour b && !b.isActiveAndEnabled) continue;
                int p = e.layoutPriority;
                if (p < best) continue;
                float v = property(e);
                if (v < 0f) continue;
                if (p > best) { result = v; best = p; }
                else if (v > result) result = v;
            }
            return result;
        }
    }

    public static class LayoutRebuilder
    {
        private static readonly List<RectTransform> s_Pending = new List<RectTransform>();
        private static bool s_Hooked, s_Running;

        // Rebuilds now: sizes are gathered from the leaves up, then set from the root down, first across then down.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            Gather(layoutRoot, e => e.CalculateLayoutInputHorizontal());
            Apply(layoutRoot, c => c.SetLayoutHorizontal());
            Gather(layoutRoot, e => e.CalculateLayoutInputVertical());
            Apply(layoutRoot, c => c.SetLayoutVertical());
        }

        // Queues the outermost layout group above rect (or rect itself) for a rebuild at the end of the frame; marks made by that rebuild are dropped.
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (s_Running || rect == null || rect.gameObject == null) return;
            RectTransform root = rect;
            for (Transform t = rect.parent; t is RectTransform p; t = t.parent)
            {
                if (!HasGroup(p)) break;
                root = p;
            }
            if (!HasController(root) && root == rect) return;
            if (!s_Pending.Contains(root)) s_Pending.Add(root);
            if (!s_Hooked)
            {
                s_Hooked = true;
                // Queued roots are also rebuilt on EngineLoop.OnLateUpdate, not only from
                // Canvas.willRenderCanvases as in Unity, so in this stub they can run earlier in
                // the frame.
                EngineLoop.OnLateUpdate += RunPending;
                Canvas.willRenderCanvases += RunPending;
            }
        }

        private static void RunPending()
        {
            if (s_Pending.Count == 0) return;
            RectTransform[] roots = s_Pending.ToArray();
            s_Pending.Clear();
            s_Running = true;
            try
            {
                foreach (RectTransform r in roots)
                    if (r != null && r.gameObject.activeInHierarchy) ForceRebuildLayoutImmediate(r);
            }
            finally { s_Running = false; }
        }

        private static bool HasGroup(RectTransform t)
        {
            foreach (ILayoutGroup g in t.GetComponents<ILayoutGroup>()) if (!(g is Behaviour b) || b.isActiveAndEnabled) return true;
            return false;
        }
        private static bool HasController(RectTransform t)
        {
            foreach (ILayoutController g in t.GetComponents<ILayoutController>()) if (!(g is Behaviour b) || b.isActiveAndEnabled) return true;
            return false;
        }

        private static void Gather(RectTransform rect, Action<ILayoutElement> action)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy) return;
            ILayoutElement[] elements = rect.GetComponents<ILayoutElement>();
            // Children first, so a group reads sizes its children have already worked out.
            if (elements.Length > 0 || HasGroup(rect))
                for (int i = 0; i < rect.childCount; i++) Gather(rect.GetChild(i) as RectTransform, action);
            foreach (ILayoutElement e in elements) if (!(e is Behaviour b) || b.isActiveAndEnabled) action(e);
        }

        private static void Apply(RectTransform rect, Action<ILayoutController> action)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy) return;
            ILayoutController[] controllers = rect.GetComponents<ILayoutController>();
            // Self-controllers (size fitters) before groups, so a group lays out inside its final size.
            foreach (ILayoutController c in controllers) if (c is ILayoutSelfController && (!(c is Behaviour b) || b.isActiveAndEnabled)) action(c);
            foreach (ILayoutController c in controllers) if (!(c is ILayoutSelfController) && (!(c is Behaviour b) || b.isActiveAndEnabled)) action(c);
            // Disabled controllers still count here, so the children are visited even when every
            // controller on rect is off. Unity strips disabled ones first and then skips the
            // children.
            if (controllers.Length > 0 || HasGroup(rect))
                for (int i = 0; i < rect.childCount; i++) Apply(rect.GetChild(i) as RectTransform, action);
        }
    }
}
