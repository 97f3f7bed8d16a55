using UnityEngine;
using UnityEngine.UI;

public class UGUILanguageRawImageBinding : MonoBehaviour
{
    [InspectorReadOnly(InspectorDiplayMode.Always)] public RawImage image;
    // string field for the path of the english/chinese image. this will
    // be converted to a texture on Start().
    public string chinesePath;
    public string englishPath;
    public bool makePixelPerfect = true;

    void OnValidate()
    {
        if (image == null)
            image = GetComponent<RawImage>();
    }
    // Start is called before the first frame update
    void Start()
    {
        if (image == null)
            image = GetComponent<RawImage>();
        SetImage();
    }

    void SetImage()
    {
        if (image == null)
        {
            return;
        }
        // Only Simplified Chinese uses chinesePath; all other languages use englishPath.
        string path = LanguageManager.IsChineseSimplified() ? chinesePath : englishPath;
        var tex = Loader.TextureLoader(path);
        // If loading fails, the existing texture and size are kept.
        if (tex == null)
        {
            return;
        }
        image.texture = tex;
        if (!makePixelPerfect)
        {
            return;
        }
        // A known pixel size is used at scale one; zero means unknown and falls back to the
        // texture's native size.
        Vector2 pixelSize = UGUIRawImageBinding.TextureSizeLoader.Invoke(path);
        if (pixelSize != Vector2.zero)
        {
            image.rectTransform.sizeDelta = Vector2.Scale(pixelSize, Vector2.one);
        }
        else
        {
            UGUIRawImageBinding.SetNativeSize(image, Vector2.one);
        }
    }
}
