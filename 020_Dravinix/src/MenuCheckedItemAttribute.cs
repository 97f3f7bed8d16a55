/*
 * Marks a method, at most once and not inherited, with the menu item name set at construction,
 * plus a settable default value, priority and persist key.
 */
using System;

namespace Dravinix {
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    internal sealed class MenuCheckedItemAttribute: Attribute
    {
        public MenuCheckedItemAttribute(string menuItemName)
        {
            MenuItemName = menuItemName;
        }

        public string MenuItemName
        {
            get; private set;
        }

        public bool DefaultVal { get; set; }
        public int Priority { get; set; }
        public string PersistKey { get; set; }
    }
}
