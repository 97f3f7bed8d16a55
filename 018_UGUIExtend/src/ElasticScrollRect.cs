/*
 * Snaps the content after a drag to the child nearest the viewport, tweening it there over
 * ElasticTime. It reports that child's index through OnEndDragIndex, or -1 when no child is close
 * enough.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ElasticScrollRect : ScrollRect
{
    /// <summary>
    /// 当拖拽吸附的Item后返回移动至一半的时间
    /// </summary>
    [SerializeField, Range(0.05f, 1f)]
    private float m_elasticTime = 0.2f;

    public float ElasticTime
    {
        get { return m_elasticTime; }
        set { m_elasticTime = value; }
    }

    [SerializeField]
    private ElasticScrollRectEvent m_OnEndDragIndex = new ElasticScrollRectEvent();

    /// <summary>
    /// 当完成弹动后回调，参数是当前位置内容的索引，如果是-1则是不满足弹动条件
    /// </summary>
    public ElasticScrollRectEvent OnEndDragIndex
    {
        get { return m_OnEndDragIndex; }
        set { m_OnEndDragIndex = value; }
    }

    [System.Serializable]
    public class ElasticScrollRectEvent : UnityEvent<int>
    {

    }

    protected ElasticScrollRect() { }

    /// <summary>
    /// 处理拖拽结束后返回吸附的Item
    /// </summary>
    public override void OnEndDrag(PointerEventData eventData)
    {
        RectTransform selectRect = null;
        // The limit is half the viewport width when vertical and the full viewport height
        // otherwise; each match below shrinks it to that match's distance.
        var halfSize = vertical ? viewport.Width() / 2 : viewport.Height();
        var i = 0;
        var selectIndex = -1;
        // Distances run from each child's pivot to the viewport's pivot in world space. Once a
        // match is found, the first child that fails stops the loop, so selectIndex ends on the
        // last and closest match. Example: distances 300, 40, 10, 200 with a limit of 100 end at
        // index 2.
        foreach (RectTransform child in content.transform)
        {
            var distance = vertical ? child.transform.position.y - viewport.position.y : child.transform.position.x - viewport.position.x;
            distance = Mathf.Abs(distance);
            if (distance <= halfSize)
            {
                halfSize = distance;
                selectRect = child;
                i++;
            }
            else if (i > 0)
            {
                break;
            }
            selectIndex++;
        }
        if (selectRect != null)
        {
            this.Move2TargetPosition((RectTransform)selectRect, ElasticTime);
        }
        else
        {
            selectIndex = -1;
        }
        if (OnEndDragIndex != null)
        {
            OnEndDragIndex.Invoke(selectIndex);
        }
        base.OnEndDrag(eventData);
    }
}
