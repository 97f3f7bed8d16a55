/*
 * A popup for a failed reconnect that shows a localised message and button label. Show opens it
 * through the page manager and stores a callback. Click hides the page, then runs that callback
 * once.
 */
using UIBinding;
using UnityEngine;

public class ReconnectFailedPage : VelviVo.AbstractPage
{
    System.Action _action;

    private readonly Property<string> _privateMsgProperty = new Property<string>();
    public string Msg
    {
        get { return _privateMsgProperty.GetValue(); }
        set { _privateMsgProperty.SetValue(value); }
    }
    private readonly Property<string> _privateButtonTextProperty = new Property<string>();
    public string ButtonText
    {
        get { return _privateButtonTextProperty.GetValue(); }
        set { _privateButtonTextProperty.SetValue(value); }
    }

    public void Click()
    {
        Hide();
        if (_action != null)
        {
            _action();
            // Cleared after running, so a second click does nothing.
            _action = null;
        }
    }

    public override void OnCreate()
    {
    }

    public override void OnBringIn()
    {
    }

    public static void Show(string msg, string button, System.Action action)
    {        
        ReconnectFailedPage page = VelviVo.PageMgr.ShowPopPage(nameof(ReconnectFailedPage)) as ReconnectFailedPage;
        // If no page of this type comes back, the text and callback are dropped.
        if (page != null)
        {
            // msg and button are localisation keys, not display text.
            page.Msg = LanguageManager.GetValue(msg);
            page.ButtonText = LanguageManager.GetValue(button);
            page._action = action;
        }
    }

    public static void Hide()
    {
        VelviVo.PageMgr.Hide(nameof(ReconnectFailedPage));
    }
}
