/*
 * Declares an attribute for fields only, at most one per field and not inherited, carrying a menu
 * item name plus optional default value, priority and persist key.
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

        /// <summary>
        /// Set only through the constructor, so it stays fixed once the attribute is built.
        /// </summary>
        public string MenuItemName { get; private set; }

        public bool DefaultVal { get; set; }

        public int Priority { get; set; }

        public string PersistKey { get; set; }
    }
}
