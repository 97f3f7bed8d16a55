/*
 * Picks a logo name from the channel check or the current language, loads that texture from
 * Resources under Logo/, and sizes the RawImage to it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace Builtin.UI
{
    public class GameLogoBinding : MonoBehaviour
    {
        public RawImage Logo;
        public Vector2 Scale = Vector2.one;
        void Start()
        {
            string logo;
            // The channel check takes precedence over language. Chinese and ChineseSimplified
            // share one logo, and every other language uses the EN one.
            if (GameConfigExtensions.IsSuperJoyChannel())
            {
                logo = "LoadingIcon_SuperJoy";
            }else if (LanguageManager.CurrentLanguage == SystemLanguage.Chinese || LanguageManager.CurrentLanguage == SystemLanguage.ChineseSimplified)
            {
                logo = "LoadingIcon_SCH";
            } else if (LanguageManager.CurrentLanguage == SystemLanguage.ChineseTraditional)
            {
                logo = "LoadingIcon_TCH";
            }
            else
            {
                logo = "LoadingIcon_EN";
            }

            if (Logo != null)
            {
                Logo.texture = Resources.Load<Texture>($"Logo/{logo}");
                Logo.SetNativeSize();
                Logo.SetNativeSize(Scale);
            }
        }
    }
}
