using System;

namespace Dravinix
{
    /// <summary>
    /// Define a checkable MenuItem with a given menuItemName and priority.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    internal sealed class MenuCheckedItemAttribute : Attribute
    {
        /// <summary>
        /// The name is stored as given, with no checks on it.
        /// </summary>
        public MenuCheckedItemAttribute(string menuItemName)
        {
            MenuItemName = menuItemName;
        }

        /// <summary>
        /// The menu item name with optional shortcut
        /// </summary>
        public string MenuItemName { get; private set; }

        /// <summary>
        /// The initial checked value of the menu item
        /// </summary>
        public bool DefaultVal { get; set; }

        /// <summary>
        /// The priority where the menu item should be placed (smaller priority means closer to the top)
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// The unique key under which the checked value is persisted
        /// </summary>
        public string PersistKey { get; set; }
    }
}
