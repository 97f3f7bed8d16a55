/*
 * A Dropdown whose items each show two texts, a subtitle and a title. The base options hold only
 * the subtitle, and the parallel CustomOptionDatas list holds both texts at the same index. A
 * counter maps each created item to its entry, and the selected subtitle is read back through
 * value.
 */
using System.Collections.Generic;
using UnityEngine.UI;

namespace Dravinix.LanviRo
{
    public class CustomDropDown : Dropdown
    {
        public readonly List<CustomOptionData> CustomOptionDatas = new List<CustomOptionData>();

        private int _createItemCount;

        /// <summary>
        /// This relies on the base class creating items in option order and for every option. The
        /// counter wraps to 0 after the last one, so the next opening of the list starts again at
        /// the first entry.
        /// </summary>
        protected override DropdownItem CreateItem(DropdownItem itemTemplate)
        {
            DropdownItem item = base.CreateItem(itemTemplate);
            if (item)
            {
                // The first Text under the item's toggle receives the subtitle and the second the
                // title. Items with fewer than two texts keep the base text, but the counter still
                // advances.
                var texts = item.GetComponentInChildren<Toggle>().GetComponentsInChildren<Text>();
                if (texts.Length > 1)
                {
                    texts[0].text = CustomOptionDatas[_createItemCount].subTitle;
                    texts[1].text = CustomOptionDatas[_createItemCount].Title;
                }
            }

            _createItemCount++;
            if (CustomOptionDatas.Count == _createItemCount)
            {
                _createItemCount = 0;
            }

            return item;
        }

        public void AddCustomOption(string title, string subTitle)
        {
            OptionData optionData = new OptionData(subTitle);
            options.Add(optionData);
            CustomOptionDatas.Add(new CustomOptionData()
            {
                Title = title,
                subTitle = subTitle,
            });
        }

        public void SetSelectedOption(string title,string subTitle)
        {
            // Matches on subtitle only, and the title argument is unused. With duplicates the
            // first match wins. With no match the current value stays unchanged.
            int index = CustomOptionDatas.FindIndex(o => o.subTitle == subTitle);
            if (index >= 0)
            {
                value = index;
                return;
            }
        }

        /// <summary>
        /// This hides the non-virtual base ClearOptions, so a call made through a plain Dropdown
        /// reference reaches only the base version and leaves CustomOptionDatas and the counter
        /// unchanged.
        /// </summary>
        public void ClearOptions()
        {
            base.ClearOptions();
            CustomOptionDatas.Clear();
            _createItemCount = 0;
        }

        public string GetSelectedOption()
        {
            // Throws when the list is empty or when value is out of range.
            return CustomOptionDatas[value].subTitle;
        }
    }
    
    public class CustomOptionData
    {
        public string Title;
        public string subTitle;
    }
}
