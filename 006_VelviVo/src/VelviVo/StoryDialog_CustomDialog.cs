/*
 * Tab page for custom story dialogs. ShowDialog writes the text into a UIBinding property;
 * StoryDialog_UGUI calls it when a dialog line names a custom page.
 */
namespace VelviVo
{
    using UnityEngine;
    using UnityEngine.UI;

    public class StoryDialog_CustomDialog : AbstractPage
    {
        private readonly UIBinding.Property<string> _privateTextProperty = new UIBinding.Property<string>();

        public string Text
        {
            get => _privateTextProperty.GetValue();
            set => _privateTextProperty.SetValue(value);
        }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
        }

        public void ShowDialog(string text)
        {
            Text = text;
        }
    }
}
