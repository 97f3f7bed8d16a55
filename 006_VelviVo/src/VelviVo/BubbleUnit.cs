// The game's own small hint bubble attached under a button, written in its plainest form from its callers (MainPage, HangarGuider, GroupMgr, ...).
using UnityEngine;

namespace VelviVo
{
    /// <summary>
    /// A text bubble kept as a child of the control it points at: ShowBubble creates or reuses it
    /// with the "msg", "bodySize", "bodyPosOffset", "anchorOffset", "button" and "duration" params;
    /// HideBubble hides it. A positive "duration" hides it by itself after that many seconds.
    /// </summary>
    public class BubbleUnit : MonoBehaviour
    {
        public string Msg;
        public Vector2 BodySize;
        public float BodyPosOffset;
        public Vector2 AnchorOffset;
        public RectTransform Button;
        public BubbleDirection Direction;

        public static void ShowBubble(Transform parent, PageParam param, BubbleDirection direction = BubbleDirection.Auto)
        {
            if (!parent) return;
            var unit = parent.GetComponentInChildren<BubbleUnit>(true);
            if (!unit)
            {
                var go = new GameObject(nameof(BubbleUnit), typeof(RectTransform));
                go.transform.SetParent(parent, false);
                unit = go.AddComponent<BubbleUnit>();
            }
            unit.Show(param ?? new PageParam(), direction);
        }

        public static void HideBubble(Transform parent)
        {
            var unit = parent ? parent.GetComponentInChildren<BubbleUnit>(true) : null;
            if (unit) unit.Hide();
        }

        private void Show(PageParam param, BubbleDirection direction)
        {
            CancelInvoke(nameof(Hide));
            Msg = param.TryGet("msg", string.Empty);
            BodySize = param.TryGet("bodySize", Vector2.zero);
            BodyPosOffset = param.TryGet("bodyPosOffset", 0f);
            AnchorOffset = param.TryGet("anchorOffset", Vector2.zero);
            Button = param.TryGet<RectTransform>("button", null);
            Direction = direction;
            gameObject.SetActive(true);
            var duration = param.TryGet("duration", 0f);
            if (duration > 0f) Invoke(nameof(Hide), duration);
        }

        public void Hide()
        {
            CancelInvoke(nameof(Hide));
            gameObject.SetActive(false);
        }
    }
}
