/*
 * Shows a title and a long message taken from the "title" and "content" page parameters on each
 * bring-in. If either key is missing it hides itself instead. On dismiss it removes those keys
 * again.
 */
using System;
using UIBinding;

namespace VelviVo
{
    /// <summary>
    /// 键值对应
    /// title ： Str
    /// content : Str
    /// </summary>
    public class PopPage_LongInfo : AbstractPage
    {
        #region Bindings
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        public string Message
        {
            get => _privateMessageProperty.GetValue();
            set => _privateMessageProperty.SetValue(value);
        }
        #endregion

        #region privateProperty
        private UIBinding.Property<string> _privateTitleProperty = new Property<string>();
        private UIBinding.Property<string> _privateMessageProperty = new Property<string>();
        #endregion
        
        private void Refresh()
        {
            // Both keys are required; without them a warning is logged and the page hides itself
            // without setting any text.
            if(Param.Count <= 0 || !Param.ContainsKey("title") || !Param.ContainsKey("content"))
            {
                UnityEngine.Debug.LogWarning("请提供页面参数，至少包含key为\"title\"的标题和key为\"content\"的内容!");
                Hide(false);
                return;
            }
            Title = Dravinix.LocalizeUtils.ToTitleUpper(Param["title"].ToString());
            Message = Param["content"].ToString();
        }

        public override void OnBringIn()
        {
            Refresh();
        }

        public override void OnCreate() { }

        /// <summary>
        /// The keys are removed after the base dismiss so the next caller has to supply fresh
        /// values; "tip" is removed as well.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            if (Param.ContainsKey("title"))
            {
                Param.Remove("title");
            }
            if(Param.ContainsKey("content"))
            {
                Param.Remove("content");
            }
            if(Param.ContainsKey("tip"))
            {
                Param.Remove("tip");
            }
        }
    }
}
