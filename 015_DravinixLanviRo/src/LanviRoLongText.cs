/*
 * Shows long text as one Text instance per line. SetText splits on "\n", dropping empty lines,
 * reuses instances from earlier calls and clones TextTemplate when more lines are needed. Leftover
 * instances are blanked rather than destroyed. Link clicks from clones that are link texts are
 * forwarded through OnHrefClick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dravinix.LanviRo
{
    public class LanviRoLongText : MonoBehaviour
    {
        public Text TextTemplate;
        private readonly List<Text> _texts = new List<Text>();

        public Action<string, string> OnHrefClick;

        public void SetText(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                content = string.Empty;
            }

            //Instantiate
            var contents = content.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            int i = 0;
            for (; i < contents.Length; i++)
            {
                var item = contents[i];
                if (_texts.Count <= i)
                {
                    var text = Instantiate(TextTemplate, transform);
                    if (text is LanviRoLinkImageText linkText)
                    {
                        linkText.onHrefClick.AddListener(HrefClick);
                    }
                    _texts.Add(text);
                }
                _texts[i].text = item;
            }
            
            for (; i < _texts.Count; i++)
            {
                // For example, setting three lines after five keeps all five instances and empties
                // the last two.
                _texts[i].text = string.Empty;
            }
        }

        private void HrefClick(string href, string text)
        {
            OnHrefClick?.Invoke(href, text);
        }
    }
}
