/*
 * Uses a numeric bound value as an index into ColorDatas and pushes the chosen entry into the
 * DirectionGradientColor on the same object. Out-of-range values are clamped to the first or last
 * entry.
 */
using System.Collections.Generic;
using UIBinding;
using UIEffect;
using UnityEngine;

namespace UIBindingExtend
{
    [RequireComponent(typeof(DirectionGradientColor))]
    public class IndexDirectionGradientColorBinding : NumericBinding
    {
        public List<DirectionGradientColorData> ColorDatas = new List<DirectionGradientColorData>();
        private DirectionGradientColor _gradientColor;
        private DirectionGradientColor GradientColor
        {
            get
            {
                if (_gradientColor == null)
                {
                    _gradientColor = GetComponent<DirectionGradientColor>();
                }
                return _gradientColor;
            }
        }

        protected override void ApplyNewValue(double val)
        {
            if (ColorDatas.Count > 0)
            {
                // The cast truncates toward zero, so 2.9 picks index 2. With three entries, -4
                // clamps to 0 and 7 clamps to 2. An empty list leaves the gradient unchanged.
                var idx = Mathf.Clamp((int) val, 0, ColorDatas.Count - 1);
                GradientColor.ColorData = ColorDatas[idx];
                GradientColor.SetDirty();
            }
        }
    }
}
