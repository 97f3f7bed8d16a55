/*
 * Turns the tween animation of the CustomButton on this object on or off to follow a bound
 * boolean.
 */
using CustomUI;
using UIBinding;
using UnityEngine;

namespace UIBindingExtend
{
    // 动态刷新CustomBtn是否使用Tween动画
    [RequireComponent(typeof(CustomButton))]
    public class ActiveCustomButtonTweenBinding : BooleanBinding
    {
        private CustomButton _button;

        private CustomButton Button
        {
            get
            {
                // Unity's null check also treats a destroyed button as null, so a destroyed button
                // is looked up again.
                if (_button == null)
                {
                    _button = GetComponent<CustomButton>();
                }

                return _button;
            }
        }

        protected override void ApplyNewValue(bool newValue)
        {
            if (Button)
            {
                Button.hasTween = newValue;
            }
        }
    }
}
