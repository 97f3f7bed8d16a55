/*
 * A tip popup that sets its bound Title once, at creation, to the localized "Tip" string in title
 * case; bringing the popup in changes nothing.
 */
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// 推送飞机提示页面
    /// </summary>
    public class PopPage_PushPlaneTipPage : AbstractPage
    {
        private readonly UIBinding.Property<string>
            _privateTitleProperty = new UIBinding.Property<string>();

        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("Tip"));
        }

        public override void OnBringIn()
        {
        }
    }
}
