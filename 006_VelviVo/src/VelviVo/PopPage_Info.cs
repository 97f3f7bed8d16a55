/*
 * Shows an explanation popup from one of two sources. With a tipsKey, RuleTipsFactory fills the
 * flat RuleList. Otherwise dataArr holds alternating title keys and bodies, and each pair becomes
 * a RuleItem section with its own tip rows. Each bring-in first destroys the prefab instances made
 * by the previous one, then reuses rows and trims extras, so the page can be reopened with
 * different data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;
using UIBinding;

namespace VelviVo
{
    public class RuleItem : ItemContext
    {
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        public readonly Property<string> _privateTitleProperty = new();
        public Collection<RuleTips> RuleList { get; } = new Collection<RuleTips>();
    }
    public class PopPage_Info : AbstractPage
    {
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        public string EmptyTip
        {
            get => _privateEmptyTipProperty.GetValue();
            set => _privateEmptyTipProperty.SetValue(value);
        }
        public bool IsEmpty
        {
            get => _privateIsEmptyProperty.GetValue();
            set => _privateIsEmptyProperty.SetValue(value);
        }
        public readonly Property<string> _privateTitleProperty = new();
        public readonly Property<string> _privateEmptyTipProperty = new();
        public readonly BoolProperty _privateIsEmptyProperty = new();
        public Collection<RuleTips> RuleList { get; } = new Collection<RuleTips>();
        public Collection<RuleItem> RuleItemList { get; } = new Collection<RuleItem>();
        public RectTransform content;
        public readonly List<GameObject> _gameObjects = new();

        public override void OnCreate() { }

        public override void OnBringIn()
        {
            // The title defaults to the localized "Explanation" and is always passed through
            // ToTitleUpper.
            Title = Param.TryPopGet("title", LanguageManager.GetValue("Explanation")).ToTitleUpper();
            string tipsKey = Param.TryPopGet("tipsKey", string.Empty);
            EmptyTip = Param.TryPopGet("emptyTip", string.Empty);
            var dataArr = Param.TryPopGet("dataArr", Array.Empty<object>());
            // The empty tip applies only when there is neither section data nor a tipsKey.
            IsEmpty = dataArr.Length == 0 && string.IsNullOrEmpty(tipsKey);
            foreach (var go in _gameObjects)
            {
                Destroy(go);
            }
            _gameObjects.Clear();
            
            if (string.IsNullOrEmpty(tipsKey))
            {
                    
                // Clears the flat list so that only the sections show in this mode.
                PageHepler.RemoveMoreoutItem(0, RuleList);
                // Even entries are title keys and odd entries are bodies. With 5 entries there are
                // 3 sections, and the last has no body; (5 + 1) / 2 = 3 keeps exactly those
                // sections.
                for (int i = 0; i < dataArr.Length; i += 2)
                {
                    var item = UIBindingHelper.GetItem<RuleItem>(i / 2, RuleItemList);
                    item.Title = LanguageManager.GetValue((string)dataArr[i]);
                    string[] tips = null;
                    if (i + 1 < dataArr.Length)
                    {
                        var val = dataArr[i + 1];
                        // A string array is localized entry by entry. A single string is
                        // localized, then split on newlines. A (prefab path, setup) tuple is
                        // instantiated under content, handed to its callback and tracked for later
                        // destruction, and it adds no tip rows.
                        if (val is string[] sArr)
                        {
                            tips = sArr.Select(str => LanguageManager.GetValue(str)).ToArray();
                        }
                        else if (val is string str)
                        {
                            tips = LanguageManager.GetValue(str).Split('\n');
                        }
                        else if (val is ValueTuple<string, Action<MonoBehaviourContext>> valTuple)
                        {
                            var go = Instantiate(Loader.UIPrefabLoader(valTuple.Item1), content);
                            var comp = go.GetComponent<MonoBehaviourContext>();
                            valTuple.Item2(comp);
                            _gameObjects.Add(go);
                        }
                    }
                    
                    int count = tips != null ? tips.Length : 0;
                    for (int j = 0; j < count; j++)
                    {
                        var rule = UIBindingHelper.GetItem<RuleTips>(j, item.RuleList);
                        rule.Tips = tips[j];
                    }

                    PageHepler.RemoveMoreoutItem(count, item.RuleList);
                }

                PageHepler.RemoveMoreoutItem((dataArr.Length + 1) / 2, RuleItemList);   
            }
            else
            {
                // In tipsKey mode the sections are cleared and only the factory-filled rules
                // remain.
                PageHepler.RemoveMoreoutItem(0, RuleItemList);
                RuleTipsFactory.InitRules(RuleList, tipsKey);
            }
        }
    }
}
