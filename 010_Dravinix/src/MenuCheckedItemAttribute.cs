using System;
using UnityEngine;

namespace Dravinix
{
	/// <summary>
	/// Marks a method as a checkable menu item, holding its menu item name, 
	/// default toggle state, priority and the key under which its state is persisted.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
	internal sealed class MenuCheckedItemAttribute : Attribute
	{
		public MenuCheckedItemAttribute(string menuItemName)
		{
			MenuItemName = menuItemName;
		}

		public string MenuItemName { get; private set; }

		public bool DefaultVal { get; set; }

		public int Priority { get; set; }

		/// <summary>
		/// Key under which the toggle state is stored; DefaultVal presumably applies when nothing
		/// is stored yet.
		/// </summary>
		public string PersistKey { get; set; }
	}
}
