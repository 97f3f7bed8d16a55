/*
 * Snaps a whole-number slider to multiples of WholeNumberStep: every value set goes through
 * ClampValue before the base Slider stores it, and changing the step reapplies the rule to the
 * current value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CustomUI
{
    public class CustomSlider : Slider
    {
        [SerializeField]
        private int m_WholeNumberStep = 0;

        public int WholeNumberStep
        {
            get
            {
                return m_WholeNumberStep;
            }

            set
            {
                // Re-snaps the current value without firing onValueChanged.
                m_WholeNumberStep = value;
                Set(m_Value, false);
            }
        }

        protected override void Set(float input, bool sendCallback)
        {
            float newValue = ClampValue(input);
            base.Set(newValue, sendCallback);
        }

        private float ClampValue(float input)
        {
            float newValue = input;

            if (wholeNumbers)
            {
                // Fractions are rounded first; with a step of 0 or 1 this is all the snapping
                // done.
                newValue = Mathf.Round(newValue);

                if (m_WholeNumberStep > 1)
                {
                    var left = newValue % m_WholeNumberStep;

                    // The cut-off is half the step: with step 10, 47 becomes 50 and
                    // 43 becomes 40. Negative values keep a negative remainder and stay unsnapped.
                    if (left >= m_WholeNumberStep / 2f)
                    {
                        newValue = ((int)newValue / m_WholeNumberStep + 1) * m_WholeNumberStep;
                    }
                    else if (left > 0)
                    {
                        newValue = (int)newValue / m_WholeNumberStep * m_WholeNumberStep;
                    }
                }
            }

            // The final clamp can undo a snap: with maxValue 95 and step 10, 96 snaps to 100 and
            // is clamped back to 95.
            return Mathf.Clamp(newValue, minValue, maxValue);
        }
    }
}
