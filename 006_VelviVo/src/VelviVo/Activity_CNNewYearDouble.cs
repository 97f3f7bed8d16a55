/*
 * Fills an activity page with its time text and description each time it is brought in, and shows
 * the element bound to "visible" only when the current language is Simplified Chinese. The go
 * button opens the diamond store. Values reach the view through UIBinding properties, so setting
 * Time, Des or Visible updates what is shown.
 */
using UnityEngine;
using Dravinix;
using UIBinding;
using VelviVo;

namespace VelviVo
{
public class Activity_CNNewYearDouble : AbstractPage
{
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
	[UIBindingName("visible")]
	private readonly UIBinding.Property<bool> _privateVisibleProperty = new UIBinding.Property<bool>();
	public bool Visible
	{
		get
		{
			return _privateVisibleProperty.GetValue();
		}
		set
		{
			_privateVisibleProperty.SetValue(value);
		}
	}
	public override void OnCreate()
    {
    }
	
    public override void OnBringIn()
    {
        Refresh();
    }

    private void Refresh()
	{
		Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.CNNewYearDouble);
		Des = LocalizeUtils.GetActivityDes("CNNewYearDouble");
		// This is evaluated on every bring-in, so a language change takes effect the next time the
		// page opens.
		Visible = LanguageManager.CurrentLanguage == SystemLanguage.ChineseSimplified;
    }

	public void OnTapGo()
	{
		PageHepler.ToStore(PageHepler.StoreType.Diamond);
    }
}
}
