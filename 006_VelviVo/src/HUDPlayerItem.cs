/*
 * Exposes a player's avatar and alias as string values, and each public property reads and writes
 * through its own private UIBinding Property.
 */
using UIBinding;

public class HUDPlayerItem : ItemContext
{
    private readonly Property<string> _privateAvatarProperty = new Property<string>();
    public string Avatar
    {
        get { return _privateAvatarProperty.GetValue(); }
        set { _privateAvatarProperty.SetValue(value); }
    }
    private readonly Property<string> _privateAliasProperty = new Property<string>();
    public string Alias
    {
        get { return _privateAliasProperty.GetValue(); }
        set { _privateAliasProperty.SetValue(value); }
    }
}
