/*
 * Battle-drop activity page that, on bring-in, hides itself when no period is active at the
 * trusted client time and otherwise fills its time and description text; its go button opens the
 * PVP chooser pop page.
 */
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class Activity_BattleDropReward : AbstractPage
    {
        public string Time { get => _privateTimeProperty.GetValue(); set => _privateTimeProperty.SetValue(value, ignoreEvent: false); }

        public string Des { get => _privateDesProperty.GetValue(); set => _privateDesProperty.SetValue(value, ignoreEvent: false); }


        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            Refresh();
        }

        private void Refresh()
        {
            var cfg = CfgDataCollection.GetBattleDropCfgData()
                    .GetActivePeriod(MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime);
            if (cfg == null)
            {
                Hide(false);
                return;
            }

            Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.BattleDropReward);
            // The description key comes from the active period's tag, so each period can show its
            // own text.
            Des = LocalizeUtils.GetActivityDes(cfg.tag);
        }

        public void OnTapGo()
        {
            PageMgr.ShowPopPage("PopPage_ChoosePvpPage");
        }

        private readonly Property<string> _privateTimeProperty = new Property<string>();
        private readonly Property<string> _privateDesProperty = new Property<string>();
    }

}
