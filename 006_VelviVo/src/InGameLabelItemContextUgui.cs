/*
 * Backs InGameLabelItem with bindable values: hint, sub-hint, boss talk, visibility, alpha and a
 * colour. Each public property reads and writes a private typed UIBinding property. The label's
 * coroutines set Alpha on every frame of a fade and set the other values when an animation starts.
 */
using UIBinding;
using UnityEngine;

public class InGameLabelItemContextUgui : Context, IInGameLabelItemContext
{
    private readonly Property<string> _privateHintProperty = new Property<string>();
    public string Hint
    {
        get { return _privateHintProperty.GetValue(); }
        set { _privateHintProperty.SetValue(value); }
    }

    /// <summary>
    /// Set true when ShowText begins and false once its fade-out ends.
    /// </summary>
    private readonly BoolProperty _privateVisableHintProperty = new BoolProperty();
    public bool VisableHint
    {
        get { return _privateVisableHintProperty.GetValue(); }
        set { _privateVisableHintProperty.SetValue(value); }
    }

    private readonly FloatProperty _privateAlphaProperty = new FloatProperty();
    public float Alpha
    {
        get { return _privateAlphaProperty.GetValue(); }
        set { _privateAlphaProperty.SetValue(value); }
    }

    /// <summary>
    /// InGameLabelItem always sets this to an empty string.
    /// </summary>
    private readonly Property<string> _privateBossTalkProperty = new Property<string>();
    public string BossTalk
    {
        get { return _privateBossTalkProperty.GetValue(); }
        set { _privateBossTalkProperty.SetValue(value); }
    }

    private readonly Property<string> _privateSubHintProperty = new Property<string>();
    public string SubHint
    {
        get { return _privateSubHintProperty.GetValue(); }
        set { _privateSubHintProperty.SetValue(value); }
    }

    private readonly ColorProperty _privateColorAlpha = new ColorProperty();
    public Color ColorAlpha
    {
        get { return _privateColorAlpha.GetValue(); }
        set { _privateColorAlpha.SetValue(value); }
    }
}
