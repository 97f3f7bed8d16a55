/*
 * Shows the local team's player ranking as a scrolling list of AirBasePlayerRankItem rows. Each
 * bring-in scrolls to the top and then requests rank data from the server. It does so only if 30
 * seconds have passed or the season id has changed; otherwise it redraws from the cached result.
 * Tapping another player's row opens the leaderboard bubble for that player. The selection handler
 * and the parent pop page's title flag are set on bring-in and undone on dismiss.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Dravinix;
using VelviVo;

namespace VelviVo
{
    public class AirBaseRank_TeamPlayerRank : AbstractPage
    {
        public ScrollRect scroll;

        /// <summary>
        /// Starting at -120 makes the first check pass, because -120 + 30 is already below any
        /// value of realtimeSinceStartup.
        /// </summary>
        private float _lastGetTime = -120f;

        private float _syncInterval = 30f;

        private IDictionary<string, object> cacheData = null;
        public UnityEngine.Vector2 bubblePosToMiddle = UnityEngine.Vector2.zero;

        private readonly UIBinding.Property<bool> _privateNoItemProperty = new UIBinding.Property<bool>();
        public bool NoItem
        {
            get => _privateNoItemProperty.GetValue();
            set => _privateNoItemProperty.SetValue(value); 
        }
        
        private int _lastSeasonId = 0;

        private readonly UIBinding.Collection<AirBasePlayerRankItem> _privateItemList = new UIBinding.Collection<AirBasePlayerRankItem>();
        public UIBinding.Collection<AirBasePlayerRankItem> ItemList => _privateItemList;

        public override void OnCreate()
        {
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

        private void GetTopPlayers()
        {
            // Example: the last fetch was at 100 seconds, it is now 125, and the season is
            // unchanged. Since 130 is not below 125, cached data is reused; at 131 a new request
            // goes out. Time and season are recorded before the request, so a request that never
            // succeeds still holds off the next one for 30 seconds.
            if ((_lastGetTime + _syncInterval < UnityEngine.Time.realtimeSinceStartup) || _lastSeasonId != ProfileMgr.AirbaseSeasonProfile.ServerSeasonId)
            {
                _lastSeasonId = ProfileMgr.AirbaseSeasonProfile.ServerSeasonId;
                _lastGetTime = UnityEngine.Time.realtimeSinceStartup;
                AsyncJsonRPC.Request("AirbaseLogic:GetMyTeamRankInfo").OnRequestSuccess((result) =>
                {
                    UpdateLeaderboard(result);
                });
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
            // The raw dictionary is cached before parsing, so a later bring-in within the interval
            // redraws these same rows.
            cacheData = dict;
            if (dict.TryGetValue("TeamRankInfo", out object obj))
            {
                if(obj is List<object> list)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        var cell = list[i]as List<object>;
                        // Rows are written in place by list index, and
                        // PageHepler.RemoveMoreoutItem then receives the new count. If
                        // TeamRankInfo is present but not a List<object>, neither the rows nor
                        // NoItem change.
                        UIBinding.UIBindingHelper.GetItem<AirBasePlayerRankItem>(i,ItemList).FillData(i, cell);
                    }
                    
                    PageHepler.RemoveMoreoutItem(list.Count, ItemList);
                    NoItem = list.Count == 0;
                }
            }
            else
            {
                NoItem = true;
            }
        }

        private void OnItemSelect(UIBinding.ItemContext itemcontext)
        {
            AirBasePlayerRankItem item = itemcontext as AirBasePlayerRankItem;
            if (item != null)
            {
                // Tapping one's own row only clears the selection. Any other row opens a bubble
                // carrying its alias, ids, the parent page name and the configured offset.
                if(item.PlayerId == Singleton<UserProfile>.Inst.id)
                {
                    ItemList.SelectedItem = null;
                    return;
                }
                PageParam param = PageParam.Hash(
                    "alias", item.UserAlias,
                    "playerId", item.PlayerId,
                    "teamId", item.TeamId,
                    "ppName", ParentPage.name,
                    "posOffset", bubblePosToMiddle);

                MonoSingletonAC<BubbleManager>.Inst.Show("LeaderboardBubble", BubbleDirection.TopRight, param);
            }
            ItemList.SelectedItem = null;
        }
    }
}
