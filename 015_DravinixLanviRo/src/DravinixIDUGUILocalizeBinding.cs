/*
 * Localizes a UI Text once, in Awake. The Format string is scanned for $key$ placeholders, and
 * each key is replaced by LanguageMgr.GetValue. The result goes to the Text component that
 * OnValidate caches in Label. A "$$" pair yields a literal dollar sign.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Dravinix.LanviRo
{
    /// <summary>
    /// 由于加载后需要做多语言转化  这里把转化逻辑放到了 Awake
    /// pre_internal-common-ui-prefab中也用到了这个脚本
    /// 不到迫不得已请勿修改次脚本代码
    /// </summary>
    internal class DravinixIDUGUILocalizeBinding : MonoBehaviour
    {
        [HideInInspector]
        public Text Label;

        public string Format = "";

        private void OnValidate()
        {
            // OnValidate runs in the editor, so Label is saved with the object rather than looked
            // up at runtime.
            Label = gameObject.GetComponent<Text>();
        }

        private void Awake()
        {
            string localizeStr = LocalizeFormat(Format);
            ApplyValue(localizeStr);
        }

        private void ApplyValue(string newValue)
        {
            if (Label != null)
            {
                Label.text = newValue;
                return;
            }

            Debug.LogError("Label Is Null", gameObject);
        }

        private static string LocalizeFormat(string text)
        {
            StringBuilder builder = new StringBuilder();
            int pos = 0;
            while (true)
            {
                int posStart = text.IndexOf('$', pos);
                if (posStart < 0)
                {
                    builder.Append(text.Substring(pos));
                    break;
                }

                if (posStart > pos)
                {
                    builder.Append(text.Substring(pos, posStart - pos));
                    pos = posStart;
                }

                int posEnd = text.IndexOf('$', pos + 1);
                // If a '$' has no closing partner, the loop stops and everything from that '$'
                // onward is dropped: "a$b" gives "a".
                if (posEnd < 0)
                    break;
                if (posEnd == posStart + 1)
                {
                    builder.Append('$');
                }
                else
                {
                    // Example: "Hi $name$!" gives "Hi " + GetValue("name") + "!".
                    string key = text.Substring(posStart + 1, posEnd - posStart - 1);
                    string value = LanguageMgr.GetValue(key);
                    builder.Append(value);
                }

                pos = posEnd + 1;
            }

            return builder.ToString();
        }
    }
}
