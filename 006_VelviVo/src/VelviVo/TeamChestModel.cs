/*
 * Holds the UI-bound state of a team chest widget and recomputes it from the player's team PvP
 * bonus profile and the activity configuration. UpdateTeamChest reads participation, bonus and
 * receive flags plus the activity state and countdown, then picks one integer TeamChestState and
 * fills only the properties that state shows. The states are: 0 when no open or countdown activity
 * applies; 1 when the activity is open but the player cannot participate; 2 when the player is
 * open and participating without a bonus; 3 when they hold a bonus that cannot yet be received; 4
 * when the bonus can be received; and 5 during a countdown. OnTapTeamChest is the tap handler and
 * falls back to the team popup when the chest cannot be opened.
 */
using Dravinix;
using UIBind = UIBinding;

namespace VelviVo
{
    public class TeamChestModel : UIBind.Context
    {
        /// <summary>
        /// These are the two activity states written by CheckActivityState that the update branches
        /// on. Any other value leads to TeamChestState 0.
        /// </summary>
        const int ActivityStateOpen = 1;
        const int ActivityStateCountdown = 2;

        /// <summary>
        /// Each private property object is the bindable store behind the public property of the
        /// same role. The setters push values to bound UI through SetValue.
        /// </summary>
        private readonly UIBind.IntProperty _privateTeamChestStateProperty = new UIBind.IntProperty();

        public int TeamChestState
        {
            get => this._privateTeamChestStateProperty.GetValue();
            set => this._privateTeamChestStateProperty.SetValue(value);
        }

        private readonly UIBind.Property<string> _privateTeamChestLeftTimeProperty = new UIBind.Property<string>();

        public string TeamChestLeftTime
        {
            get => this._privateTeamChestLeftTimeProperty.GetValue();
            set => this._privateTeamChestLeftTimeProperty.SetValue(value);
        }

        private readonly UIBind.FloatProperty _privateTeamChestProgressProperty = new UIBind.FloatProperty();

        public float TeamChestProgress
        {
            get => this._privateTeamChestProgressProperty.GetValue();
            set => this._privateTeamChestProgressProperty.SetValue(value);
        }

        private readonly UIBind.Property<string> _privateTeamChestProgressStrProperty = new UIBind.Property<string>();

        public string TeamChestProgressStr
        {
            get => this._privateTeamChestProgressStrProperty.GetValue();
            set => this._privateTeamChestProgressStrProperty.SetValue(value);
        }

        private readonly UIBind.Property<string> _privateTeamChestStageProperty = new UIBind.Property<string>();

        public string TeamChestStage
        {
            get => this._privateTeamChestStageProperty.GetValue();
            set => this._privateTeamChestStageProperty.SetValue(value);
        }

        private readonly UIBind.IntProperty _privateTeamChestCurLevelProperty = new UIBind.IntProperty();

        public int TeamChestCurLevel
        {
            get => this._privateTeamChestCurLevelProperty.GetValue();
            set => this._privateTeamChestCurLevelProperty.SetValue(value);
        }

        private readonly UIBind.IntProperty _privateTeamChestNextGoldProperty = new UIBind.IntProperty();

        public int TeamChestNextGold
        {
            get => this._privateTeamChestNextGoldProperty.GetValue();
            set => this._privateTeamChestNextGoldProperty.SetValue(value);
        }

        private readonly UIBind.IntProperty _privateTeamChestNextChipProperty = new UIBind.IntProperty();

        public int TeamChestNextChip
        {
            get => this._privateTeamChestNextChipProperty.GetValue();
            set => this._privateTeamChestNextChipProperty.SetValue(value);
        }
        
        public void UpdateTeamChest()
        {
            // This participation check splits the update into two halves. Non-participants can
            // only reach states 1, 5 or 0.
            var isPlayerCanParticipate = ProfileMgr.TeamPvpBonusProfile.IsPlayerCanParticipate();

            var teamPvpBonusState = 0;
            var countdown = 0;
            // Both values are set by the config's CheckActivityState. The initial zeros are what
            // the branches see if that call leaves them unchanged.
            CfgDataCollection.GetTeamPvpBonusCfgData().CheckActivityState(out teamPvpBonusState, out countdown);

            // Only the progress is reset here. Stage, level, left time, next gold and chip keep
            // whatever an earlier call set whenever the chosen branch skips them.
            TeamChestProgress = 0;
            if (!isPlayerCanParticipate)
            {
                if (teamPvpBonusState == ActivityStateOpen)
                {
                    TeamChestLeftTime = TimeFormatter.FormatTime(countdown);
                    // State 1 shows time left and the level stage, but no progress bar or
                    // next-level rewards.
                    TeamChestState = 1;

                    var totalKills = ProfileMgr.TeamPvpBonusProfile.GetValidTotalKills();
                    var maxLevel = CfgDataCollection.GetTeamPvpBonusCfgData().MaxLevel;
                    TeamChestCurLevel = CfgDataCollection.GetTeamPvpBonusCfgData().GetBonusLevel(totalKills);
                    var curLevel = TeamChestCurLevel;
                    // Example: level 3 of a maximum 10 gives the stage "3/10".
                    TeamChestStage =  curLevel + "/" + maxLevel;
                    return;
                }

                if (teamPvpBonusState == ActivityStateCountdown)
                {
                    TeamChestLeftTime = TimeFormatter.FormatTime(countdown);
                    TeamChestState = 5;
                    return;
                }

                TeamChestState = 0;
                return;
            }

            var hasTeamPvpBonus = ProfileMgr.TeamPvpBonusProfile.HasTeamPvpBonus();
            var isPlayerCanReceive = ProfileMgr.TeamPvpBonusProfile.IsPlayerCanReceive();

            if (hasTeamPvpBonus)
            {
                if (isPlayerCanReceive)
                {
                    // State 4 depends only on the bonus flags, not on the activity state. It
                    // computes the level in a local variable, so TeamChestCurLevel keeps its
                    // previous value.
                    TeamChestState = 4;
                    var totalKills = ProfileMgr.TeamPvpBonusProfile.GetValidTotalKills();
                    var curLevel = CfgDataCollection.GetTeamPvpBonusCfgData().GetBonusLevel(totalKills);
                    var maxLevel = CfgDataCollection.GetTeamPvpBonusCfgData().MaxLevel;
                    TeamChestStage = curLevel + "/" + maxLevel;
                }
                else
                {
                    if (teamPvpBonusState == ActivityStateOpen)
                    {
                        TeamChestState = 3;
                        TeamChestLeftTime = TimeFormatter.FormatTime(countdown);

                        var totalKills = ProfileMgr.TeamPvpBonusProfile.GetValidTotalKills();
                        TeamChestCurLevel = CfgDataCollection.GetTeamPvpBonusCfgData().GetBonusLevel(totalKills);
                        var maxLevel = CfgDataCollection.GetTeamPvpBonusCfgData().MaxLevel;
                        // Below the maximum level, the text shows kills earned inside the current
                        // level over the kills that level needs. Example: 57 total kills, a
                        // minimum of 50 for the level and 20 needed to level up give "7/20".
                        if (TeamChestCurLevel < maxLevel)
                        {
                            TeamChestProgress = CfgDataCollection.GetTeamPvpBonusCfgData().CalcBonusLevelProgress(totalKills);
                            TeamChestProgressStr = (totalKills - CfgDataCollection.GetTeamPvpBonusCfgData().GetMinKills(TeamChestCurLevel)) + "/" +
                                                   CfgDataCollection.GetTeamPvpBonusCfgData().GetLevelUpNeedKills(TeamChestCurLevel);
                        }
                        else
                        {
                            // At the maximum level the bar is full and the text is the localized
                            // "MaxLevel" string instead of a kill count.
                            TeamChestProgress = 1;
                            TeamChestProgressStr = LanguageManager.GetValue("MaxLevel");
                        }

                        var curLevel = TeamChestCurLevel;
                        TeamChestStage = curLevel + "/" + maxLevel;
                    }
                    else if (teamPvpBonusState == ActivityStateCountdown)
                    {
                        TeamChestState = 5;
                        TeamChestLeftTime = TimeFormatter.FormatTime(countdown);
                    }
                    else
                    {
                        TeamChestState = 0;
                    }
                }
            }
            else
            {
                if (teamPvpBonusState == ActivityStateOpen)
                {
                    // State 2 is the only state that also fills the next-level gold and chip
                    // rewards, both looked up from the current level.
                    TeamChestState = 2;
                    var totalKills = ProfileMgr.TeamPvpBonusProfile.GetValidTotalKills();
                    TeamChestCurLevel = CfgDataCollection.GetTeamPvpBonusCfgData().GetBonusLevel(totalKills);
                    var maxLevel = CfgDataCollection.GetTeamPvpBonusCfgData().MaxLevel;
                    if (TeamChestCurLevel < maxLevel)
                    {
                        TeamChestProgress = CfgDataCollection.GetTeamPvpBonusCfgData().CalcBonusLevelProgress(totalKills);
                        TeamChestProgressStr = (totalKills - CfgDataCollection.GetTeamPvpBonusCfgData().GetMinKills(TeamChestCurLevel)) + "/" +
                                               CfgDataCollection.GetTeamPvpBonusCfgData().GetLevelUpNeedKills(TeamChestCurLevel);
                    }
                    else
                    {
                        TeamChestProgress = 1;
                        TeamChestProgressStr = LanguageManager.GetValue("MaxLevel");
                    }

                    TeamChestNextGold = CfgDataCollection.GetTeamPvpBonusCfgData().GetNextLevelGold(TeamChestCurLevel);
                    TeamChestNextChip = CfgDataCollection.GetTeamPvpBonusCfgData().GetNextLevelChip(TeamChestCurLevel);
                    var curLevel = TeamChestCurLevel;
                    TeamChestStage = curLevel + "/" + maxLevel;
                    TeamChestLeftTime = TimeFormatter.FormatTime(countdown);
                }
                else if (teamPvpBonusState == ActivityStateCountdown)
                {
                    TeamChestLeftTime = TimeFormatter.FormatTime(countdown);
                    TeamChestState = 5;
                }
                else
                {
                    TeamChestState = 0;
                }
            }
        }

        public void OnTapTeamChest()
        {
            // When TryOpenTeamChest returns false, the team popup opens on its Team_Chest tab
            // instead.
            if (!Team_Chest.TryOpenTeamChest())
            {
                PageMgr.ShowPopTabPage("PopPage_Team", "Team_Chest");
            }
        }
    }
}
