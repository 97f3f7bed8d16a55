/// <summary>
/// Page showing the player's reputation score, a tip about whether battles are allowed, and a
/// countdown to the next reputation change. While the page is shown, Refresh runs at once and then
/// every second through InvokeRepeating, and OnDismiss cancels it. Each run rereads the profile and
/// pushes the values into the bound properties.
/// </summary>
public class Person_Reputation : VelviVo.AbstractPage
{
    private readonly UIBinding.IntProperty _privateScoreProperty = new UIBinding.IntProperty();
    private readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();
    private readonly UIBinding.Property<string> _privateCountdownProperty = new UIBinding.Property<string>();
    
    public int Score
    {
        get
        {
            return ((UIBinding.Property<int>)_privateScoreProperty).GetValue();
        }
        set
        {
            ((UIBinding.Property<int>)_privateScoreProperty).SetValue(value);
        }
    }
    
    public string Tip
    {
        get
        {
            return _privateTipProperty.GetValue();
        }
        set
        {
            _privateTipProperty.SetValue(value);
        }
    }
    
    public string Countdown
    {
        get
        {
            return _privateCountdownProperty.GetValue();
        }
        set
        {
            _privateCountdownProperty.SetValue(value);
        }
    }
    
    public override void OnCreate()
    {
    }
    
    public override void OnBringIn()
    {
        // The method is found by its name string, so renaming Refresh would stop the updates
        // without a compile error.
        InvokeRepeating("Refresh", 0f, 1f);
    }
    
    public override void OnDismiss(bool destroyed)
    {
        // With no arguments this cancels every pending Invoke on this behaviour, not only Refresh.
        CancelInvoke();
        base.OnDismiss(destroyed);
    }
    
    private void Refresh()
    {
        Dravinix.ReputationProfile reputationProfile = Dravinix.ProfileMgr.ReputationProfile;
        Score = reputationProfile.ReputationValue;
        // When CanBattle is false, the blocked message is shown; otherwise ReputationMsg1 is
        // formatted with the score just set.
        Tip = !reputationProfile.CanBattle() ? LanguageManager.GetValue("ReputationMsg2") : LanguageManager.GetValue("ReputationMsg1", Score);
        var leftTime = reputationProfile.RefreshReputationValue();
        // The returned value is formatted as seconds, and zero or less leaves the countdown empty.
        Countdown = leftTime > 0
            ? LanguageManager.GetValue("ReputationDeliverMsg", FormatTimeIgnoreDays(leftTime))
            : string.Empty;
    }
    
    public void OnTapInfo()
    {
        VelviVo.PageMgr.ShowPopPage("PopPage_CreditScoreHelper");
    }

    /// <summary>
    /// Fractions are truncated. An hour or more shows hours and minutes only, with days folded into
    /// hours. For example, 3725 gives 5 s, 62 min and 1 h, so it becomes "1" h "2" m with localized
    /// units. From 60 to 3599 it shows minutes and seconds, below 60 seconds only.
    /// </summary>
    public static string FormatTimeIgnoreDays(double totalSeconds)
    {
        int T = (int)totalSeconds;
        int seconds = T % 60;
        int minutes = T / 60;
        int hours = minutes / 60;
        if (hours >= 1)
        {
            minutes %= 60;
            return string.Format("{0}{1}{2}{3}", hours, LanguageManager.GetValue("h"), minutes, LanguageManager.GetValue("m"));
        }

        if (minutes > 0)
        {
            return string.Format("{0}{1}{2}{3}", minutes, LanguageManager.GetValue("m"), seconds, LanguageManager.GetValue("s"));
        }

        return string.Format("{0}{1}", seconds, LanguageManager.GetValue("s"));
    }

}
