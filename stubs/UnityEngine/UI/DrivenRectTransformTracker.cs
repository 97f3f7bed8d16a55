// Stand-in for UnityEngine's DrivenRectTransformTracker (used by the layout system): records nothing, the editor lock it serves does not exist here.
using System;

namespace UnityEngine
{
    [Flags]
    public enum DrivenTransformProperties
    {
        None = 0,
        AnchoredPositionX = 1 << 1, AnchoredPositionY = 1 << 2, AnchoredPosition = AnchoredPositionX | AnchoredPositionY,
        AnchorMinX = 1 << 4, AnchorMinY = 1 << 5, AnchorMaxX = 1 << 6, AnchorMaxY = 1 << 7,
        Anchors = AnchorMinX | AnchorMinY | AnchorMaxX | AnchorMaxY,
        SizeDeltaX = 1 << 8, SizeDeltaY = 1 << 9, SizeDelta = SizeDeltaX | SizeDeltaY,
    }

    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
        public void Clear() { }
    }
}
