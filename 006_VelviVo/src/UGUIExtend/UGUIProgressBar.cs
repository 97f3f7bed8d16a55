/*
 * Shows a 0–1 value on a UI Image. A Filled image shows it through fillAmount. Any other image is
 * resized along one axis relative to a full size captured in the editor from its sizeDelta. The
 * same file also defines a binding that writes one element of a bound object array into a Text.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

namespace UGUIExtend
{
    public class ProgressBar: MonoBehaviour
    {
        public Image Image;

        /// <summary>
        /// Full-size reference, captured in OnValidate only for non-Filled images. If it is never
        /// captured it stays zero, and resizing collapses the chosen axis to zero.
        /// </summary>
        public Vector2 Size = Vector2.zero;

        public Direction Direction; 
        
        private void Reset()
        {
            OnValidate();
        }

        private void OnValidate()
        {
            if (Image == null)
            {
                Image = GetComponent<Image>();
            }

            if (Image != null && Image.type != Image.Type.Filled)
            {
                Size = Image.rectTransform.sizeDelta;
            }
        }

        private void Awake()
        {
            if (Image == null)
            {
                Image = GetComponent<Image>();
            }
        }

        /// <summary>
        /// Starts at 1, so a first assignment of 1 matches it and returns without touching the
        /// image.
        /// </summary>
        protected float ProtectedValue = 1f;

        public virtual float Value
        {
            get => ProtectedValue;

            set
            {
                // Clamped before the comparison, so 1.5 and 1 count as the same value.
                value = Mathf.Clamp01(value);
                
                if (Mathf.Approximately(ProtectedValue, value))
                    return;

                ProtectedValue = value;
                if (Image != null)
                {
                    if (Image.type == Image.Type.Filled)
                    {
                        Image.fillAmount = ProtectedValue;
                    }
                    else
                    {
                        // The other axis keeps its full size. Example: Size (200,20), Horizontal,
                        // value 0.25 gives sizeDelta (50,20).
                        var size = Size;
                        if (Direction == Direction.Horizontal)
                        {
                            size.x = Size.x * ProtectedValue;
                        }
                        else
                        {
                            size.y = Size.y * ProtectedValue;
                        }

                        Image.rectTransform.sizeDelta = size;
                    }
                }
            }
        }
    }
}

namespace UGUIExtend
{
    public class UGUITextArrBinding: GenericBinding<object[]>
    {
        public Text label;

        public int index;

        protected override void OnValidate()
        {
            if (label == null)
            {
                label = GetComponent<Text>();
            }
        }

        protected override void ApplyNewValue(object[] val)
        {
            // Indexes at or past the array length leave the label unchanged.
            if (label != null && val != null && val.Length>index)
            {
                label.text = val[index].ToString(); ;
            }
        }
    }
}
