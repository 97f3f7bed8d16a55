/*
 * Extension helpers for RectTransform: its rect width and height, the world position of its
 * centre, and conversion of a world point into its local space.
 */
using UnityEngine;

public static class RectTransformExtend
{
    public static Vector3 GetWidgetWorldPoint(this RectTransform target)
    {
        // Shifts from the pivot to the centre: pivot (0, 1) with size 100 x 40 gives an offset of
        // (50, -20).
        var pivotOffset = new Vector3(
            (0.5f - target.pivot.x) * target.rect.size.x,
            (0.5f - target.pivot.y) * target.rect.size.y,
            0f);
        var localPosition = target.localPosition + pivotOffset;
        return target.parent.TransformPoint(localPosition);
    }

    public static Vector3 GetWorldPointInWidget(this RectTransform target, Vector3 worldPoint)
    {
        return target.InverseTransformPoint(worldPoint);
    }

    public static float Height(this RectTransform rect)
    {
        return rect.rect.height;
    }

    public static float Width(this RectTransform rect)
    {
        return rect.rect.width;
    }
}
