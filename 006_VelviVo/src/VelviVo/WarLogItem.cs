/*
 * Binds one war log row: a date header and a nested list of WarLogSubItem entries shown under it.
 */
using UnityEngine;
using VelviVo;
using Messegers;
using Dravinix;

namespace VelviVo
{
    public class WarLogItem : UIBinding.ItemContext
    {
        private readonly UIBinding.Property<string> _privateDateProperty = new UIBinding.Property<string>();
        /// <summary>
        /// The nested rows shown under this row's Date. The list is exposed read-only.
        /// </summary>
        private readonly UIBinding.Collection<WarLogSubItem> _privateSubList = new UIBinding.Collection<WarLogSubItem>();

        public string Date
        {
            get { return _privateDateProperty.GetValue(); }
            set { _privateDateProperty.SetValue(value, false); }
        }
        public UIBinding.Collection<WarLogSubItem> SubList
        {
            get { return _privateSubList; }
        }
    }
}
