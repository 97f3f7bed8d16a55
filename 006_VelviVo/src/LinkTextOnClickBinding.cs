/*
 * Forwards clicks on links in a LinkImageText to the bound Action, passing the link argument and
 * the link text as Args. Awake registers OnClick on onHrefClick. OnClick drops clicks while Block
 * is set and clicks that come less than ClickInterval seconds after the last accepted one.
 */
using UIBinding;
using UnityEngine;
using System;

public class LinkTextOnClickBinding : ParamsActionBinding
{
    public float ClickInterval = 0.5f;
    private float _lastClickTime = 0;
	public bool Block;
    public CustomUI.LinkImageText linkText;

    private void Reset()
    {
        OnValidate();
    }

    protected override void OnValidate()
    {
        base.OnValidate();

        if (linkText == null)
        {
            linkText = GetComponent<CustomUI.LinkImageText>();
        }
    }

    public override void Awake()
    {
        base.Awake();

        OnValidate();

        if(linkText != null)
        {
            linkText.onHrefClick.AddListener(OnClick);
        }
    }

    private void OnClick(string clickArgs, string text)
    {
        if (Action != null && !Block)
        {
            // realtimeSinceStartup keeps the interval in real seconds, even when the time scale is
            // changed or zero.
            if ((Time.realtimeSinceStartup - _lastClickTime) < ClickInterval)
            {
                return;
            }

            _lastClickTime = Time.realtimeSinceStartup;

            try
            {
                Args = new object[] { clickArgs, text };
                Action(Args);
            }
            catch (Exception e)
            {
                Debug.LogException(e, gameObject);
            }
        }
    }
}
