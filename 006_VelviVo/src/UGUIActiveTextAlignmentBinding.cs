/*
 * Switches a UI Text's alignment between ActiveAlignment and InactiveAlignment from a bound
 * boolean. Awake fills text from the same GameObject when it is empty, and ApplyNewValue expects
 * it to be set.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

public class UGUIActiveTextAlignmentBinding : BooleanBinding
{
    public UnityEngine.TextAnchor ActiveAlignment;
    public UnityEngine.TextAnchor InactiveAlignment;
    public Text text;

    public override void Awake()
    {
        base.Awake();
        OnValidate();
    }

    protected override void OnValidate()
    {
        base.OnValidate();
        if (text == null)
        {
            text = GetComponent<Text>();
        }
    }

    protected override void ApplyNewValue(bool newValue)
    {
        text.alignment = newValue ? ActiveAlignment : InactiveAlignment;
    }
}
