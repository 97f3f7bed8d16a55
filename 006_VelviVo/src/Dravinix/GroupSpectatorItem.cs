/*
 * Exposes a single bindable string, Avatar, on a list item; the getter and setter read and write a
 * UIBinding Property that holds the value.
 */
using UIBinding;

namespace Dravinix
{
    public class GroupSpectatorItem : ItemContext
    {
        private readonly Property<string> _privateAvatarProperty = new Property<string>();
        public string Avatar
        {
            get { return _privateAvatarProperty.GetValue(); }
            set { _privateAvatarProperty.SetValue(value); }
        }
    }
}
