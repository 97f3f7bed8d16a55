/*
 * Blocks repeat clicks by making the sibling Button non-interactable after each click and
 * re-enabling it ClickInterval seconds later through a delayed Invoke. Awake sets the Button's
 * disabled tint to white, so the button does not look greyed out while it is locked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dravinix.LanviRo
{
    /// <summary>
    /// 防止连续点击。写在 Button 上，则以此 Button 点击为基准
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class PreventContinuousClick : MonoBehaviour
    {
        private Button _button;

        /// <summary>
        /// The lock is in seconds; with zero or a negative value, Click does nothing and repeat
        /// clicks are allowed.
        /// </summary>
        [Header("点击间隔")] 
        public float ClickInterval = 0.5f;

        private void Awake()
        {
            if (_button == null)
            {
                _button = GetComponent<Button>();
            }

            if (_button != null)
            {
                _button.onClick.AddListener(Click);
                var colors = _button.colors;
                colors.disabledColor = Color.white;
                _button.colors = colors;
            }
        }

        private void Click()
        {
            if (ClickInterval > 0)
            {
                _button.interactable = false;
                // The method is called by its string name, so renaming ResetButton stops the
                // button from being re-enabled, and the compiler gives no error.
                Invoke("ResetButton", ClickInterval);
            }
        }

        private void ResetButton()
        {
            if (_button != null)
            {
                _button.interactable = true;
            }
        }
    }
}
