/*
 * Holds the display data for one row of an airbase leaderboard and fills it from one of two
 * sources. Every visible value sits in a UIBinding property behind a get/set pair. PlayerId and
 * TeamId are plain fields that the ranking pages read back when a row is tapped. FillData copies
 * one server row given as a positional list, and InitMyself builds the same row for the local
 * player from the profile managers. Both pick a medal sprite for low ranks and a number text
 * otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using VelviVo;

namespace VelviVo
{
    public class AirBasePlayerRankItem : UIBinding.ItemContext
    {
        /// <summary>
        /// Plain fields, not bound to the UI. FillData or InitMyself sets them, and the ranking
        /// pages later read them to compare with the local player and to fill the leaderboard
        /// bubble parameters.
        /// </summary>
        public int PlayerId;
        public int TeamId;
        
        private readonly UIBinding.Property<string> _privateBKGSpriteProperty = new UIBinding.Property<string>();
        public string BKGSprite
        {
            get => _privateBKGSpriteProperty.GetValue();
            set => _privateBKGSpriteProperty.SetValue(value); 
        }
        
        private readonly UIBinding.Property<Color> _privateBKGColorProperty = new UIBinding.Property<Color>();
        public Color BKGColor
        {
            get => _privateBKGColorProperty.GetValue();
            set => _privateBKGColorProperty.SetValue(value);
        }
        
        private readonly UIBinding.Property<int> _privateRankProperty = new UIBinding.Property<int>();
        public int Rank
        {
            get => _privateRankProperty.GetValue();
            set => _privateRankProperty.SetValue(value); 
        }
        
        private readonly UIBinding.Property<string> _privateRankSpriteProperty = new UIBinding.Property<string>();
        public string RankSprite
        {
            get => _privateRankSpriteProperty.GetValue();
            set => _privateRankSpriteProperty.SetValue(value);
        }
        
        private readonly UIBinding.Property<string> _privateRankDescProperty = new UIBinding.Property<string>();
        public string RankDesc
        {
            get => _privateRankDescProperty.GetValue();
            set => _privateRankDescProperty.SetValue(value);
        }
        
        private readonly UIBinding.Property<int> _privateLevelProperty = new UIBinding.Property<int>();
        public int Level
        {
            get => _privateLevelProperty.GetValue();
            set => _privateLevelProperty.SetValue(value);
        }
        
        private readonly UIBinding.Property<bool> _privateIsVipProperty = new UIBinding.Property<bool>();
        public bool IsVip
        {
            get => _privateIsVipProperty.GetValue();
            set => _privateIsVipProperty.SetValue(value);
        }
        
        private readonly UIBinding.Property<string> _privateUserAliasProperty = new UIBinding.Property<string>();
        public string UserAlias
        {
            get => _privateUserAliasProperty.GetValue();
            set => _privateUserAliasProperty.SetValue(value);
        }
        
        private readonly UIBinding.Property<int> _privateAliasTypeProperty = new UIBinding.Property<int>();
        public int AliasType
        {
            get => _privateAliasTypeProperty.GetValue();
            set => _privateAliasTypeProperty.SetValue(value);
        }
        
        private readonly UIBinding.Property<string> _privateScoreProperty = new UIBinding.Property<string>();
        public string Score
        {
            get => _privateScoreProperty.GetValue();
            set => _privateScoreProperty.SetValue(value);
        }
        
        private readonly UIBinding.Property<string> _privateLevelIconProperty = new UIBinding.Property<string>();
        public string LevelIcon
        {
            get => _privateLevelIconProperty.GetValue();
            set => _privateLevelIconProperty.SetValue(value);
        }
        
        /// <summary>
        /// FillData sets this from UserProfile.IsMe, while InitMyself always sets it true.
        /// AirBaseRank_TopPlayers reads it to find the local player's rank among the rows.
        /// </summary>
        public bool IsLocalPlayer { get; private set; }

        /// <summary>
        /// Reads the row by position: 0 player id, 1 rank, 2 score, 4 team id, 5 alias, 7
        /// experience, 8 VIP expiry timestamp, and 9 a flag that counts only when it converts to 1.
        /// Entries 3 and 6 are not read. A list with fewer than ten entries makes the indexer
        /// throw.
        /// </summary>
        public void FillData(int index, List<object> dataList)
        {
            PlayerId = Convert.ToInt32(dataList[0]);
            Rank = Convert.ToInt32(dataList[1]);
            int score = Convert.ToInt32(dataList[2]);
            TeamId = Convert.ToInt32(dataList[4]);
            UserAlias = dataList[5].ToString();
            int exp = Convert.ToInt32(dataList[7]);
            int vipTimeStamp = Convert.ToInt32(dataList[8]);
            // The level is derived from experience through the experience config rather than read
            // from the row.
            Level = CfgDataCollection.GetExpCfgData().GetLevel(exp);
            BKGColor = Color.white;
            bool isLocal = Singleton<UserProfile>.Inst.IsMe(PlayerId);
            IsLocalPlayer = isLocal;
            BKGSprite = UIDataUtils.GetRankItemBKGIcon(index, false);
            // VIP holds only while the expiry is still ahead of server time: expiry 1000 against
            // server time 900 is VIP, but 900 against 900 is not.
            IsVip = vipTimeStamp > MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            AliasType = PageHepler.GetAliasType(IsVip, Convert.ToInt32(dataList[9]) == 1);
            Score = score.ToString();
            // GetProgress is called only for its out parameter; the season stage id it yields
            // selects the level icon.
            CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(score, out int seasonStageId);
            LevelIcon = UIDataUtils.GetAirBaseSeasonLevelIcon(seasonStageId);
            // Rank 3 or less, including 0 or a negative value, gets a sprite name, so rank 2
            // becomes "Ranking_NO2_2". Any higher rank is shown as plain text.
            if (Rank <= 3)
            {
                RankSprite = $"Ranking_NO{Rank}_2";
            }
            else
            {
                RankDesc = Rank.ToString();
            }
        }
        
        /// <summary>
        /// Builds the local player's row from profile data instead of a server list. The caller
        /// supplies only the rank, and AirBaseRank_TopPlayers passes Int32.MaxValue when none of
        /// its rows belongs to the local player.
        /// </summary>
        public void InitMyself(int rank)
        {
            PlayerId = Singleton<UserProfile>.Inst.PlayerId;
            Rank = rank;
            TeamId = ProfileMgr.TeamProfile.TeamId;
            UserAlias = Singleton<UserProfile>.Inst.UserAlias;
            Level = Singleton<UserProfile>.Inst.Level;
            BKGColor = Color.white;
            IsLocalPlayer = true;
            BKGSprite = UIDataUtils.GetRankItemBKGIcon(0, true);
            IsVip = ProfileMgr.VipProfile.ExpireTime > MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            AliasType = PageHepler.GetAliasType(IsVip, ProfileMgr.SeasonManualProfile.HasPrivilege());
            Score = ProfileMgr.AirbaseProfile.SeasonScore.ToString();
            CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(ProfileMgr.AirbaseProfile.SeasonScore, out int seasonStageId);
            LevelIcon = UIDataUtils.GetAirBaseSeasonLevelIcon(seasonStageId);
            if (Rank <= 3)
            {
                RankSprite = $"Ranking_NO{Rank}_2";
            }
            else
            {
                // The Int32.MaxValue sentinel shows the localized NotListed text instead of a
                // number.
                if(Rank == Int32.MaxValue)
                {
                    RankDesc = LanguageManager.GetValue("NotListed");
                }
                else
                {
                    RankDesc = Rank.ToString();
                }
            }
        }


    }
}
