// The game's RawImage helper, written from its caller: native size, then scaled.
using UnityEngine;
using UnityEngine.UI;

namespace Dravinix
{
    public static class RawImageExtensions
    {
        public static void SetNativeSize(this RawImage image, Vector2 scale)
        {
            if (image == null) return;
            image.SetNativeSize();
            image.rectTransform.sizeDelta = Vector2.Scale(image.rectTransform.sizeDelta, scale);
        }
    }
}
