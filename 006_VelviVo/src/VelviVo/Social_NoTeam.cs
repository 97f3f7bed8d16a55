/*
 * Page whose hint and tip come from the NotInTeamTitle and NotInTeamMsg localization keys on each
 * bring-in; its two buttons open the PopPage_Team pop-up on the Team_Create or Team_Search tab.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class Social_NoTeam : AbstractPage
    {
        readonly Property<string> _privateNotInTeamHintProperty = new Property<string>();
        readonly Property<string> _privateNotInTeamTipProperty = new Property<string>();
        public override void OnCreate()
        {
        }
        public string NotInTeamHint
        {
            get => _privateNotInTeamHintProperty.GetValue();
            set => _privateNotInTeamHintProperty.SetValue(value);
        }
        public string NotInTeamTip
        {
            get => _privateNotInTeamTipProperty.GetValue();
            set => _privateNotInTeamTipProperty.SetValue(value);
        }
        public override void OnBringIn()
        {
            // Read again on every bring-in, since OnCreate does nothing.
            NotInTeamHint = LanguageManager.GetValue("NotInTeamTitle");
            NotInTeamTip = LanguageManager.GetValue("NotInTeamMsg");
        }
        public void OnTapCreate()
        {
            PageMgr.ShowPopTabPage(nameof(PopPage_Team), "Team_Create");
        }
        public void OnTapSearch()
        {
            PageMgr.ShowPopTabPage(nameof(PopPage_Team), "Team_Search");
        }
    }
}
