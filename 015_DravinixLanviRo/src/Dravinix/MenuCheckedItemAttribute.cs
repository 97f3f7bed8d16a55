/*
 * Marks a single method with a menu item name plus an optional default value, priority and
 * persistence key; it can be applied only once per method and is not inherited by overrides.
 */
using System;

namespace Dravinix
{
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

        public string PersistKey { get; set; }
    }
}
