/*
 * Marks a single method, not inherited, with a menu item name. Default value, priority and persist
 * key are optional named properties, and only the name is set by the constructor.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dravinix;

namespace Dravinix
{
    #region Base
    [System.AttributeUsageAttribute(System.AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    internal sealed class MenuCheckedItemAttribute : System.Attribute
    {
        public MenuCheckedItemAttribute(string menuItemName)
        {
            this.MenuItemName = menuItemName;
        }

        public string MenuItemName { get; private set; }
        public Boolean DefaultVal { get; set; }
        public Int32 Priority { get; set; }
        public String PersistKey { get; set; }
    }
    #endregion
}
