/*
 * Copies a bound Vector2 into the spacing of the GridLayoutGroup on this object. RequireComponent
 * keeps the group present, and the getter fetches it once and caches it.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 使用举例
///     创建GridLayoutGroupSpacingBinding组件
///     并且绑定Vector2类型属性
/// </summary>
namespace UIBindingExtend
{
    [RequireComponent(typeof(GridLayoutGroup))]
    public class GridLayoutGroupSpacingBinding : Vector2Binding
    {
        private GridLayoutGroup _layout;

        private GridLayoutGroup Layout
        {
            get
            {
                if (_layout == null)
                {
                    _layout = GetComponent<GridLayoutGroup>();
                }

                return _layout;
            }
        }

        protected override void ApplyNewValue(Vector2 newValue)
        {
            if (Layout)
            {
                // x sets the horizontal gap and y the vertical gap between cells.
                Layout.spacing = newValue;
            }
        }
    }
}
