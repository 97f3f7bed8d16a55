/*
 * Popup that shows the rules of one game mode. The mode arrives as the "gameMode" page parameter.
 * Each time the page is brought in, localization keys are built by appending the mode string to
 * fixed prefixes. Those keys fill a title, three subheadings and three rule lists. If the
 * parameter is missing or empty, nothing is assigned and the previous values stay on screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Dravinix;
using Dravinix.Base.EF5;

namespace VelviVo
{
public class PopPage_BattleActInfo : AbstractPage
{
    readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
    public string Title{ get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value, false); } }
    readonly UIBinding.Property<string> _privateModeSubHead1Property = new UIBinding.Property<string>();
    public string ModeSubHead1{ get { return _privateModeSubHead1Property.GetValue(); } set { _privateModeSubHead1Property.SetValue(value, false); } }
    readonly UIBinding.Property<string> _privateModeSubHead2Property = new UIBinding.Property<string>();
    public string ModeSubHead2{ get { return _privateModeSubHead2Property.GetValue(); } set { _privateModeSubHead2Property.SetValue(value, false); } }
    readonly UIBinding.Property<string> _privateModeSubHead3Property = new UIBinding.Property<string>();
    public string ModeSubHead3{ get { return _privateModeSubHead3Property.GetValue(); } set { _privateModeSubHead3Property.SetValue(value, false); } }
    readonly UIBinding.Collection<RuleTips> _privateModeSubInfo1Des = new UIBinding.Collection<RuleTips>();
    public UIBinding.Collection<RuleTips> ModeSubInfo1Des{ get { return _privateModeSubInfo1Des; } }
    readonly UIBinding.Collection<RuleTips> _privateModeSubInfo2Des = new UIBinding.Collection<RuleTips>();
    public UIBinding.Collection<RuleTips> ModeSubInfo2Des{ get { return _privateModeSubInfo2Des; } }
    readonly UIBinding.Collection<RuleTips> _privateModeSubInfo3Des = new UIBinding.Collection<RuleTips>();
    public UIBinding.Collection<RuleTips> ModeSubInfo3Des{ get { return _privateModeSubInfo3Des; } }

    public override void OnCreate() {

    }

    public override void OnBringIn() {
        // Refreshed on every bring-in because the page may be reopened with a different mode
        // parameter.
        Refresh();
    }

    private void Refresh()
    {
        // The parameter is converted with ToString, so non-string values also work; an absent key
        // gives an empty string and skips the update.
        string gameMode = Param.ContainsKey("gameMode") ? Param["gameMode"].ToString() : string.Empty;
        if(!string.IsNullOrEmpty(gameMode))
        {
            // Example: gameMode "3" looks up key "gameModeTitle_3" and converts the result with
            // ToTitleUpper.
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("gameModeTitle_" + gameMode));
            ModeSubHead1 = LanguageManager.GetValue("gameModeSubHead1_" + gameMode);
            ModeSubHead2 = LanguageManager.GetValue("gameModeSubHead2_" + gameMode);
            ModeSubHead3 = LanguageManager.GetValue("gameModeSubHead3_" + gameMode);
            // Each section's collection is filled by RuleTipsFactory from its own key prefix, in
            // the same numbering as the subheadings above.
            RuleTipsFactory.InitRules(ModeSubInfo1Des, "gameModeSubInfo1_" + gameMode);
            RuleTipsFactory.InitRules(ModeSubInfo2Des, "gameModeSubInfo2_" + gameMode);
            RuleTipsFactory.InitRules(ModeSubInfo3Des, "gameModeSubInfo3_" + gameMode);
        }

    }

}
}
