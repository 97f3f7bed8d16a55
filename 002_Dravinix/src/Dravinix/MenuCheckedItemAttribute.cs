/*
 * Defines an attribute that can be applied at most once to a method and is not inherited. It
 * carries a menu item name plus an optional default value, priority and persistence key.
 */
using System;
using UnityEngine;


namespace Dravinix
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    internal sealed class MenuCheckedItemAttribute : Attribute
    {
        public MenuCheckedItemAttribute(string menuItemName)
        {
            MenuItemName = menuItemName;

        }
        /// <summary>
        /// This can only be set through the constructor. The other three properties are optional
        /// named arguments.
        /// </summary>
        public string MenuItemName { get; private set; }
        public bool DefaultVal { get; set; }
        public int Priority { get; set; }
        public string PersistKey { get; set; }
    }
}
