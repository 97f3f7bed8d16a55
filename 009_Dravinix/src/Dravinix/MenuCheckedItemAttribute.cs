/*
 * Attribute allowed once per field, not inherited, carrying a menu item name plus optional default
 * value, priority and persistence key; the code here never reads it.
 */
using System;

namespace Dravinix
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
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
