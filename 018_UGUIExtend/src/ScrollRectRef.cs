/*
 * Pull-to-refresh for a vertical scroll view. It records the normalized y while dragging; if the
 * release finds the content pulled past the top by more than LimitOffset pixels, it sets
 * _needRefresh. LateUpdate then calls OnRefresh once the view is back at the top.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollRectRef : ScrollRect {

    float LimitOffset = 100;
    protected override void Awake()
    {
        base.Awake();
        onValueChanged.AddListener(ScrollValueChanged);
    }

    bool _isDrag = false;
    public Action OnRefresh;
    float _lastOffsetY;
    public bool _needRefresh = false;

    void ScrollValueChanged(Vector2 vector)
    {
        if (!_isDrag) return;
        _lastOffsetY = vector.y;
    }
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        _isDrag = true;
        // Reset for each drag, so a drag that never changes the value cannot reuse the previous
        // drag's value.
        _lastOffsetY = 0;
        _needRefresh = false;
    }
    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        _isDrag = false;
        // A normalized y above 1 means the content is pulled past the top; with content height minus
        // viewport height of 1000, 1.15 gives 150, which is over 100.
        if ((content.rect.height - viewRect.rect.height)*(_lastOffsetY - 1f) > this.LimitOffset)
        {
            _needRefresh = true;
        }
    }
    protected override void LateUpdate()
    {
        base.LateUpdate();
        if (_needRefresh && Math.Abs(verticalNormalizedPosition - 1f)< 0.01f)
        {
            // Cleared before the call so that OnRefresh runs once per release; the check passes
            // within 0.01 of the top.
            _needRefresh = false;
            if (OnRefresh != null) OnRefresh();
        }
    }
}
