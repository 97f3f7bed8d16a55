/*
 * Fills one row of the previous season's top list from a raw server entry given as a list of
 * objects. Element 0 is the score, elements 1 and 2 form the shown alias, and the score also picks
 * the level icon.
 */
using System;
using System.Collections.Generic;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class LastAirBaseSeasonRankItem : ItemContext
    {
        private readonly Property<string> _privateUserAliasProperty = new Property<string> ();

        private readonly Property<string> _privateLevelIconProperty = new Property<string> ();

        private readonly Property<string> _privateScoreProperty = new Property<string> ();
        public string UserAlias { get => _privateUserAliasProperty.GetValue (); set => _privateUserAliasProperty.SetValue (value); }
        public string LevelIcon { get => _privateLevelIconProperty.GetValue (); set => _privateLevelIconProperty.SetValue (value); }
        public string Score { get => _privateScoreProperty.GetValue (); set => _privateScoreProperty.SetValue (value); }
        /// <summary>
        /// data must have at least three elements. The alias is element 2, a dot, then element 1:
        /// if element 1 is "p" and element 2 is "t", the alias is "t.p". The score's progress from
        /// the stage reward config selects the level icon.
        /// </summary>
        public void FillData(List<object> data)
        {
            string teamAlias = data[2].ToString();
            this.UserAlias = teamAlias + "." + data[1].ToString();
            int scoreRank = Convert.ToInt32(data[0]);
            Score = scoreRank.ToString();
            int progress;
            CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(scoreRank, out progress);
            this.LevelIcon = UIDataUtils.GetAirBaseSeasonLevelIcon(progress);
        }
    }
}
