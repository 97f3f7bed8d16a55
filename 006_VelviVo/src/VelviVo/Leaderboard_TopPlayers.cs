/*
 * Shows the current season's top-player list, the top three of the last season and a season
 * countdown. On bring-in it registers for leaderboard and profile messages and requests the list
 * from LeaderboardManager. The data comes back through "UpdatePlayerLeaderboard" into
 * UpdateLeaderboard, which fills the last-season rows at once and the main list through a
 * coroutine. The main list is spread over frames and has hidden spacer rows placed after ranks 10
 * and 50. Tapping another player's row opens an info bubble. OnDismiss undoes each subscription
 * and stops the countdown and fill coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class Leaderboard_TopPlayers : AbstractPage<Leaderboard_TopPlayersModel>
    {
        public ScrollRect scroll;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            if(scroll != null)
            {
                // A normalized position of 1 is the top of a Unity ScrollRect, so each bring-in
                // starts at rank 1.
                scroll.verticalNormalizedPosition = 1.0f;
            }

            Messenger<Leaderboard[], int, Leaderboard[], int, bool>.AddListener("UpdatePlayerLeaderboard", UpdateLeaderboard);
            Messenger.AddListener("UserProfileUpdate", RefreshRankReward);

            StandardModel.Season = UIDataUtils.GetSeasonTime(ProfileMgr.SeasonProfile.StartAt);
            StandardModel.LastSeason = UIDataUtils.GetSeasonTime(ProfileMgr.SeasonProfile.GetLastStartAt());
            // The flag stays false until UpdateLeaderboard receives data for this request.
            StandardModel.IsFullFilled = false;
            MonoSingletonAC<LeaderboardManager>.Inst.GetTopPlayersLeaderboard();

            this.StandardModel.LeaderboardItemList.OnItemSelect += LeaderboardItemListOnItemSelect;

            // The countdown loop never ends by itself; StopAllCoroutines in OnDismiss stops it.
            StartCoroutine(RefreshEverySec());
            RefreshRankReward();
        }

        //刷新赛季奖励
        private void RefreshRankReward()
        {
            // A non-empty reward string from the last season is what sets HasSeasonReward.
            StandardModel.HasSeasonReward = !string.IsNullOrEmpty(ProfileMgr.MedalProfile.GetLastSeasonRankReward());
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger<Leaderboard[], int, Leaderboard[], int, bool>.RemoveListener("UpdatePlayerLeaderboard", UpdateLeaderboard);
            this.StandardModel.LeaderboardItemList.OnItemSelect -= LeaderboardItemListOnItemSelect;
            Messenger.RemoveListener("UserProfileUpdate", RefreshRankReward);
            StopAllCoroutines();
        }

        /// <summary>
        /// This offset goes into the bubble parameters as "posOffset".
        /// </summary>
        public Vector2 bubblePosToMiddle = Vector2.zero;
        private void LeaderboardItemListOnItemSelect(ItemContext itemcontext)
        {
            LeaderboardItemContext item = itemcontext as LeaderboardItemContext;
            // Selecting your own row shows no bubble. Both branches clear SelectedItem, so no row
            // stays selected.
            if (item != null && item.PlayerId == UserProfile.Inst.id)
            {
                this.StandardModel.LeaderboardItemList.SelectedItem = null;
                return;
            }

            if (item != null)
            {
                MonoSingletonAC<BubbleManager>.Inst.Show("LeaderboardBubble", BubbleDirection.Down, PageParam.Hash("alias", item.UserAlias, 
                                                                                                         "playerId", item.PlayerId, 
                                                                                                         "hasAirbase", item.hasAirbase, 
                                                                                                         "teamId", item.teamId,
                                                                                                         "ppName", ParentPage.name,
                                                                                       "posOffset", bubblePosToMiddle));
            }
        
            this.StandardModel.LeaderboardItemList.SelectedItem = null;
        }

        IEnumerator RefreshEverySec()
        {
            while(true)
            {
                // The remaining time is the season end minus the server time, formatted again each
                // second.
                StandardModel.SeasonLeftTime = TimeFormatter.FormatTime(ProfileMgr.SeasonProfile.EndAtUnixTime - MonoSingleton<TimeManager>.Inst.ServerTime);
                yield return Yielders.GetWaitForSeconds(1);
            }
        }

        private void UpdateLeaderboard(IList<Leaderboard> topPlayers, int topPlayerLength,
            IList<Leaderboard> lastTopPlayers, int lastTopPlayerLength, bool needRefresh)
        {
            // StartCoroutine needs an active GameObject, so data that arrives while the page is
            // hidden is dropped. IsFullFilled then stays false.
            if(gameObject.activeInHierarchy)
            {
                StandardModel.IsFullFilled = true;
                UpdateLastSeasonLeaderboard(lastTopPlayers, lastTopPlayerLength);
                StartCoroutine(UpdatePage_Coroutine(topPlayers, topPlayerLength));
            }
        }


        IEnumerator UpdatePage_Coroutine(IList<Leaderboard> topPlayers, int length)
        {
            int index = 0;
            int invisibleCount = 0;

            var model = this.StandardModel.LeaderboardItemList;

            /**
            那边传过来的数据是 按排名从1- 70排序的
            但是这一堆项目对应的排名 会在 10 > 50 > 70 间隔
            假如xxx数组没有数据了 那么那条项目就不见了
            */
            for (index = 0; index < length; ++index)
            {
                // The list yields one frame after every 10 rows, so 70 rows are filled across 7
                // frames.
                if (index > 0 && index % 10 == 0)
                {
                    yield return null;
                }

                // Worked example with 70 players: data 0–9 go to slots 0–9. At index 10, spacer
                // slot 10 is hidden and data 10 goes to slot 11. At index 50, spacer slot 51 is
                // hidden and data 50 goes to slot 52. Data 69 ends in slot 71.
                if(index == 10 && topPlayers.Count > 10 || index == 50 && topPlayers.Count > 50)
                {
                    LeaderboardItemContext dummyItem = model.GetOrAddItem(index + invisibleCount); 
                    dummyItem.Active = false;
                    invisibleCount++;
                }

                var item = model.GetOrAddItem(index + invisibleCount);
                DisplayLeaderboardItem(item, topPlayers[index], index);
            }

            // Slots left over from a longer earlier list are hidden, starting right after the last
            // filled slot.
            for (int i = index + invisibleCount; i < model.Count; ++i)
            {
                var item = model.GetOrAddItem(i);
                item.Active = false;
            }
        }

        private void DisplayLeaderboardItem(LeaderboardItemContext item, Leaderboard dataItem, int index)
        {
            // The rank comes from the data index, not the slot, so the spacer rows do not shift
            // the displayed ranks.
            item.Rank = index + 1;
            item.RankSprite = UIDataUtils.GetRankIcon(item.Rank);
            item.SeasonIcon = UIDataUtils.GetRankSprite(CfgDataCollection.GetRankEtcCfgData().GetRank(dataItem.Medal));
            item.UserAlias = dataItem.UserAlias;
            item.VSPoint = dataItem.Medal;
            item.Level = CfgDataCollection.GetExpCfgData().GetLevel(dataItem.Exp);
            item.BKGColor = Color.white;

            var myself = UserProfile.Inst.IsMe(dataItem.PlayerId);
            item.BKGSprite = UIDataUtils.GetRankItemBKGIcon(index, myself);
            item.PlayerId = dataItem.PlayerId;
            item.teamId = dataItem.TeamId;
            // A player counts as VIP while their VipTime is later than the current server
            // timestamp.
            item.IsVip = dataItem.VipTime > MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            item.AliasType = PageHepler.GetAliasType(item.IsVip, dataItem.HasSMPrivilege);
            item.hasAirbase = dataItem.HasAirbase;
            item.Active = true;
        }

        private void UpdateLastSeasonLeaderboard(IList<Leaderboard> lastTopPlayers, int length)
        {
            // Exactly three slots are created or reused on every update, no matter how long the
            // list is.
            var model = this.StandardModel.LastSeasonList;

            const int ShowLen = 3; //只展示三个
            for (int i = 0; i < ShowLen; ++i)
            {
                LastSeasonItemContext item = model.GetOrAddItem(i);

                // With length 2, slots 0 and 1 show "1.<alias>" and "2.<alias>", and slot 2 is
                // hidden.
                if (i < length)
                {
                    DisplayLastSeasonLeaderboardItem(item, lastTopPlayers[i], i);
                }
                else
                {
                    item.Active = false;
                }
            }

            this.StandardModel.IsLastSeasonEmpty = length <= 0;
        }

        private void DisplayLastSeasonLeaderboardItem(LastSeasonItemContext item, Leaderboard dataItem, int index)
        {
            item.UserAlias = (index + 1).ToString() + "." + dataItem.UserAlias;
            item.VSPoint = dataItem.Medal;
            item.Active = true;
        }
    }

}
