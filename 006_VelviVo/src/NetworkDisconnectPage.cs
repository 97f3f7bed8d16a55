/*
 * Blocking notice page with a title, a message and one center button, each bound through a UI
 * property. The static Show packs these values and an optional callback into page parameters and
 * opens the page as a block page. OnBringIn reads them back, localizes the texts and stores the
 * callback. OnTapCenterBtn runs the callback once and hides the page.
 */
using System;
using UIBinding;
using UnityEngine;
using Dravinix;
using VelviVo;

public class NetworkDisconnectPage : AbstractPage
{
    protected readonly Property<string> _privateTitleProperty = new Property<string>();
    public string Title
    {
        get
        {
            return _privateTitleProperty.GetValue();
        }
        set
        {
            _privateTitleProperty.SetValue(value, false);
        }
    }

    protected readonly Property<string> _privateMessageProperty = new Property<string>();
    public string Message
    {
        get
        {
            return _privateMessageProperty.GetValue();
        }
        set
        {
            _privateMessageProperty.SetValue(value, false);
        }
    }

    protected readonly Property<string> _privateCenterBtnTxtProperty = new Property<string>();
    public string CenterBtnTxt
    {
        get
        {
            return _privateCenterBtnTxtProperty.GetValue();
        }
        set
        {
            _privateCenterBtnTxtProperty.SetValue(value, false);
        }
    }

    /// <summary>
    /// Button count starts at 1, which matches the single center button this page handles.
    /// </summary>
    protected readonly IntProperty _privateBtnNumProperty = new IntProperty(1);
    public int BtnNum
    {
        get
        {
            return _privateBtnNumProperty.GetValue();
        }
        set
        {
            _privateBtnNumProperty.SetValue(value, false);
        }
    }



    /// <summary>
    /// The close control starts hidden, and nothing in this class turns it on.
    /// </summary>
    private readonly BoolProperty _privateCloseVisibleProperty = new BoolProperty(false);
    public bool CloseVisible
    {
        get
        {
            return _privateCloseVisibleProperty.GetValue();
        }
        set
        {
            _privateCloseVisibleProperty.SetValue(value, false);
        }
    }

    /// <summary>
    /// Callback from the "centerbtnEvtHandle" parameter. It is held only until the center button is
    /// tapped.
    /// </summary>
    private Action _centerBtnEvtHandle;

    public override void OnCreate()
    {
    }

    public virtual void OnTapCenterBtn()
    {
        if (_centerBtnEvtHandle != null)
        {
            _centerBtnEvtHandle();
            // Cleared after running, so a second tap in the same showing does not call it again.
            _centerBtnEvtHandle = null;
        }
        base.Hide(false);
    }

    public override void OnBringIn()
    {
        if (Param.ContainsKey("title"))
        {
            // The title is localized first and then passed through ToTitleUpper.
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue((string)Param["title"]));
        }

        if (Param.ContainsKey("message"))
        {
            Message = LanguageManager.GetValue((string)Param["message"]);
        }

        if (Param.ContainsKey("centerBtnTxt"))
        {
            CenterBtnTxt = LanguageManager.GetValue((string)Param["centerBtnTxt"]);
        }
        else
        {
            // Used only when the page is opened without a "centerBtnTxt" key. Show always sets
            // that key, so this default applies only when the page is opened some other way.
            CenterBtnTxt = LanguageManager.GetValue("Ok");
        }

        if (Param.ContainsKey("centerbtnEvtHandle"))
        {
            _centerBtnEvtHandle = (Action)Param["centerbtnEvtHandle"];
        }
        else
        {
            // Reset so that a callback from an earlier showing cannot fire in this one.
            _centerBtnEvtHandle = null;
        }
    }

    public static void Show(string pageName, string title, string message, string btn, Action action)
    {
        // If the page is already showing, the call does nothing, so the visible texts and callback
        // are not replaced.
        if (!PageMgr.IsPageActive(pageName))
        {
            PageParam param = new PageParam();
            param["title"] = title;
            param["message"] = message;
            param["centerBtnTxt"] = btn;
            // The key is spelled "centerbtnEvtHandle", with a lowercase b. OnBringIn looks up
            // exactly this spelling.
            param["centerbtnEvtHandle"] = action;

            PageMgr.ShowBlockPage(pageName, param);
        }
    }

    public static void Hide(string pageName)
    {
        // Hiding is skipped for a page that is not active.
        if (PageMgr.IsPageActive(pageName))
        {
            PageMgr.Hide(pageName, true, false);
        }
    }
}
