/*
 * Declares a chain of binding models for pop-up menus with one, two or three buttons, each level
 * adding one button text property to the one it inherits. The base holds an index and empty click
 * handlers, so a derived model overrides only the clicks it needs.
 */
using System;
using Messengers = global::Messenger;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    /// <summary>
    /// Backing property fields are public readonly here, unlike the private ones on the pages, so
    /// code outside the model can reach the property objects directly.
    /// </summary>
    public class PopPageModel1 : AbstractModel
    {
        public readonly IntProperty _privateIndexProperty = new IntProperty();
        public int Index
        {
            get { return _privateIndexProperty.GetValue(); }
            set { _privateIndexProperty.SetValue(value, false); }
        }
        public readonly Property<string> _privateButton1TextProperty = new Property<string>();
        public string Button1Text
        {
            get { return _privateButton1TextProperty.GetValue(); }
            set { _privateButton1TextProperty.SetValue(value, false); }
        }
        public PopPageModel1(AbstractPage basePage) : base(basePage)
        {
        }
        /// <summary>
        /// Receives click arguments as params object[]; the base does nothing with them, so each
        /// override decides how to read them.
        /// </summary>
        public virtual void ClickButton(params object[] index)
        {
        }
        public virtual void ClickBack()
        {
        }
    }

    public class PopPageModel2 : PopPageModel1
    {
        public readonly Property<string> _privateButton2TextProperty = new Property<string>();
        public string Button2Text
        {
            get { return _privateButton2TextProperty.GetValue(); }
            set { _privateButton2TextProperty.SetValue(value, false); }
        }
        public PopPageModel2(AbstractPage basePage) : base(basePage)
        {
        }
    }

    /// <summary>
    /// Three-button model; it carries Button1Text, Button2Text and Button3Text through inheritance.
    /// </summary>
    public class PopPageModel3 : PopPageModel2
    {
        public readonly Property<string> _privateButton3TextProperty = new Property<string>();
        public string Button3Text
        {
            get { return _privateButton3TextProperty.GetValue(); }
            set { _privateButton3TextProperty.SetValue(value, false); }
        }
        public PopPageModel3(AbstractPage basePage) : base(basePage)
        {
        }
    }


}
