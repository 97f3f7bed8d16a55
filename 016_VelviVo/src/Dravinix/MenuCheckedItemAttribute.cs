/*
 * Attribute for fields only, one per field and not inherited, carrying a menu item name given at
 * construction plus an optional default value, priority and persist key.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UGUIExtend;
using System;

namespace Dravinix
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    internal sealed class MenuCheckedItemAttribute : Attribute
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
