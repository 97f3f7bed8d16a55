/*
 * Declares an attribute for methods only, at most one per method and not inherited, carrying a
 * menu item name fixed at construction plus settable default value, priority and persist key.
 */
using System;
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 菜单选项属性.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    internal sealed class MenuCheckedItemAttribute : Attribute
    {
        public string MenuItemName { get; private set; }
        public bool DefaultVal { get; set; }
        
        public int Priority { get; set; }
        
        public string PersistKey { get; set; }

        public MenuCheckedItemAttribute(string menuItemName)
        {
            MenuItemName = menuItemName;
        }
    }
}
