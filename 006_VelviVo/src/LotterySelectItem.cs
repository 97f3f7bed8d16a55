/*
 * Holds the bindable state of one equipment entry in the lottery pop-up pages. The pages fill it
 * through the public setters and the UI reads it through the private Property fields. Each
 * UIProperty attribute names, via nameof, the public property its field backs.
 */
using Dravinix;
using UnityEngine;
using UnityEngine.UI;
using UIBinding;
using System.Collections.Generic;

namespace VelviVo
{
	public class LotterySelectItem : ItemContext
	{
		public bool SelectVisible
		{
			get { return _privateSelectVisibleProperty.GetValue(); }
			set { _privateSelectVisibleProperty.SetValue(value, false); }
		}

		public string EquipmentName
		{
			get { return _privateEquipmentNameProperty.GetValue(); }
			set { _privateEquipmentNameProperty.SetValue(value, false); }
		}

		public string EquipmentIcon
		{
			get { return _privateEquipmentIconProperty.GetValue(); }
			set { _privateEquipmentIconProperty.SetValue(value, false); }
		}

		public string Attr
		{
			get { return _privateAttrProperty.GetValue(); }
			set { _privateAttrProperty.SetValue(value, false); }
		}

		public string NatureIcon
		{
			get { return _privateNatureIconProperty.GetValue(); }
			set { _privateNatureIconProperty.SetValue(value, false); }
		}

		public bool WishEquipVisible
		{
			get { return _privateWishEquipVisibleProperty.GetValue(); }
			set { _privateWishEquipVisibleProperty.SetValue(value, false); }
		}

		/// <summary>
		/// Not UI-bound. PopPage_LotterySelect sets it from the first entry of a displayed
		/// equipment pair and later passes it to analytics when a wish is confirmed.
		/// </summary>
		public EquipmentRecordIndexDetail Detail { get; set; }

		/// <summary>
		/// The raw pair of equipment records the entry was built from; index 0 gives the low end of
		/// the attribute range and index 1 the high end.
		/// </summary>
		public List<string> ValueList { get; set; }

		[UIProperty(nameof(SelectVisible))]
		readonly Property<bool> _privateSelectVisibleProperty = new Property<bool>();

		[UIProperty(nameof(EquipmentName))]
		readonly Property<string> _privateEquipmentNameProperty = new Property<string>();

		[UIProperty(nameof(EquipmentIcon))]
		readonly Property<string> _privateEquipmentIconProperty = new Property<string>();

		[UIProperty(nameof(Attr))]
		readonly Property<string> _privateAttrProperty = new Property<string>();

		[UIProperty(nameof(NatureIcon))]
		readonly Property<string> _privateNatureIconProperty = new Property<string>();

		[UIProperty(nameof(WishEquipVisible))]
		readonly Property<bool> _privateWishEquipVisibleProperty = new Property<bool>();
	}
}
