/*
 * Shows a short result popup for a champions league battle and routes the player back to the
 * league screens when it closes. OnBringIn reads the game mode and battle id from the page
 * parameters, builds the subtitle from the active season and reports the event to analytics.
 * OnTapReturn later uses the same two values either to open the league page on a matching tab or
 * to hand the battle id to an already open competition popup.
 */
using GA;
using UnityEngine;
using UnityEngine.UI;
using Photon.Modules;
using Dravinix;
using Dravinix.Base.EF5;

namespace VelviVo
{
    /// <summary>
    /// <p> @Fields code description</p>
    /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_ChampionsBattleQuickOver</p>
    /// <p> @See <see cref="AbstractPage"/></p>
    /// </summary>
    [AutoAssign]
    public class PopPage_ChampionsBattleQuickOver : AbstractPage
    {
	    /// <p> VU (cacheable) </p>
	    public string SubTitle
	    {
		    get => _privateSubTitleProperty.GetValue();
		    set => _privateSubTitleProperty.SetValue(value);
	    }
	    
	    private readonly UIBinding.Property<string> _privateSubTitleProperty = new UIBinding.Property<string>();
	    /// <p> @method code description</p>
        /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_ChampionsBattleQuickOver </p>
        /// <p> @Timing Called after install to Scene -> Awake |-> stay active </p>
        /// <p> @See <see cref="PageMgr"/></p>
        public override void OnCreate()
        {
        }
        
        /// <p> @method code description</p>
        /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_ChampionsBattleQuickOver </p>
        /// <p> @Timing Called by PageMgr.ShowBasePage -> : active |-> FadeIn -> OnFinishBringIn </p>
        /// <p> @See <see cref="PageMgr"/></p>
        public override void OnBringIn()
        {
	        // Generic subtitle, overwritten below only for the group and final competition modes.
	        SubTitle = LanguageManager.GetValue("ChampionsCup");
	        gameMode = Param.Get<GameMode>("gameMode", GameMode.NotSet);
	        // Season 1 is used when no active season is found, so the titles always get a number.
	        int season = 1;
	        var activeInfo = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
	        if (activeInfo != null)
	        {
		        season = activeInfo.SeasonId;
	        }
	        
	        if(gameMode == GameMode.ChampionsLeagueGroupCompetition)
		        SubTitle =	 LanguageManager.GetValue("ChampionCupGroupScrollTitle", season);
	        else if(gameMode == GameMode.ChampionsLeagueFinalCompetition)
		        SubTitle =	 LanguageManager.GetValue("ChampionCupFinalScrollTitle", season);
	        // A missing battle id becomes 0, and that 0 is what analytics and OnTapReturn receive.
	        championsLeagueBattleId = Param.TryPopGet("championsLeagueBattleId", 0);
	        GameAnalysis.GA_ChampionsLeague_QuickOver(gameMode, championsLeagueBattleId);
        }

        /// <summary>
        /// Set in OnBringIn and read in OnTapReturn, so the return path depends on the values from
        /// the last showing.
        /// </summary>
        private GameMode gameMode;
        private int championsLeagueBattleId;

        private void OnTapReturn()
        {
	        OnTapClose();

	        if (!PageMgr.IsPageActive("ChampionsLeaguePage"))
	        {
		        // Tab index by mode: group qualifying 1, group competition 2, final competition 3;
		        // any other mode, including NotSet, falls back to 1.
		        int index = 1;
		        if (gameMode == GameMode.ChampionsLeagueGroupQualifying)
			        index = 1;
		        else if (gameMode == GameMode.ChampionsLeagueGroupCompetition)
			        index = 2;
		        else if (gameMode == GameMode.ChampionsLeagueFinalCompetition)
			        index = 3;
		        PageMgr.ShowBasePage("ChampionsLeaguePage", PageParam.Hash("index", index, "championsLeagueBattleId", championsLeagueBattleId));
	        }
	        else
	        {
		        // If neither competition popup is active, nothing happens beyond closing this
		        // page.
		        if (PageMgr.IsPageActive("PopPage_ChampionsGroupCompetition"))
		        {
			        var championsBattle = PageMgr.GetExistedPage("PopPage_ChampionsGroupCompetition") as PopPage_ChampionsGroupCompetition;
			        championsBattle.ChampionsLeagueBattleId = this.championsLeagueBattleId;
			        championsBattle.return2Room();
		        }
		        else if (PageMgr.IsPageActive("PopPage_ChampionsFinalsCompetition"))
		        {
			        var championsBattle = PageMgr.GetExistedPage("PopPage_ChampionsFinalsCompetition") as PopPage_ChampionsFinalsCompetition;
			        championsBattle.ChampionsLeagueBattleId = this.championsLeagueBattleId;
			        championsBattle.return2Room();
		        }
	        }
        }
    }
}
