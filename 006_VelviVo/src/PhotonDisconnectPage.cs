/*
 * Tip page with a title, a message and one OK button, shown through the static Show. Show does
 * nothing while the page is already active, so repeated calls do not stack. Show passes the title
 * and message as localization keys and the callback in a PageParam. OnBringIn resolves the keys
 * and stores the callback, which OnFinishDismiss runs once after the page finishes hiding, unless
 * the page was destroyed.
 */
using System;

public class PhotonDisconnectPage : VelviVo.AbstractPage
{
    protected readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
    protected readonly UIBinding.Property<string> _privateMessageProperty = new UIBinding.Property<string>();
    /// <summary>
    /// Starts at 1 and is never changed here, so the single-button layout is used.
    /// </summary>
    private readonly UIBinding.IntProperty _privateBtnNumProperty = new UIBinding.IntProperty(1);
    protected readonly UIBinding.Property<string> _privateCenterBtnTxtProperty = new UIBinding.Property<string>();
    private Action _btnEvtHandle;
    
    public string Title
    {
        get
        {
            return _privateTitleProperty.GetValue();
        }
        set
        {
            _privateTitleProperty.SetValue(value);
        }
    }
    
    public string Message
    {
        get
        {
            return _privateMessageProperty.GetValue();
        }
        set
        {
            _privateMessageProperty.SetValue(value);
        }
    }
    
    public int BtnNum
    {
        get
        {
            return ((UIBinding.Property<int>)_privateBtnNumProperty).GetValue();
        }
        set
        {
            ((UIBinding.Property<int>)_privateBtnNumProperty).SetValue(value);
        }
    }
    
    public string CenterBtnTxt
    {
        get
        {
            return _privateCenterBtnTxtProperty.GetValue();
        }
        set
        {
            _privateCenterBtnTxtProperty.SetValue(value);
        }
    }
    
    public override void OnCreate()
    {
    }
    
    /// <summary>
    /// Virtual so subclasses can change the button; by default it does what the close action does.
    /// </summary>
    public virtual void OnTapCenterBtn()
    {
        base.OnTapClose();
    }
    
    public override void OnBringIn()
    {
        // A missing key leaves Title or Message from an earlier show in place.
        if (Param.ContainsKey("title"))
        {
            // The title is localized and then upper-cased for display.
            Title = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue(Param["title"] as string));
        }
        if (Param.ContainsKey("message"))
        {
            Message = LanguageManager.GetValue(Param["message"] as string);
        }
        if (Param.ContainsKey("btnEvtHandle"))
        {
            // The "as" cast gives null for a value that is not an Action, which then means no
            // callback.
            _btnEvtHandle = (Param["btnEvtHandle"] as Action);
        }
        else
        {
            // Cleared so a handler from an earlier show is not run for this one.
            _btnEvtHandle = null;
        }
        CenterBtnTxt = LanguageManager.GetValue("Ok");
    }
    
    public override void OnFinishDismiss(bool destroyed)
    {
        // A destroyed page skips the callback and leaves it stored.
        if (destroyed)
        {
            return;
        }
        if (_btnEvtHandle != null)
        {
            // Cleared before the call so a later dismiss without a new handler does nothing, and a
            // handler that shows this page again keeps the new one.
            var handle = _btnEvtHandle;
            _btnEvtHandle = null;
            handle();
        }
    }
    
    public static void Show(string title, string message, Action action)
    {
        // The name string must match the one given to ShowTipPage for this guard to work.
        if (!VelviVo.PageMgr.IsPageActive("PhotonDisconnectPage"))
        {
            PageParam pageParam = new PageParam();
            pageParam["title"] = title;
            pageParam["message"] = message;
            pageParam["btnEvtHandle"] = action;
            VelviVo.PageMgr.ShowTipPage("PhotonDisconnectPage", pageParam);
        }
    }
}
