/*
 * Lists other players the local player can challenge at the airbase. OnBringIn scrolls to the top
 * and sets the title and the remaining-challenge tip. It then calls OnTapRefresh, which requests
 * the player list from the server and fills ItemList with one row per other player. OnCreate must
 * run first, because both paths use the cached ScrollRect.
 */
namespace VelviVo
{
    using System.Collections.Generic;
    using Dravinix.Aot;
    using Dravinix;
    using UIBinding;
    using UnityEngine.UI;

    public class PopPage_AirbaseChallenge : AbstractPage
    {
        public Collection<AirbaseChallengeItem> ItemList { get; } = new Collection<AirbaseChallengeItem>();

        public bool Silence
        {
            get
            {
                return _privateSilenceProperty.GetValue();
            }
            set
            {
                _privateSilenceProperty.SetValue(value);
            }
        }
        public bool CloseVisible
        {
            get
            {
                return _privateCloseVisibleProperty.GetValue();
            }
            set
            {
                _privateCloseVisibleProperty.SetValue(value);
            }
        }
        public string Title
        {
            get
            {
                return _privateTitleProperty.GetValue();
            }
            set
            {
                _privateTitleProperty.SetValue(value);
            }
        }

        public bool NoItem
        {
            get
            {
                return _privateNoItemProperty.GetValue();
            }
            set
            {
                _privateNoItemProperty.SetValue(value);
            }
        }

        public string Tip
        {
            get
            {
                return _privateTipProperty.GetValue();
            }
            set
            {
                _privateTipProperty.SetValue(value);
            }
        }

        public async void OnTapRefresh()
        {
            // A failed request leaves the rows, the scroll position and NoItem unchanged.
            var result = await Client.BlockedRequest("AirbaseLogic:GetChallengePlayers");
            if (result.Success)
            {
                // A vertical normalized position of 1.0 scrolls a ScrollRect to the top.
                _scrollRect.verticalNormalizedPosition = 1.0f;
                // Each entry must be a Dictionary<string, object>, or the cast below throws.
                List<object> playersArray = (List<object>)DataUtil.TryGetList(result, "#Players") ?? new List<object>();
                // Counts shown rows separately from i, so skipping the local player's own entry
                // leaves no gap.
                int index = 0;
                for (var i = 0; i < playersArray.Count; i++)
                {
                    Dictionary<string, object> playerInfo = (Dictionary<string, object>)playersArray[i];
                    int playerId = DataUtil.TryGetInt(playerInfo, "PlayerId");
                    if (playerId != Singleton<UserProfile>.Inst.id)
                    {
                        AirbaseChallengeItem item = UIBindingHelper.GetItem<AirbaseChallengeItem>(index++, ItemList);
                        int seasonScore = DataUtil.TryGetInt(playerInfo, "SeasonScore");
                        // Only the star count is used; it selects the rank icon.
                        CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(seasonScore, out int star);

                        item.PlayerId = playerId;
                        item.AirbaseRankIcon = UIDataUtils.GetAirBaseSeasonLevelIcon(star);
                        item.Rank = DataUtil.TryGetInt(playerInfo, "Rank");
                        item.UserAlias = DataUtil.TryGetString(playerInfo, "UserAlias");
                        int vip = DataUtil.TryGetInt(playerInfo, "Vip");
                        // Vip holds an expiry time; the player counts as VIP while it is later
                        // than the server timestamp.
                        item.IsVip = vip > TimeManager.Inst.ServerTimestamp;
                        int szz = DataUtil.TryGetInt(playerInfo, "SznMan");
                        item.AliasType = PageHepler.GetAliasType(item.IsVip, (szz == 1));
                        int expVal = DataUtil.TryGetInt(playerInfo, "Exp");
                        item.Level = CfgDataCollection.GetExpCfgData().GetLevel(expVal);
                        // The top three ranks get a medal icon; for example, rank 2 gives
                        // "Ranking_NO2_2".
                        if (item.Rank <= 3)
                        {
                            item.IconRank = string.Format("Ranking_NO{0}_2", item.Rank);
                        }
                    }
                }
                
                // Uses the number of rows actually filled, which excludes the local player.
                PageHepler.RemoveMoreoutItem(index, ItemList);
                // Set from the server's entry count, before the local player is skipped.
                NoItem = playersArray.Count == 0;
            }
        }
        
        public override void OnCreate()
        {
            _scrollRect = GetComponentInChildren<ScrollRect>();
        }

        public override async void OnBringIn()
        {
            _scrollRect.verticalNormalizedPosition = 1.0f;
            Title = LanguageManager.GetValue("AirBaseChallenge");
            // The remaining challenge count comes from the local profile and is formatted into the
            // localised text.
            Tip = LanguageManager.GetValue("ChallengeTimes", ProfileMgr.AirbaseProfile.LeftChallengedCount);
            CloseVisible = true;
            OnTapRefresh();
        }

        private ScrollRect _scrollRect;
        private readonly BoolProperty _privateSilenceProperty = new BoolProperty();
        private readonly BoolProperty _privateCloseVisibleProperty = new BoolProperty();
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly BoolProperty _privateNoItemProperty = new BoolProperty();
        private readonly Property<string> _privateTipProperty = new Property<string>();
    }
}
