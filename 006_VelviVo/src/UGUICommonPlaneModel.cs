/*
 * Bindable item model for one plane entry in a list. It holds four strings: info, icon, short name
 * and full name. Each property reads and writes its own UI Property<string>. Person_Plane.Refresh
 * sets all four: the icon to the raw plane name, the info to the category and nature, and the
 * names to localized strings.
 */
using UIBinding;
using UnityEngine;

public class UGUICommonPlaneModel : ItemContext
{
    private readonly Property<string> _privatePlaneInfoProperty = new Property<string>();


    public string PlaneInfo
    {
        get
        {
            return _privatePlaneInfoProperty.GetValue();
        }
        set
        {
            // Holds the category and the localized nature, joined by two spaces.
            _privatePlaneInfoProperty.SetValue(value, false);
        }
    }

    private readonly Property<string> _privatePlaneIconProperty = new Property<string>();


    public string PlaneIcon
    {
        get
        {
            return _privatePlaneIconProperty.GetValue();
        }
        set
        {
            // Holds the plane's raw name as set by Person_Plane, not a localized text.
            _privatePlaneIconProperty.SetValue(value, false);
        }
    }

    private readonly Property<string> _privatePlaneShortNameProperty = new Property<string>();


    public string PlaneShortName
    {
        get
        {
            return _privatePlaneShortNameProperty.GetValue();
        }
        set
        {
            _privatePlaneShortNameProperty.SetValue(value, false);
        }
    }

    private readonly Property<string> _privatePlaneNameProperty = new Property<string>();


    public string PlaneName
    {
        get
        {
            return _privatePlaneNameProperty.GetValue();
        }
        set
        {
            _privatePlaneNameProperty.SetValue(value, false);
        }
    }
}
