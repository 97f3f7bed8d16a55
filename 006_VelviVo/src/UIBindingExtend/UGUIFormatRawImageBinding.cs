/*
 * Loads a texture for the RawImage by a name built from Format, then sizes the image. Size comes
 * from CustomSize when UseCustomSize is set. Otherwise it uses the texture's original size,
 * optionally scaled to cover the root canvas. Either way the size is multiplied by Scale. An
 * original size of zero falls back to SetNativeSize.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace UIBindingExtend
{
    public class UGUIFormatRawImageBinding : UGUIRawImageBinding
    {
        public string Format = "{0}";
        public bool CheckZero = true;
        public bool fillScreen = false;

        protected override void ApplyNewValue(string newValue)
        {
            int numericValue;
            // Only text that parses as integer zero is skipped. Non-integer text goes on to
            // formatting even with CheckZero set.
            if (CheckZero && int.TryParse(newValue, out numericValue))
            {
                if (numericValue == 0)
                    return;
            }

            newValue = string.Format(Format, newValue);
            if (RawImage != null && !string.IsNullOrEmpty(newValue))
            {
                if (TextureLoader != null)
                {
                    Texture tex = TextureLoader.Invoke(newValue);
                    // A null texture leaves both the current texture and the current size in
                    // place.
                    if (tex != null)
                    {
                        RawImage.texture = tex;
                        if (!base.UseCustomSize)
                        {
                            Vector2 textureOriginalSize = TextureSizeLoader.Invoke(newValue);
                            if (textureOriginalSize != Vector2.zero)
                            {
                                Vector2 size = textureOriginalSize;
                                if (fillScreen)
                                {
                                    size = GetFillScreenSize(size, textureOriginalSize);
                                }
                                RawImage.rectTransform.sizeDelta = Vector2.Scale(size, Scale);
                            }
                            else
                            {
                                SetNativeSize(RawImage, Scale);
                            }
                        }
                        else
                        {
                            RawImage.rectTransform.sizeDelta = Vector2.Scale(CustomSize, Scale);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Scales the size uniformly so the texture covers the whole root canvas while keeping its
        /// aspect ratio. Example: a 1920x1080 canvas (ratio 1.78) and a 1000x1000 texture (ratio
        /// 1). The canvas is wider, so the factor is 1920/1000 = 1.92 and the result is 1920x1920,
        /// which overflows vertically.
        /// </summary>
        private Vector2 GetFillScreenSize(Vector2 size, Vector2 textureOriginalSize)
        {
            var ratio = textureOriginalSize.x / textureOriginalSize.y;

            var originSize = ((RectTransform)MonoSingleton<ScreenHelper>.Inst.RootCanvas.transform).sizeDelta;
            if (originSize.x / originSize.y > ratio)
            {
                size *= originSize.x / textureOriginalSize.x;
            }
            else
            {
                size *= originSize.y / textureOriginalSize.y;
            }

            return size;
        }
    }
}
