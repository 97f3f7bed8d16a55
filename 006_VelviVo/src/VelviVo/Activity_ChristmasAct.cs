/*
 * An activity page that, on each bring-in, writes the activity time, a localized description and
 * the full name of plane "S123" into bound properties; its go button opens the "ChristmasActPage"
 * base page. Nothing is cached between bring-ins, so each showing reads fresh values.
 */
using Dravinix;
using UIBinding;
using VelviVo;

namespace VelviVo
{
public class Activity_ChristmasAct : AbstractPage
{
    [UIBindingName("des")]
    private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();
    public string Des
    {
        get
        {
            return _privateDesProperty.GetValue();
        }
        set
        {
            _privateDesProperty.SetValue(value);
        }
    }
    [UIBindingName("time")]
    private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
    public string Time
    {
        get
        {
            return _privateTimeProperty.GetValue();
        }
        set
        {
            _privateTimeProperty.SetValue(value);
        }
    }
    [UIBindingName("planeName")]
    private readonly UIBinding.Property<string> _privatePlaneNameProperty = new UIBinding.Property<string>();
    public string PlaneName
    {
        get
        {
            return _privatePlaneNameProperty.GetValue();
        }
        set
        {
            _privatePlaneNameProperty.SetValue(value);
        }
    }
    public override void OnCreate()
    {
    }

    public override void OnBringIn()
    {
        // The time text comes from ActivityManager for this activity type, the same source the
        // other activity pages use.
        Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.ChristmasAct);
        Des = LocalizeUtils.GetActivityDes("ChristmasActDes");
        PlaneName = LocalizeUtils.GetPlaneFullName("S123");
    }

    public void OnTapGo()
    {
        PageMgr.ShowBasePage("ChristmasActPage");
    }
}
}
