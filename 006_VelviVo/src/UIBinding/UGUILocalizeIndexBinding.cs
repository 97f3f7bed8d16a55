/*
 * Shows one of several preset strings in a Text, chosen by the bound property's value used as an
 * index into Formats. The chosen string is localized and then passed through Modifier before it is
 * displayed. Out-of-range indexes are logged in red and leave the label unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.CommonExtend;

namespace UIBinding
{
    public class UGUILocalizeIndexBinding : SingleBinding
    {
        private Property _property;
        public Text Label;
        public string[] Formats;
        public Modifier Modifier;


        protected void SetValue(string newValue)
        {
            // IgnoreChanges is raised around the write, so the change it triggers is skipped by
            // OnChange unless that call is forced.
            IgnoreChanges = true;
            base.SetTextValue(_property, newValue);
            IgnoreChanges = false;
        }

        protected override void OnValidate()
        {
            if (!string.IsNullOrEmpty(Path))
            {
                Path = Path.Trim();
                int split = Path.IndexOf('.');
                if (split < 0)
                {
                    // A path without a dot is turned into a private property name: "Stock" becomes
                    // "_privateStockProperty".
                    this.ProcessedPath = string.Format("_private{0}Property", Path);
                }
            }

            if (Label == null)
            {
                Label = GetComponent<Text>();
            }
        }

        public override void OnChange(bool forceChange)
        {
            if (IgnoreChanges && !forceChange)
            {
                return;
            }
            // The property text must be an integer string; Convert.ToInt32 throws FormatException
            // otherwise.
            int index = Convert.ToInt32(GetTextValue(_property));
            if (index < 0 || index >= Formats.Length)
            {
                Debug.Log($"<color=#FF0000>index:{index} 超出了预设值长度 length:{Formats.Length}</color>",this);
                return;
            }
            var format = Formats[index];
            // Localizes first, then applies the Modifier to the localized text.
            var localizeText = TextBinding.LocalizeFormat(format, TextBinding.I18NModifier);
            var modifierText = TextBinding.ModifierText(Modifier, localizeText);
            this.ApplyNewValue(modifierText);
        }

        private void ApplyNewValue(string newValue)
        {
            if (Label != null)
            {
                Label.text = newValue;
            }
        }
    }
}
