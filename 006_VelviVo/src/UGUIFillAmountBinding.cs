/*
 * Writes each value given to ApplyNewCustomBoundsValue into an Image's fillAmount. OnValidate runs
 * before base.Awake, finds the Image and forces its type to Filled, because fillAmount only has an
 * effect on filled images.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

public class UGUIFillAmountBinding : CustomBoundsNumericBinding
{
    private Image _img;
    private void Reset()
    {
        OnValidate();
    }

    protected override void OnValidate()
    {
        base.OnValidate();
        if (_img == null)
        {
            _img = GetComponent<Image>();
        }
        if (_img != null && _img.type != Image.Type.Filled)
        {
            _img.type = Image.Type.Filled;
        }
    }

    public override void Awake()
    {
        OnValidate();
        base.Awake();
    }

    protected override void ApplyNewCustomBoundsValue(double val)
    {
        _img.fillAmount = (float)val;
    }
}
