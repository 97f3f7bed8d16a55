/*
 * Fills a pop-up list with the player's champions-league bets from the profile and keeps it in
 * step with profile updates. OnBringIn reads the season config from the page parameters, calls
 * Refresh and then registers Refresh for UserProfileUpdate; OnDismiss removes that listener.
 * Refresh sorts the bets and looks up each bet's match group to decide whether the match is still
 * being played. It then writes titles, players, result text, button sprite and gold into list
 * items. After the loop it trims surplus items and scrolls to the first bet whose reward is still
 * unreceived.
 */
using UIBinding;
using UnityEngine.UI;
using GA;
using System;
using System.Collections.Generic;
using Dravinix;
using Dravinix.Realtime;
using YooAsset;

namespace VelviVo
{
    public class PopPage_ChampionsStakeRecord : AbstractPage
    {
        /// <summary>
        /// Season config taken from the page parameters in OnBringIn. Refresh reads its SeasonId
        /// for every item title, so it must be set before Refresh runs.
        /// </summary>
        private ChampionsLeagueCfgItem cfgItem;
        public Collection<ChampionsStakeRecordItem> StakeList => _privateStakeList;
        public string NoItemTips
        {
            get => this._privateNoItemTipsProperty.GetValue();
            set => this._privateNoItemTipsProperty.SetValue(value);
        }

        public ScrollRect ScrollRect;
        private readonly Collection<ChampionsStakeRecordItem> _privateStakeList = new Collection<ChampionsStakeRecordItem>();
        private readonly Property<string> _privateNoItemTipsProperty = new Property<string>();

        /// <summary>
        /// Button sprite names. Orange marks an unreceived correct guess, blue an unreceived
        /// give-up result, and gray every other case that sets a button.
        /// </summary>
        private string BTN_GRAY = "H_BTN_Gray_S";
        private string BTN_BLUE = "H_BTN_Blue_S";
        private string BTN_ORANGE = "H_BTN_Orange_S";
        /// <summary>
        /// Letters looked up by the group type's integer value in GetStakeType, and only after a
        /// range check against A..D.
        /// </summary>
        private List<string> groupTypeStrs = new List<string>() {"A", "B", "C", "D"};
        /// <summary>
        /// Written into item.StakeState as ints, so the numbers themselves reach the item: 0 for a
        /// lost bet, 1 when a claim button shows, 2 when only the staked gold shows.
        /// </summary>
        private enum StakeState
        {
            Lose = 0,
            ShowBtn = 1,
            ShowCoinButNotBtn = 2,
        }

        public override void OnCreate()
        {
           
        }

        public override void OnBringIn()
        {
            cfgItem = Param.Get<ChampionsLeagueCfgItem>("cfgItem", null);
            Refresh();
            // Registered after the first Refresh, so any profile update while the page is open
            // rebuilds the list. OnDismiss must remove the same delegate.
            Messenger.AddListener("UserProfileUpdate", Refresh);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            base.OnDismiss(destroyed);
        }

        void Refresh()
        {
            var list = ProfileMgr.ChampionsLeagueProfile.GetAllChampionsLeagueStakes();
            // Orders by group type ascending, then by SqlId descending within a group. For
            // example, two group-A bets with SqlId 5 and 9 come out 9 then 5, ahead of any group-B
            // bet.
            list.Sort((a, b) =>
            {
                if (a.GroupType != b.GroupType)
                {
                    return (int)a.GroupType - (int)b.GroupType;
                }
                else
                {
                    return b.SqlId - a.SqlId;
                }
            });
            // An empty list shows the no-record tip; any bets clear it to an empty string.
            NoItemTips = list == null || list.Count == 0 ? LanguageManager.GetValue("NoGuessRecord") : "";
            int index = 0;
            // Position in sorted order of the first correct or give-up bet that is still
            // unreceived. It stays -1 when there is none, and then no scroll happens.
            int protectedIndex = -1;
            for (int i = 0; i < list.Count; i++)
            {
                var stake = list[i];
                CLGroup btGroup = null;
                // Group bets look their match up by StakeId; champion bets use the championship
                // group.
                if(stake.StakeType == ChampionsLeagueStakeType.byGroup)
                {
                    btGroup = CLGroupMgr.Inst.GetCLGroupByBattleId(stake.StakeId);
                }
                else
                {
                    btGroup = CLGroupMgr.Inst.GetChampionshipsGroup();
                }

                bool isInTime = false;
                // When no group is found, the bet counts as in time, so a bet without a result
                // shows MatchInProgress rather than NoResultYet.
                if (btGroup == null)
                {
                    isInTime = true;
                }
                else
                {
                    var round01 = btGroup.GetGroupBattleRound01Gid();
                    var round02 = btGroup.GetGroupBattleRound02Gid();
                    // Either round or the group itself being InBattle is enough. A missing round
                    // yields null through the null-conditional, which never equals InBattle.
                    isInTime = round01?.GroupState == ChampionsLeague_GroupState.InBattle
                            || round02?.GroupState == ChampionsLeague_GroupState.InBattle
                            || btGroup.GroupState == ChampionsLeague_GroupState.InBattle;
                }

                // index counts the rows written, and after the loop it tells RemoveMoreoutItem how
                // many items to keep.
                ChampionsStakeRecordItem item = UIBindingHelper.GetItem(index, StakeList);
                item.Title = stake.StakeType == ChampionsLeagueStakeType.byGroup
                    ? LanguageManager.GetValue("VictoryGuessList", cfgItem.SeasonId)
                    : LanguageManager.GetValue("ChampionGuessList", cfgItem.SeasonId);
                item.Type = GetStakeType(stake);
                item.IsRankOneStake = stake.StakeType == ChampionsLeagueStakeType.byChanmpions;
                // Champion bets, and bets whose group was not found, skip the match data and show
                // only the chosen player.
                if(!item.IsRankOneStake && btGroup != null)
                {
                    item.AttackerAvatar = UIDataUtils.GetAvatarSprite(btGroup.AttackerAvatar);
                    item.AttackerName = btGroup.AttackerName;
                    // A side is marked as winner only if the group has a positive Winner equal to
                    // that side and the bet already has a result. A decided match therefore stays
                    // neutral until its bet is settled.
                    item.AttackerWin = btGroup.Winner > 0 && btGroup.Winner == btGroup.Attacker && stake.ResultType != ChampionsLeagueStakeResultType.None;

                    item.DefenderAvatar = UIDataUtils.GetAvatarSprite(btGroup.DefenderAvatar);
                    item.DefenderName = btGroup.DefenderName;
                    item.DefenderWin = btGroup.Winner > 0 && btGroup.Winner == btGroup.Defender && stake.ResultType != ChampionsLeagueStakeResultType.None;
                    item.StakedDefender = stake.StakePlayerId == btGroup.Defender;
                    item.StakedAttacker = stake.StakePlayerId == btGroup.Attacker;

                    item.AttackerId = btGroup.Attacker;
                    item.DefenderId = btGroup.Defender;
                }
                else
                {
                    item.AttackerWin = false;
                    item.DefenderWin = false;
                    item.StakedDefender = false;
                    item.StakedAttacker = false;
                    // For champion bets and bets with no group, the chosen player fills the
                    // attacker slot and DefenderId is set to 0.
                    item.AttackerId = stake.StakePlayerId;
                    item.DefenderId = 0;

                    item.AttackerAvatar = UIDataUtils.GetAvatarSprite(CLGroupMgr.Inst.GetPlayerAvatar(stake.StakePlayerId));
                    item.AttackerName = CLGroupMgr.Inst.GetPlayerName(stake.StakePlayerId);
                }

                item.Stake = stake;
                // A correct guess shows StakeGold times StakeMultiple, truncated to int; for
                // example, 100 gold at 1.5 shows 150. Wrong guesses and give-ups show the raw
                // stake. Only correct and give-up bets get StakeState ShowBtn, and their sprite is
                // colored only while the reward is unreceived.
                if (stake.ResultType == ChampionsLeagueStakeResultType.RigthGuess)
                {
                    item.Result = LanguageManager.GetValue("GuessCorrect");
                    item.BtnState = stake.RecvState == ChampionsLeagueStakeRecvStateType.Unreceived ? BTN_ORANGE : BTN_GRAY;
                    item.StakeGold = (int)(stake.StakeGold * stake.StakeMultiple);
                    item.StakeState = (int)StakeState.ShowBtn;
                    if (stake.RecvState == ChampionsLeagueStakeRecvStateType.Unreceived && protectedIndex == -1)
                    {
                        protectedIndex = i;
                    }
                }
                else if (stake.ResultType == ChampionsLeagueStakeResultType.WrongGuess)
                {
                    item.Result = LanguageManager.GetValue("GuessWrong");
                    item.BtnState = BTN_GRAY;
                    item.StakeGold = stake.StakeGold;
                    item.StakeState = (int)StakeState.Lose;
                }
                else if (stake.ResultType == ChampionsLeagueStakeResultType.GiveUp)
                {
                    item.Result = LanguageManager.GetValue("PlayerGiveUp");
                    item.BtnState = stake.RecvState == ChampionsLeagueStakeRecvStateType.Unreceived ? BTN_BLUE : BTN_GRAY;
                    item.StakeGold = stake.StakeGold;
                    item.StakeState = (int)StakeState.ShowBtn;
                    if (stake.RecvState == ChampionsLeagueStakeRecvStateType.Unreceived && protectedIndex == -1)
                    {
                        protectedIndex = i;
                    }
                }
                else if (isInTime)
                {
                    // A bet without a result depends on isInTime: a running or unfound match shows
                    // MatchInProgress, anything else shows NoResultYet. Both show the gold without
                    // a button.
                    item.Result = LanguageManager.GetValue("MatchInProgress");
                    item.StakeGold = stake.StakeGold;
                    item.StakeState = (int)StakeState.ShowCoinButNotBtn;
                }
                else
                {
                    item.Result = LanguageManager.GetValue("NoResultYet");
                    item.StakeGold = stake.StakeGold;
                    item.StakeState = (int)StakeState.ShowCoinButNotBtn;
                }
                index++;
            }
            // Drops list items beyond the rows written this time, so a shorter bet list leaves no
            // stale rows.
            PageHepler.RemoveMoreoutItem(index, StakeList);
            if (protectedIndex != -1)
            {
                // The scroll is deferred to a coroutine instead of running inside Refresh.
                StartCoroutine(MoveTo(protectedIndex));
            }
        }

        private System.Collections.IEnumerator MoveTo(int index)
        {
            // Waits for the end of the frame so the rows set during Refresh are in place before
            // ScrollRect.MoveTo jumps to the index.
            yield return Yielders.EndOfFrame;
            ScrollRect.MoveTo(index, 10);
        }

        /// <summary>
        /// Builds the stage label. Champion bets use ChampionGuess. Group types A..D use
        /// GroupMatchEntranceTitle with the group letter and 4,2, or with 8,4 when Stage divided by
        /// 100 equals 824. For example, Stage 82403 gives 824 and the 8,4 pair, while Stage 42201
        /// gives 422 and 4,2. Each finals type maps to a fixed key, and any other type yields an
        /// empty string.
        /// </summary>
        private string GetStakeType(ChampionsLeagueStake stake)
        {
            if(stake.StakeType == ChampionsLeagueStakeType.byChanmpions)
            {
                return LanguageManager.GetValue("ChampionGuess");
            }

            if (stake.GroupType >= ChampionsLeague_GroupType.A && stake.GroupType <= ChampionsLeague_GroupType.D)
            {
                string groupTypeStr = groupTypeStrs[(int)stake.GroupType];
                if (stake.Stage / 100 != 824)
                {
                    return LanguageManager.GetValue("GroupMatchEntranceTitle", groupTypeStr, 4, 2);
                }
                else
                {
                    return LanguageManager.GetValue("GroupMatchEntranceTitle", groupTypeStr, 8, 4);
                }
            }
            else if (stake.GroupType == ChampionsLeague_GroupType.FinalsCompetition_824)
            {
                return LanguageManager.GetValue("FinalMatchEntranceTitle", 8, 4);
            }
            else if (stake.GroupType == ChampionsLeague_GroupType.FinalsCompetition_422)
            {
                return LanguageManager.GetValue("FinalMatchEntranceTitle", 4, 2);
            }
            else if (stake.GroupType == ChampionsLeague_GroupType.FinalsCompetition_Championships)
            {
                return LanguageManager.GetValue("Final1stPlaceMatch");
            }
            else if (stake.GroupType == ChampionsLeague_GroupType.FinalsCompetition_ThirdMatch)
            {
                return LanguageManager.GetValue("Final3rdPlaceMatch");
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
