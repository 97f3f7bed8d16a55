/*
 * On Start, loads one of two texture paths into a RawImage: ChinesePath when the current language
 * is Simplified Chinese, OtherPath otherwise. With MakePixelPerfect set, it then sizes and scales
 * the image.
 */
using Dravinix.CfgData;
using UnityEngine;
using UnityEngine.Sprites;
using UnityEngine.UI;

public class UGUIRawImageI18NBinding : MonoBehaviour
{
    public RawImage RawImage;
    public string ChinesePath;
    public string OtherPath;

    public bool MakePixelPerfect = true;
    public float Scale = 1;
    void Start()
    {
        if (!RawImage)
        {
            RawImage = GetComponent<RawImage>();
            if (!RawImage)
            {
                Debug.LogErrorFormat("{0} does not own a rawImage component", name);
                return;
            }
        }
        if (LanguageManager.CurrentLanguage == SystemLanguage.ChineseSimplified)
        {
            RawImage.texture = Loader.TextureLoader(ChinesePath);
        }
        else
        {
            RawImage.texture = Loader.TextureLoader(OtherPath);
        }
        if (MakePixelPerfect)
        {
            // The size is looked up by texture name. A stored non-zero size is used, and a zero
            // result falls back to the texture's native size. Scale is applied to the transform in
            // both cases.
            var ori = Loader.TextureSizeLoader(RawImage.texture.name);
            RawImage.rectTransform.localScale = Vector3.one * Scale;
            if (ori != Vector2.zero)
            {
                RawImage.rectTransform.sizeDelta = ori;
            }
            else
            {
                RawImage.SetNativeSize();
            }
        }
    }
}
