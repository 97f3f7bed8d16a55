/*
 * Scrolls a ScrollRect by tweening its normalized position with DOTween. It can centre a given
 * child in the viewport, or bring a grid or list item at a computed distance to the start edge.
 * MoveTo instead sets or tweens one axis from a child's anchored position. Most methods stop the
 * current movement first, and the single-size overload and MoveTo do nothing when both axes
 * scroll.
 */
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.UI;
using Dravinix;

public static class ScrollRectExtend
{
    /// <summary>
    /// 移动到指定索引
    /// </summary>
    /// <param name="scroll"></param>
    /// <param name="index"></param>
    /// <param name="smoothTime"></param>
    /// <param name="offset"></param>
    /// <param name="ease"></param>
    public static void Move2TargetPosition(this ScrollRect scroll, int index, float smoothTime, Vector2 offset = default, Ease ease = Ease.Linear, Action onComplete = default)
    {
        // The child is looked up inside the callback handed to the Invoker singleton with a frame
        // count of 1, so index is resolved when the callback runs and must be valid at that
        // moment.
        MonoSingletonAC<Invoker>.Inst.InvokeNextFrames(() =>
        {
            var child = scroll.content.GetChild(index);
            (scroll as ScrollRect).Move2TargetPosition((child as RectTransform), smoothTime, offset, ease, onComplete);
        }, 1);
    }
    
    /// <summary>
    /// 移动到指定位置
    /// </summary>
    /// <param name="scroll"></param>
    /// <param name="target"></param>
    /// <param name="SmoothTime">完成弹出的时间</param>
    public static ScrollRect Move2TargetPosition(this ScrollRect scroll, RectTransform target, float SmoothTime, Vector2 offset = default, Ease ease = Ease.Linear, Action onComplete = default)
    {
        scroll.StopMovement();
        var viewPort = scroll.viewport;
        RectTransform content = scroll.content;
        var canvasTrans = scroll.transform as RectTransform;
        // Both centres are expressed in the scroll rect's local space, so delta is how far the
        // content must shift to put the target's centre on the viewport's centre.
        var o1 = canvasTrans.GetWorldPointInWidget(target.GetWidgetWorldPoint());
        var o2 = canvasTrans.GetWorldPointInWidget(viewPort.GetWidgetWorldPoint());
        var delta = o2 - o1;
        delta += (Vector3)offset;
        // Pixels become normalized units by dividing by the scrollable length on each axis.
        // Example: content 1000 wide, viewport 400, target centre 300 right of the viewport
        // centre, normalized x 0.2: delta.x of -300 scales to -0.5, and 0.2 + 0.5 gives 0.7.
        var denominator = new Vector2(1f / (content.Width() - viewPort.Width()),
            1f / (content.Height() - viewPort.Height()));
        var pos = Vector2.Scale(delta, denominator);
        pos = scroll.normalizedPosition - pos;
        pos.x = Mathf.Clamp01(pos.x);
        pos.y = Mathf.Clamp01(pos.y);
        // SetAutoKill(false) keeps the tween object alive after it completes.
        scroll.DONormalizedPos(pos, SmoothTime).SetEase(ease).SetAutoKill(false).OnComplete(() =>
        {
            onComplete?.Invoke();
        });
        return scroll ;
    }
    
    /// <summary>
    /// 将滚动框已指定移动至目标索引
    /// </summary>
    /// <param name="scroll"></param>
    /// <param name="index"></param>
    public static ScrollRect MoveTargetToStartPosition(this ScrollRect scroll, int targetIndex, int totalCount, int colCount, Vector2 itemSize, Vector2 spacing, Vector2 paddingToStart, Vector2 contentSize, float smoothTime = 0.5f, Action complete = default)
    {
        scroll.StopMovement();
        // An out-of-range index or no columns leaves the scroll where it stopped; a single item
        // jumps to (0, 1), the top, without a tween.
        if (totalCount <= targetIndex || targetIndex < 0 || colCount <= 0)
            return scroll;
        if (totalCount == 1)
        {
            scroll.normalizedPosition = Vector2.up;
            return scroll;
        }
        
        var pos = scroll.normalizedPosition;
        // Example: index 7 with 3 columns lies in row 2, column 1.
        var selectRow = targetIndex / colCount;
        var selectCol = targetIndex % colCount;
        
        // offset is the scrollable length on each axis; an axis with 0.1 or less keeps its current
        // position.
        var offset = contentSize - scroll.viewport.rect.size;
        if (scroll.horizontal)
        {
            var posX = paddingToStart.x + (itemSize.x + spacing.x) * (selectCol);
            if (offset.x > 0.1f)
            {
                pos.x = Mathf.Clamp01(posX / offset.x);
            }
        }

        if (scroll.vertical)
        {
            // Example: padding 10, item height 100, spacing 10 and row 2 give 230. With a
            // scrollable height of 920 that is 0.25, and because vertical 1 is the top, pos.y
            // becomes 0.75.
            var posY = paddingToStart.y + (itemSize.y + spacing.y) * (selectRow);
            if (offset.y > 0.1f)
            {
                // 反向
                pos.y = 1 - Mathf.Clamp01(posY / offset.y);
            }
        }

        scroll.DONormalizedPos(pos, smoothTime).SetEase(Ease.Linear).OnComplete(() =>
        {
            complete?.Invoke();
        });

        return scroll;
    }
    
    /// <summary>
    /// 将滚动框已指定移动至目标索引
    /// </summary>
    /// <param name="scroll"></param>
    /// <param name="index"></param>
    public static ScrollRect MoveTargetToStartPosition(this ScrollRect scroll, int targetIndex, float itemSize, float spacing, float paddingToStart, float contentSize, float smoothTime = 0.5f, Action complete = default)
    {
        // contentSize and paddingToStart are single values applied to whichever one axis scrolls,
        // so a rect scrolling on both axes is left unchanged.
        if (scroll.horizontal && scroll.vertical)
        {
            return scroll;
        }
        
        scroll.StopMovement();
        var pos = scroll.normalizedPosition;
        if (scroll.horizontal)
        {
            var offset = contentSize - scroll.viewport.rect.size.x;
            var posX = paddingToStart + (itemSize + spacing) * (targetIndex);
            if (offset > 0.1f)
            {
                pos.x = Mathf.Clamp01(posX / offset);
            }
        }

        if (scroll.vertical)
        {
            var offset = contentSize - scroll.viewport.rect.size.y;
            var posY = paddingToStart + (itemSize + spacing) * (targetIndex);
            if (offset > 0.1f)
            {
                // 反向
                pos.y = 1 - Mathf.Clamp01(posY / offset);
            }
        }

        scroll.DONormalizedPos(pos, smoothTime).SetEase(Ease.Linear).OnComplete(() =>
        {
            complete?.Invoke();
        });

        return scroll;
    }
    
    /// <summary>
    /// 控制到指定滚动条位置
    /// </summary>
    /// <param name="scroll">ScrollRect</param>
    /// <param name="childIndex">子物体下标,也就是View中物体显示顺序</param>
    /// <param name="offset">偏移量</param>
    /// <param name="useAnim">动画过渡 </param>
    public static void MoveTo(this ScrollRect scroll, int childIndex, int offset = 10, bool useAnim = false)
    {
        // Only one scrolling axis is supported; when neither axis scrolls, the vertical-position
        // branches below still run.
        if (scroll.vertical && scroll.horizontal) return;

        RectTransform content = scroll.content;
        RectTransform viewport = scroll.viewport;

        float pos;
        //index out range
        if (childIndex >= content.childCount)
        {
            // A past-the-end index means the far end: the right for horizontal, and, after the
            // flip below, the bottom for vertical.
            pos = 1;
        }
        else
        {
            var child = content.GetChild(childIndex) as RectTransform;
            if (child == null)
                return;

            // 子物体在content中的位置(基于anchoizedPosition)
            var localPosition = scroll.horizontal ? (child.anchoredPosition.x - child.pivot.x * child.rect.width) : child.anchoredPosition.y + (1 - child.pivot.y) * child.rect.height;
            var length = scroll.horizontal ? content.rect.width - viewport.rect.width : content.rect.height - viewport.rect.height;
            localPosition += offset;
            // Content no longer than the viewport gives 0.
            pos = length > 0 ? Mathf.Clamp01(Mathf.Abs(localPosition / length)) : 0;
        }

        if (scroll.vertical)
        {
            pos = 1 - pos;
        }

        if (!useAnim)
        {
            if (scroll.horizontal)
            {
                scroll.horizontalNormalizedPosition = pos;
            }
            else
            {
                scroll.verticalNormalizedPosition = pos;
            }
        }
        else
        {
            if (scroll.horizontal)
            {
                // Animated moves always take 0.3 seconds with OutCubic easing.
                scroll.DOHorizontalNormalizedPos(pos, 0.3f).SetEase(Ease.OutCubic);
            }
            else
            {
                scroll.DOVerticalNormalizedPos(pos, 0.3f).SetEase(Ease.OutCubic);
            }
        }
    }
}
