/*
 * Defines an attribute allowed once per field, not inherited. It carries a menu item name plus an
 * optional default value, priority and persist key, which are set as named arguments.
 */
namespace Dravinix
{
	using System;

	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	internal sealed class MenuCheckedItemAttribute : Attribute
	{
		public MenuCheckedItemAttribute(string menuItemName) {
			MenuItemName = menuItemName;
		}

		public string MenuItemName { get; private set; }

		public bool DefaultVal { get; set; }

		public int Priority { get; set; }

		public string PersistKey { get; set; }
	}

}
