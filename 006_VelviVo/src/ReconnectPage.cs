/*
 * A reconnecting popup whose text shows the attempt number, the maximum and an animated ellipsis.
 * Update rebuilds the text every frame from the counts passed to ShowReconnect.
 * ShowReconnectFailed reuses the same page but disables the component, which stops Update, so the
 * return-to-hangar text stays.
 */
using UIBinding;
using UnityEngine;

public class ReconnectPage : VelviVo.AbstractPage
{
    readonly string[] _ellipsisText = new string[] { "   ", ".  ", ".. ", "..." };
    float _ellipsisValue = 0;

    private readonly Property<string> _privateReconnectTextProperty = new Property<string>();
    public string ReconnectText
    {
        get { return _privateReconnectTextProperty.GetValue(); }
        set { _privateReconnectTextProperty.SetValue(value); }
    }

    int _reconnectCount;
    int _maxReconnectCount;

    public override void OnCreate()
    { 
    }
    
    public override void OnBringIn()
    {
    }

    void Update()
    {
        _ellipsisValue += Time.unscaledDeltaTime;
        // Accumulated unscaled seconds choose the ellipsis frame, advancing once per second
        // through four frames; e.g. 5.3 s gives 5 % 4 = 1, which is ".  ".
        var index = (int)_ellipsisValue % _ellipsisText.Length;
        // The attempt count is clamped to at least 1, so an attempt of 0 displays as 1.
        ReconnectText = LanguageManager.GetValue("Reconnecting", Mathf.Clamp(_reconnectCount, 1, _maxReconnectCount), _maxReconnectCount, _ellipsisText[index]);
    }

    public override void OnDismiss(bool destroyed)
    {
        // The next showing starts from the blank ellipsis frame.
        _ellipsisValue = 0;
    }

    public static void ShowReconnect(int reconnectCount, int maxReconnectCount)
    {
        ReconnectPage page = VelviVo.PageMgr.ShowPopPage(nameof(ReconnectPage)) as ReconnectPage;
        if (page != null)
        {
            // Turns Update back on in case ShowReconnectFailed disabled it.
            page.enabled = true;
            page._reconnectCount = reconnectCount;
            page._maxReconnectCount = maxReconnectCount;
        }
    }

    public static void ShowReconnectFailed()
    {
        ReconnectPage page = VelviVo.PageMgr.ShowPopPage(nameof(ReconnectPage)) as ReconnectPage;
        if (page != null)
        {
            page.enabled = false;
            page.ReconnectText = LanguageManager.GetValue("ReturnToHangar");
        }
    }

    public static void HideReconnect()
    {
        VelviVo.PageMgr.Hide(nameof(ReconnectPage));
    }
}
