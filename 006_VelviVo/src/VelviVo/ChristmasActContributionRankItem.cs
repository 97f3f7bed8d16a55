/*
 * Binds one row of the contribution leaderboard. SetUp copies a server-sent player dictionary and
 * a 1-based rank into observable properties that the UI reads, deriving the level from experience
 * and a parity flag from the rank. The player and team ids go into private fields instead. They
 * are read only by ClickItem, which opens an info bubble for that player unless the row belongs to
 * the local user.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class ChristmasActContributionRankItem : ItemContext
    {
        public int Rank { get { return _privateRankProperty.GetValue(); } set { _privateRankProperty.SetValue(value); } }

        public int Level { get { return _privateLevelProperty.GetValue(); } set { _privateLevelProperty.SetValue(value); } }

        public string UserAlias { get { return _privateUserAliasProperty.GetValue(); } set { _privateUserAliasProperty.SetValue(value); } }

        public int Score { get { return _privateScoreProperty.GetValue(); } set { _privateScoreProperty.SetValue(value); } }

        public bool IsSingle { get { return _privateIsSingleProperty.GetValue(); } set { _privateIsSingleProperty.SetValue(value); } }


        /// <summary>
        /// rank is assigned by the page from the list position, starting at 1. Keys missing from
        /// data fall back to 0 or an empty string, so a partial entry still fills the row.
        /// </summary>
        public void SetUp(Dictionary<string, object> data, int rank)
        {
            Rank = rank;
            int exp = DataUtil.TryGetInt(data, "Exp", 0);
            // The level is not sent directly; it is looked up in the experience config from the
            // Exp value.
            Level = CfgDataCollection.GetExpCfgData().GetLevel(exp);
            UserAlias = DataUtil.TryGetString(data, "UserAlias", "");
            Score = DataUtil.TryGetInt(data, "Score", 0);

            // Odd ranks give true, so ranks 1 and 3 are single and ranks 2 and 4 are not, and
            // adjacent rows alternate.
            IsSingle = rank % 2 == 1;
            _playerId = DataUtil.TryGetInt(data, "PlayerId");
            _teamId = DataUtil.TryGetInt(data, "TeamId");
        }

        private void ClickItem()
        {
            // Tapping your own row does nothing.
            if (_playerId == UserProfile.Inst.id)
            {
                return;
            }
            // The bubble gets the row's alias together with the ids stored by SetUp, so SetUp must
            // have run before a tap.
            MonoSingletonAC<BubbleManager>.Inst.Show("LeaderboardBubble", BubbleDirection.B, PageParam.Hash(
                "alias", UserAlias,
                "playerId", _playerId,
                "teamId", _teamId,
                "ppName", "PopPage_ChatInfo",
                "posOffset", Vector2.zero
            ));
        }

        int _playerId;
        int _teamId;
        readonly Property<int> _privateRankProperty = new Property<int>();
        readonly Property<int> _privateLevelProperty = new Property<int>();
        readonly Property<string> _privateUserAliasProperty = new Property<string>();
        readonly Property<int> _privateScoreProperty = new Property<int>();
        readonly Property<bool> _privateIsSingleProperty = new Property<bool>();
    }
}
