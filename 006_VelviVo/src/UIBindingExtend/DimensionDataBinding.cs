/*
 * Passes a bound float array to the DimensionImage on this object through SetPercents.
 */
using CustomUI;
using UIBinding;

/// <summary>
/// 使用举例
///     创建DimensionImage组件
///     并且绑定float[]类型属性
/// </summary>
namespace UIBindingExtend
{
    public class DimensionDataBinding : GenericBinding<float[]>
    {
        public DimensionImage image;

        protected override void OnValidate()
        {
            // Always fetched again, replacing any reference set by hand.
            image = GetComponent<DimensionImage>();
            base.OnValidate();
        }

        protected override void ApplyNewValue(float[] percents)
        {
            image.SetPercents(percents);
        }
    }
}
