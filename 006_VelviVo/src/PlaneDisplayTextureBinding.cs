/*
 * Loads a plane display texture named by the bound string into the RawImage and sizes it. A known
 * pixel size from TextureSizeLoader is multiplied by Scale; otherwise the native size is scaled. A
 * null or empty key, or a failed load, leaves the texture and size unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.RawImage))]
[DisallowMultipleComponent]
public class PlaneDisplayTextureBinding : UGUIRawImageBinding
{
    protected override void ApplyNewValue(string newValue)
    {
        
        if (RawImage != null && !string.IsNullOrEmpty(newValue))
        {
            Texture2D t = Loader.PlaneDisplayTextureLoader(newValue);
            
            if (t != null)
            {
                RawImage.texture = t;
                Vector2 pixelSize = TextureSizeLoader(newValue);
                if (pixelSize != Vector2.zero)
                {
                    // For example, pixel size (200, 100) with Scale (0.5, 0.5) gives a sizeDelta
                    // of (100, 50).
                    RawImage.rectTransform.sizeDelta = Vector2.Scale(pixelSize, Scale);
                }
                else
                {
                    SetNativeSize(RawImage, Scale);
                }
            }
        }
    }
}
