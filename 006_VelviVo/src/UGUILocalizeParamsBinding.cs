/*
 * Puts the localized string into a Text, using it as a format string with Params. For example, {0}
 * in the localized text is replaced by Params[0].
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

public class UGUILocalizeParamsBinding : LocalizeBinding
{
    public string[] Params;

    public Text Label;

    private void Reset()
    {
        OnValidate();
    }

    private void OnValidate()
    {
        if (!Label)
        {
            Label = GetComponent<Text>();
        }
    }

    protected override void Awake()
    {
        OnValidate();
        base.Awake();
    }

    protected override void ApplyNewValue(string newValue)
    {
        if (Label)
        {
            Label.text = string.Format(newValue, Params);
        }
    }
}
