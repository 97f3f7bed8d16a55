/*
 * Holds one bindable line of a help description list, filled by the static RefreshList.
 */
using System;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class SimpleHelpDesContext : ItemContext
    {
        private readonly Property<string> _privateDesProperty = new Property<string>();

        public string Des
        {
            get { return _privateDesProperty.GetValue(); }
            set { _privateDesProperty.SetValue(value); }
        }
        /// <summary>
        /// Splits the localized text for desKey on newlines and writes each piece to the item at
        /// its index, then removes items beyond that count. For example, "A\nB" fills two items.
        /// </summary>
        public static void RefreshList(Collection<SimpleHelpDesContext> collection, string desKey)
        {
            string [] desStrs = LanguageManager.GetValue(desKey).Split('\n');
            for (int i = 0; i < desStrs.Length; i++)
            {
                SimpleHelpDesContext item = UIBindingHelper.GetItem(i, collection);
                item.Des = desStrs[i];
            }
            PageHepler.RemoveMoreoutItem(desStrs.Length, collection);
        }
    }
}
