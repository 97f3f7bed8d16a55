/*
 * On Start, loads one of two sprite paths into an Image: ChinesePath when the current language is
 * Simplified Chinese, OtherPath otherwise. With MakePixelPerfect set, the Image is resized to the
 * sprite's native size and then scaled uniformly by Scale.
 */
using Dravinix.CfgData;
using UnityEngine;
using UnityEngine.UI;

public class UGUIImageI18NBinding : MonoBehaviour
{
    public Image Image;
    public string ChinesePath;
    public string OtherPath;
    public bool MakePixelPerfect = true;
    public float Scale = 1;

    void Start()
    {
        if (!Image)
        {
            Image = GetComponent<Image>();
            if (!Image)
            {
                Debug.LogErrorFormat("{0} does not own a image component", name);
                return;
            }
        }
        if (LanguageManager.CurrentLanguage == SystemLanguage.ChineseSimplified)
        {
            Image.sprite = Loader.SpriteLoader(ChinesePath);
        }
        else
        {
            Image.sprite = Loader.SpriteLoader(OtherPath);
        }
        if (MakePixelPerfect)
        {
            Image.SetNativeSize();
            Image.rectTransform.localScale = Vector3.one * Scale;
        }
    }
}
