using UnityEngine;

namespace Dravinix {
    /// <summary>
    /// Menu attribute which also binds a boolean variable to your function's state
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    sealed class MenuCheckedItemAttribute : System.Attribute {
        /// <summary>
        /// Set only through the constructor, so every use of the attribute must give a menu path.
        /// </summary>
        public string MenuItemName { get; private set; }
        /// <summary>
        /// Optional named values; when omitted they keep the language defaults of false, 0 and
        /// null.
        /// </summary>
        public bool DefaultVal { get; set; }
        public int Priority { get; set; }
        public string PersistKey { get; set; }

        /// <summary>
        /// Binds a function as a menu item in the Unity Editor and binds a bool variable to its state
        /// </summary>
        /// <param name="menuItemName">The path, name and shortcuts for the menu item</param>
        public MenuCheckedItemAttribute( string menuItemName ) {
            MenuItemName = menuItemName;
        }
    }
}
