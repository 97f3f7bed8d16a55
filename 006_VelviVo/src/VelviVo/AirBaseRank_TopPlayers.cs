/*
 * Shows the airbase top-player leaderboard together with a separate row for the local player,
 * bound to myRankView. On bring-in it scrolls to the top and awaits a blocking request for the top
 * list, but only if 30 seconds have passed or the season id has changed. Otherwise it redraws from
 * the cached dictionary. Each redraw fills the list rows and notes the local player's rank if a
 * row belongs to them. It then rebuilds the separate row from that rank. Tapped rows open the
 * leaderboard bubble with both ranks.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Dravinix;
using VelviVo;

namespace VelviVo
{
    public class AirBaseRank_TopPlayers : AbstractPage
    {
        public ScrollRect scroll;
        public UIBinding.ItemModelView myRankView;

        private float _lastGetTime = -120f;

        private int _lastSeasonId;

        private float _syncInterval = 30f;

        /// <summary>
        /// Model for the pinned local-player row. It is bound to myRankView once in OnCreate and
        /// refreshed on every UpdateLeaderboard.
        /// </summary>
        private readonly AirBasePlayerRankItem _myRankModel = new AirBasePlayerRankItem();

        private IDictionary<string, object> cacheData = null;
        public UnityEngine.Vector2 bubblePosToMiddle = UnityEngine.Vector2.zero;

        private readonly UIBinding.Property<bool> _privateNoItemProperty = new UIBinding.Property<bool>();
        public bool NoItem
        {
            get => _privateNoItemProperty.GetValue();
            set => _privateNoItemProperty.SetValue(value); 
        }

        private readonly UIBinding.Collection<AirBasePlayerRankItem> _privateItemList = new UIBinding.Collection<AirBasePlayerRankItem>();
        public UIBinding.Collection<AirBasePlayerRankItem> ItemList => _privateItemList;

        /// <summary>
        /// The local player's rank from the latest redraw, or Int32.MaxValue when none of the rows
        /// belongs to them.
        /// </summary>
        private int _myRank;

        public override void OnCreate()
        {
            myRankView.SetContext(_myRankModel);
        }

        public override void OnBringIn()
        {
            if (scroll != null)
            {
                scroll.verticalNormalizedPosition = 1.0f;
            }
            GetTopPlayers();
            ItemList.OnItemSelect += OnItemSelect;
            PopPage_AirbaseRank ppRank = PageMgr.GetExistedPage("PopPage_AirbaseRank") as PopPage_AirbaseRank;
            if (ppRank != null)
            {
                ppRank.ShowTitle = true;
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            ItemList.OnItemSelect -= OnItemSelect;
            PopPage_AirbaseRank ppRank = PageMgr.GetExistedPage("PopPage_AirbaseRank") as PopPage_AirbaseRank;
            if (ppRank != null)
            {
                ppRank.ShowTitle = false;
            }
        }

        private async void GetTopPlayers()
        {
            if ((_lastGetTime + _syncInterval < UnityEngine.Time.realtimeSinceStartup) || _lastSeasonId != ProfileMgr.AirbaseSeasonProfile.ServerSeasonId)
            {
                _lastSeasonId = ProfileMgr.AirbaseSeasonProfile.ServerSeasonId;
                _lastGetTime = UnityEngine.Time.realtimeSinceStartup;
                // The result is awaited here, so UpdateLeaderboard runs only after the request
                // returns. Because the timestamp is already set, a repeat bring-in within 30
                // seconds, before any data is cached, shows nothing.
                JsonRPCResult result = await Client.BlockedRequest("AirbaseLogic:GetTop200Rank");
                UpdateLeaderboard(result);
            }
            else
            {
                if (cacheData != null)
                {
                    UpdateLeaderboard(cacheData);
                }
            }
        }

        private void UpdateLeaderboard(IDictionary<string, object> dict)
        {
            cacheData = dict;
            // Reset before scanning so that a player no longer in the list shows NotListed.
            // Example: if the local row carries rank 57, _myRank ends at 57; with no local row it
            // stays Int32.MaxValue.
            _myRank = Int32.MaxValue;
            if (dict.TryGetValue("TopPlayers", out object obj))
            {
                if(obj is List<object> list)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        var cell = list[i] as List<object>;
                        AirBasePlayerRankItem image = UIBinding.UIBindingHelper.GetItem<AirBasePlayerRankItem>(i,ItemList);
                        image.FillData(i, cell);
                        if (image.IsLocalPlayer)
                        {
                            //找到自己的排名，用与计算距离
                            _myRank = image.Rank;
                        }
                    }

                    PageHepler.RemoveMoreoutItem(list.Count, ItemList);
                    NoItem = list.Count == 0;
                }
            }
            else
            {
                NoItem = true;
            }

            // This runs even when TopPlayers is missing, so the pinned row is refreshed from the
            // profiles on every redraw.
            _myRankModel.InitMyself(_myRank);
        }

        private void OnItemSelect(UIBinding.ItemContext itemcontext)
        {
            AirBasePlayerRankItem item = itemcontext as AirBasePlayerRankItem;
            if (item != null)
            {
                if(item.PlayerId == Singleton<UserProfile>.Inst.id)
                {
                    ItemList.SelectedItem = null;
                    return;
                }
                // Beyond what the team page sends, this adds hasAirbase, the local rank (possibly
                // Int32.MaxValue) and the tapped row's rank.
                PageParam param = PageParam.Hash(
                    "alias", item.UserAlias,
                    "playerId", item.PlayerId,
                    "teamId", item.TeamId,
                    "ppName", ParentPage.name,
                    "posOffset", bubblePosToMiddle,
                    "hasAirbase", true,
                    "myRank", _myRank,
                    "targetRank", item.Rank);

                MonoSingletonAC<BubbleManager>.Inst.Show("LeaderboardBubble", BubbleDirection.TopRight, param);
            }
            ItemList.SelectedItem = null;
        }
    }
}
