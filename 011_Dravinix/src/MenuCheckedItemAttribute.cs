/*
 * Attribute that tags one method (once at most, not inherited) with a menu item name, plus
 * optional default value, priority and persist key set as named arguments.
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
