/*
 * Loads a sprite by name for an Image and applies it, choosing ChineseSpriteName when LanguageMgr
 * reports simplified Chinese for the given language and EnglishSpriteName otherwise. In the
 * editor, OnValidate fills an empty TargetImage from the same GameObject. Awake applies the
 * current language, and the public overload lets callers apply a different language later.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace Dravinix.LanviRo
{
    internal class DravinixIDI18NImageBinding : MonoBehaviour
    {
        public Image TargetImage;
        public string ChineseSpriteName;
        public string EnglishSpriteName;
        public bool SetNativeSize;

        void OnValidate()
        {
            if (TargetImage == null)
            {
                TargetImage = GetComponent<Image>();
            }
        }

        private void Awake()
        {
            SetImage();
        }

        void SetImage()
        {
            SetImage(LanguageMgr.CurrentLanguage);
        }

        /// <summary>
        /// async void, so callers cannot await it and the sprite is set only after the load
        /// finishes. A null load result leaves the current sprite as it is.
        /// </summary>
        public async void SetImage(SystemLanguage systemLanguage)
        {
            if (TargetImage != null)
            {
                var sprite = await Loader.LoadLanviRoAssetAsync<Sprite>(
                    LanguageMgr.IsChineseSimplified(systemLanguage) ? ChineseSpriteName : EnglishSpriteName, false);
                if (sprite != null)
                {
                    TargetImage.sprite = sprite;
                    if (SetNativeSize)
                    {
                        // Resizes the RectTransform to the sprite's own size, but only when the
                        // SetNativeSize flag is ticked.
                        TargetImage.SetNativeSize();
                    }
                }
            }
        }
    }
}
