/*
 * Confirm dialog for switching graphics quality to a target level taken from its page parameters,
 * defaulting to High. OK applies the level, shows a tip and hides the page. Cancel hides it and
 * turns automatic quality switching off in local settings.
 */
using Dravinix;
using VelviVo;

public class AutoSwitchQualityPage : AbstractPage
{

    private QualityLevel _targetQualityLevel;
    public override void OnCreate()
    {
        
    }

    public override void OnBringIn()
    {
        _targetQualityLevel = Param.Get<QualityLevel>("TargetQualityLevel" ,QualityLevel.High);
    }

    public void ClickCancel()
    {
        Hide();

        ProfileMgr.LocalSettings.AutoSwitchQuality = false;
    }

    public void ClickOk()
    {
        QualityController.ApplyQualityLevel((int)_targetQualityLevel);

        TipsMgr.Inst.Create("GraphicChangedTip");

        Hide();

        // A frame-rate count restarts after any switch except one to Low.
        if (_targetQualityLevel != QualityLevel.Low)
        {
            FindObjectOfType<FPSMonitor>().StartCount(2);
        }
    }
}
