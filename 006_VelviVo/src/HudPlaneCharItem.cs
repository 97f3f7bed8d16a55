/*
 * Holds the HUD state of one plane character: an icon name, a float mask value, active and
 * affected flags and a meet count, each backed by its own typed binding property. The two public
 * fields carry the character and its property item as plain references.
 */
using Dravinix;
using UIBinding;

public class HudPlaneCharItem : ItemContext
{
    /// <summary>
    /// Plain fields, not binding properties, so assigning them goes through no Property setter.
    /// </summary>
    public PlaneCharPropertyItem PlaneCharPropertyItem;
    public PlaneCharacter PlaneCharacter;
    private readonly Property<string> _privateIconProperty = new Property<string>();
    public string Icon
    {
        get { return _privateIconProperty.GetValue(); }
        set { _privateIconProperty.SetValue(value); }
    }

    private readonly FloatProperty _privateMaskValueProperty = new FloatProperty();
    public float MaskValue
    {
        get { return _privateMaskValueProperty.GetValue(); }
        set { _privateMaskValueProperty.SetValue(value); }
    }

    private readonly BoolProperty _privateActiveProperty = new BoolProperty();
    public bool Active
    {
        get { return _privateActiveProperty.GetValue(); }
        set { _privateActiveProperty.SetValue(value); }
    }

    private readonly IntProperty _privateMeetCntProperty = new IntProperty();
    public int MeetCnt
    {
        get { return _privateMeetCntProperty.GetValue(); }
        set { _privateMeetCntProperty.SetValue(value); }
    }

    private readonly BoolProperty _privateAffectedProperty = new BoolProperty();
    public bool Affected
    {
        get { return _privateAffectedProperty.GetValue(); }
        set { _privateAffectedProperty.SetValue(value); }
    }
}
