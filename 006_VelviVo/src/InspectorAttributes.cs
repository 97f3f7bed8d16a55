// Inspector display attributes the components carry (editor metadata in the original); they hold their arguments and nothing reads them at run time.
global using AttributeColor = ShowInInspector.AttributeColor;
using System;

/// <summary>Holds the colour names of ShowInInspectorAttribute (also reachable as plain AttributeColor).</summary>
public static class ShowInInspector
{
    public enum AttributeColor
    {
        Default, Blue, DarkYellow, Gold, Gray, Green, LightGreen, LightMagenta, Navy, Orange, Pink, Purple, Yellow,
    }
}

[AttributeUsage(AttributeTargets.All)]
public class ShowInInspectorAttribute : Attribute
{
    public string GroupName { get; }
    public AttributeColor Color { get; }
    public bool Editable { get; }

    public ShowInInspectorAttribute(AttributeColor color) : this("", color) { }
    public ShowInInspectorAttribute(string groupName = "", AttributeColor color = AttributeColor.Default, bool editable = false)
    {
        GroupName = groupName;
        Color = color;
        Editable = editable;
    }
}

public enum InspectorDiplayMode
{
    Default, Always, AlwaysEnabled, Disabled, EditorOnly, InEditMode, InspectorModeInPlayShow,
    PlayMode, PlayModeOnly, Playing, ReadOnly, Runtime, ShowEvenOnCSharp,
}

[AttributeUsage(AttributeTargets.Method)]
public class InspectorButtonAttribute : Attribute
{
    public InspectorDiplayMode Mode { get; }
    public string Label { get; }

    public InspectorButtonAttribute() : this(InspectorDiplayMode.Default, null) { }
    public InspectorButtonAttribute(string label) : this(InspectorDiplayMode.Default, label) { }
    public InspectorButtonAttribute(InspectorDiplayMode mode, string label = null)
    {
        Mode = mode;
        Label = label;
    }
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class InspectorReadOnlyAttribute : Attribute
{
    public InspectorDiplayMode Mode { get; }

    public InspectorReadOnlyAttribute(InspectorDiplayMode mode = InspectorDiplayMode.Default) { Mode = mode; }
}

/// <summary>Shows a slider from Min to Max that calls the named method when moved.</summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class ScaleAttribute : Attribute
{
    public string Method { get; }
    public float Min { get; }
    public float Max { get; }

    public ScaleAttribute(string method, float min, float max)
    {
        Method = method;
        Min = min;
        Max = max;
    }
}

/// <summary>Shows an int field as a layer picker.</summary>
[AttributeUsage(AttributeTargets.Field)]
public class LayerAttribute : Attribute
{
}

/// <summary>Keeps a member out of the script binding.</summary>
[AttributeUsage(AttributeTargets.All)]
public class NoToLuaAttribute : Attribute
{
}
