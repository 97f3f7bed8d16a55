/*
 * Shows a season reward popup. The page reads a rank and a receive flag from its parameters,
 * builds a title and tip text for that rank, and fills RewardList with one item per reward in that
 * rank's config entry. Each item gets an icon, a localized name and a scale chosen by reward type.
 * When no active season is found, the page hides itself before the list is built. After the page
 * finishes opening it records the season id on the local profile, and the receive button closes
 * the page and opens the task popup.
 */
using System;
using UIBinding;
using VelviVo;

using UnityEngine;
using UnityEngine.UI;
using Dravinix;





namespace VelviVo
{
    /// <summary>
    /// Display state for one reward cell: icon, icon scale, text and whether the cell is drawn as
    /// an avatar.
    /// </summary>
    public class ChampionsRewardShowItem : ItemContext
    {
        private readonly Property<string> _privateIconProperty = new Property<string>();
        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value, false); }
        }
        
        private readonly Property<Vector3> _privateIconScaleProperty = new Property<Vector3>();
        public Vector3 IconScale
        {
            get { return _privateIconScaleProperty.GetValue(); }
            set { _privateIconScaleProperty.SetValue(value, false); }
        }

        private readonly Property<string> _privateRewardDesProperty = new Property<string>();
        public string RewardDes
        {
            get { return _privateRewardDesProperty.GetValue(); }
            set { _privateRewardDesProperty.SetValue(value, false); }
        }

        private readonly Property<bool> _privateIsAvatarProperty = new Property<bool>();
        public bool IsAvatar
        {
            get { return _privateIsAvatarProperty.GetValue(); }
            set { _privateIsAvatarProperty.SetValue(value, false); }
        }
    }
    public class PopPage_ChampionsRewardShow : AbstractPage
    {
        /// <summary>
        /// Active season id captured in OnBringIn and recorded by OnFinishBringIn; it stays 0 if no
        /// season was found.
        /// </summary>
        private int SeasonId;
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }
        
        /// <summary>
        /// Picks the title: the rank-specific title when true, the generic honor title when false.
        /// </summary>
        private readonly Property<bool> _privateIsReceiveProperty = new Property<bool>();
        public bool IsReceive
        {
            get { return _privateIsReceiveProperty.GetValue(); }
            set { _privateIsReceiveProperty.SetValue(value, false); }
        }
        
    
        private readonly Property<string> _privateRewardTipsProperty = new Property<string>();
        public string RewardTips
        {
            get { return _privateRewardTipsProperty.GetValue(); }
            set { _privateRewardTipsProperty.SetValue(value, false); }
        }
        
        private readonly Collection<ChampionsRewardShowItem> _privateRewardList = new Collection<ChampionsRewardShowItem>();
        public Collection<ChampionsRewardShowItem> RewardList
        {
            get { return _privateRewardList; }
        }
        
        private readonly Property<int> _privateSeasonRankProperty = new Property<int>();
        public int SeasonRank
        {
            get { return _privateSeasonRankProperty.GetValue(); }
            set { _privateSeasonRankProperty.SetValue(value, false); }
        }
        public override void OnCreate()
        {

        }

        public override void OnBringIn()
        {
            // Rank must be set first, because GetRankTitle and GetRankDesc both branch on it.
            SeasonRank = Param.GetInt("seasonRank");
            IsReceive = Param.Get<bool>("isReceive");
            if (IsReceive)
            {
                Title  = LocalizeUtils.ToTitleUpper(GetRankTitle());
            }
            else
            {
                Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("HonorDisplayTitle"));
            }
            
            RewardTips = GetRankDesc();
            
            // Rewards are looked up before the season check; the season is needed only for reward
            // names and for the profile record.
            var rwd = CfgDataCollection.GetChampionsLeagueRankRwdCfgData().GetRwdBySesonRank(SeasonRank);
            var season = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
            if (season == null)
            {
                Hide(true);
                return;
            }
            SeasonId = season.SeasonId;
            // Indices run from 0 to Count-1, and the RemoveMoreoutItem call after the loop
            // receives the same count; for example, 3 rewards fill indices 0 to 2.
            int index = 0;
            foreach (var cost in rwd.Rewards)
            {
                var itemCtx = UIBindingHelper.GetItem<ChampionsRewardShowItem>(index++, RewardList);
                itemCtx.Icon = UIDataUtils.GetChampionsRewardIcon(cost.CostType);
                itemCtx.RewardDes = LocalizeUtils.GetChampionsRewardName(cost.CostType, SeasonId);
                itemCtx.IsAvatar = false;
                // Currency rewards get the amount appended and half scale; for example, 500
                // diamonds gives the name plus "x500". The three AV codes set IsAvatar with scale
                // 0.88, the JB groups get 0.8 and 1, and any other type leaves IconScale
                // unchanged.
                if (cost.CostType == "diamond" || cost.CostType == "HonorCoin")
                {
                    itemCtx.RewardDes += $"x{cost.CostValue}";
                    itemCtx.IconScale = Vector3.one * 0.5f;
                }
                else if (cost.CostType == "AV-202" || cost.CostType == "AV-203" || cost.CostType == "AV-204")
                {
                    itemCtx.IsAvatar = true;
                    itemCtx.IconScale = Vector3.one * 0.88f;
                }
                else if (cost.CostType == "JB-1" || cost.CostType == "JB-2" || cost.CostType == "JB-3")
                {
                    itemCtx.IconScale = Vector3.one * 0.8f;
                }
                else if (cost.CostType == "JB-4" || cost.CostType == "JB-5" || cost.CostType == "JB-6")
                {
                    itemCtx.IconScale = Vector3.one;
                }
            }
            PageHepler.RemoveMoreoutItem(rwd.Rewards.Count, RewardList);
        }

        /// <summary>
        /// Marks this season's reward popup as shown on the local profile before the base
        /// completion runs.
        /// </summary>
        public override void OnFinishBringIn()
        {
            ProfileMgr.LocalUserProfile.SetChampionsRwdCanReceivePopPageShow(SeasonId);
            base.OnFinishBringIn();
        }

        /// <summary>
        /// Only ranks 1, 2, 3, 4, 8, 16 and 32 have a tip, each formatting the same message with a
        /// placement label. Any other rank, for example 5 or 100, gets an empty string.
        /// </summary>
        string GetRankDesc()
        {
            if (SeasonRank == 1)
            {
                return LanguageManager.GetValue("ReceiveChampionCupRewardTip", LanguageManager.GetValue("1stPlace"));
            }
            else if (SeasonRank == 2)
            {
                return LanguageManager.GetValue("ReceiveChampionCupRewardTip", LanguageManager.GetValue("2ndPlace"));
            }
            else if (SeasonRank == 3)
            {
                return LanguageManager.GetValue("ReceiveChampionCupRewardTip", LanguageManager.GetValue("3rdPlace"));
            }
            else if (SeasonRank == 4)
            {
                return LanguageManager.GetValue("ReceiveChampionCupRewardTip", LanguageManager.GetValue("4thPlace"));
            }
            else if (SeasonRank == 8)
            {
                return LanguageManager.GetValue("ReceiveChampionCupRewardTip", LanguageManager.GetValue("5To8Place"));
            }
            else if (SeasonRank == 16)
            {
                return LanguageManager.GetValue("ReceiveChampionCupRewardTip", LanguageManager.GetValue("9To16Place"));
            }
            else if (SeasonRank == 32)
            {
                return LanguageManager.GetValue("ReceiveChampionCupRewardTip", LanguageManager.GetValue("17To32Place"));
            }

            return "";
        }

        /// <summary>
        /// Uses the active season id in the title and falls back to 1 when no season is active.
        /// Ranks outside 1, 2, 3, 4, 8, 16 and 32 get the Top100Rewards title.
        /// </summary>
        string GetRankTitle()
        {
            var season = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
            int seasonId = 1;
            if (season != null)
            {
                seasonId = season.SeasonId;
            }
            if (SeasonRank == 1)
            {
                return  LanguageManager.GetValue("1stPlaceRewardTitle", seasonId);
            }
            else if (SeasonRank == 2)
            {
                return LanguageManager.GetValue("2ndPlaceRewardTitle", seasonId);
            }
            else if (SeasonRank == 3)
            {
                return LanguageManager.GetValue("3rdPlaceRewardTitle", seasonId);
            }
            else if (SeasonRank == 4)
            {
                return LanguageManager.GetValue("4thPlaceRewardTitle", seasonId);
            }
            else if (SeasonRank == 8)
            {
                return LanguageManager.GetValue("5To8PlaceRewardTitle", seasonId);
            }
            else if (SeasonRank == 16)
            {
                return LanguageManager.GetValue("9To16PlaceRewardTitle", seasonId);
            }
            else if (SeasonRank == 32)
            {
                return LanguageManager.GetValue("17To32PlaceRewardTitle", seasonId);
            }
            else {
                return LanguageManager.GetValue("Top100Rewards", seasonId);
            }
        }

        /// <summary>
        /// Closes this popup first, then opens the task popup with Index 2.
        /// </summary>
        public void OnTapGoToReceive()
        {
            Hide(true);
            PageMgr.ShowPopPage("PopPage_ChampionsTask",PageParam.Hash("Index",2));
        }

        protected override void OnTapClose()
        {
            Hide(true);
        }
    }
}
