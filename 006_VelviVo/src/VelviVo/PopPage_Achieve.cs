/*
 * Declares the achievement name bound to the achievement pop-up. PopPage_Achieve.Animation writes
 * it from each dequeued entry before that entry's star animation plays.
 */
namespace VelviVo
{
    using UnityEngine;
    using UnityEngine.UI;
    using UIBinding;

    [EnumGenerator]
    [HideAttr("Achi")]
    [BindClass("PopPage_Achieve")]
    public partial class PopPage_Achieve : AbstractPage
    {
        public string Achi
        {
            get => _privateAchiProperty.GetValue();
            set => _privateAchiProperty.SetValue(value);
        }


        private readonly Property<string> _privateAchiProperty = new Property<string>();

    }
}
