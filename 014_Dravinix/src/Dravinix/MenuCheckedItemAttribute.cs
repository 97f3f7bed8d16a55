/*
 * Marks a single field, not inherited by subclasses, with a menu item name plus optional default
 * value, priority and persistence key.
 */
using UnityEngine;
using System;

namespace Dravinix
{
	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	internal sealed class MenuCheckedItemAttribute : System.Attribute
	{
		public MenuCheckedItemAttribute(string menuItemName)
		{
			this.MenuItemName = menuItemName;
		}
		public string MenuItemName { get; private set; }
		public bool DefaultVal { get; set; }
		public int Priority { get; set; }
		public string PersistKey { get; set; }
	}
}
