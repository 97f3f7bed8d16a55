/*
 * Holds the bindable fields of one voucher row, which PopPage_VoucherOpen fills for each discount
 * in the active period. Index is the row's position in the list. Content carries two requirement
 * lines separated by a newline.
 */
using UnityEngine;
using System;
using VelviVo;
using Messegers;

namespace VelviVo
{
    public class VoucherItem : UIBinding.ItemContext
    {
        /// <summary>
        /// Equal to the row's position in ItemList.
        /// </summary>
        private readonly UIBinding.Property<int> _privateIndexProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        /// <summary>
        /// Localized from the "VoucherNumber" key with the discount value.
        /// </summary>
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateContentProperty = new UIBinding.Property<string>();

        public int Index
        {
            get { return _privateIndexProperty.GetValue(); }
            set { _privateIndexProperty.SetValue(value, false); }
        }
        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value, false); }
        }
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }
        public string Content
        {
            get { return _privateContentProperty.GetValue(); }
            set { _privateContentProperty.SetValue(value, false); }
        }

        /// <summary>
        /// 用于Item复用data
        /// </summary>
        public void SetData()
        {
        }
    }
}
