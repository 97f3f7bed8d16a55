/*
 * Chooses the Chinese or English sprite name depending on whether the language is simplified
 * Chinese, loads it once in Start and assigns it to the Image, optionally at native size. If the
 * sprite fails to load, the current one stays. TargetImage is filled from the same object by
 * OnValidate and again by Start when empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class UGUIImageDependOnLanguage : MonoBehaviour
{
    [InspectorReadOnly(InspectorDiplayMode.Always)] public Image TargetImage;
    public string ChineseSpriteName;
    public string EnglishSpriteName;
    public bool SetNativeSize;
    
    void OnValidate()
    {
        if (TargetImage == null)
            TargetImage = GetComponent<Image>();
    }
    
    void Start()
    {
        if (TargetImage == null)
            TargetImage = GetComponent<Image>();
        SetImage();
    }
    
    void SetImage()
    {
        if (TargetImage != null)
        {
            Sprite sprite = Loader.SpriteLoader(LanguageManager.IsChineseSimplified() ? ChineseSpriteName : EnglishSpriteName);
            if (sprite != null)
            {
                TargetImage.sprite = sprite;
                if (SetNativeSize)
                {
                    TargetImage.SetNativeSize();
                }
            }
        }
    }
}
