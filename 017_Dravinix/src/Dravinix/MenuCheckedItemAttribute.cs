/*
 * Attribute that marks at most one per property, non-inherited, with a menu item name fixed at
 * construction, plus an optional default value, priority and persist key set by name.
 */
using System;

namespace Dravinix {

	[AttributeUsage (AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	internal sealed class MenuCheckedItemAttribute : Attribute {

		public MenuCheckedItemAttribute (string menuItemName) {
			MenuItemName = menuItemName;
		}

		public string MenuItemName { get; private set; }

		public bool DefaultVal { get; set; }

		public int Priority { get; set; }

		public string PersistKey { get; set; }
	}
}
