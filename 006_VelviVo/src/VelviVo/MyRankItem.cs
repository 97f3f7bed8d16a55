/*
 * Bindable context for one league rank row on the ladder page. SetUp fills the rank's titles,
 * icons, minimum points and alternating background from config. It also builds one
 * LeagueMedalStageRewardContext per display reward of that rank, spread across the row's medal
 * range. IsMyCurrentRank marks the row as the player's own when the player is in season and the
 * current medal total maps to this rank. RefreshState pushes the latest medal count to the row and
 * to each of its stage rewards. Clicking the row opens a chest-info popup for its rank.
 */
using UIBinding;
using Dravinix;
using UnityEngine;

namespace VelviVo
{
    public class MyRankItem : ItemContext {
        IntProperty _privateRankProperty = new IntProperty();

        Property<string> _privateLeagueRankProperty = new Property<string>();

        Property<string> _privateLeagueNameProperty = new Property<string>();

        IntProperty _privateMedalValueProperty = new IntProperty();

        Property<string> _privateRankIconProperty = new Property<string>();

        Property<string> _privateBgIconProperty = new Property<string>();

        BoolProperty _privateMyselfProperty = new BoolProperty();

        BoolProperty _privateAnimEnableProperty = new BoolProperty();

        IntProperty _privateStageMedalProperty = new IntProperty();

        IntProperty _privateMinStageMedalProperty = new IntProperty();

        Vector2Property _privateAnchorPosProperty = new Vector2Property();

        IntProperty _privateMaxStageMedalProperty = new IntProperty();

        BoolProperty _privateHasStageRewardProperty = new BoolProperty();

        Vector2Property _privateBgSizeProperty = new Vector2Property();

        Collection<LeagueMedalStageRewardContext> _privateStageRewardList = new Collection<LeagueMedalStageRewardContext>();

        public int Rank
        {
            get
            {
                return _privateRankProperty.GetValue();
            }
            set
            {
                this._privateRankProperty.SetValue(value);
            }
        }


        public string LeagueRank
        {
            get
            {
                return _privateLeagueRankProperty.GetValue();
            }
            set
            {
                this._privateLeagueRankProperty.SetValue(value);
            }
        }


        public string LeagueName
        {
            get
            {
                return _privateLeagueNameProperty.GetValue();
            }
            set
            {
                this._privateLeagueNameProperty.SetValue(value);
            }
        }


        public int MedalValue
        {
            get
            {
                return _privateMedalValueProperty.GetValue();
            }
            set
            {
                this._privateMedalValueProperty.SetValue(value);
            }
        }


        public string RankIcon
        {
            get
            {
                return _privateRankIconProperty.GetValue();
            }
            set
            {
                this._privateRankIconProperty.SetValue(value);
            }
        }


        public string BgIcon
        {
            get
            {
                return _privateBgIconProperty.GetValue();
            }
            set
            {
                this._privateBgIconProperty.SetValue(value);
            }
        }


        public bool Myself
        {
            get
            {
                return _privateMyselfProperty.GetValue();
            }
            set
            {
                this._privateMyselfProperty.SetValue(value);
            }
        }


        public bool AnimEnable
        {
            get
            {
                return _privateAnimEnableProperty.GetValue();
            }
            set
            {
                this._privateAnimEnableProperty.SetValue(value);
            }
        }


        public int StageMedal
        {
            get
            {
                return _privateStageMedalProperty.GetValue();
            }
            set
            {
                this._privateStageMedalProperty.SetValue(value);
            }
        }


        public int MinStageMedal
        {
            get
            {
                return _privateMinStageMedalProperty.GetValue();
            }
            set
            {
                this._privateMinStageMedalProperty.SetValue(value);
            }
        }


        public Vector2 AnchorPos
        {
            get
            {
                return _privateAnchorPosProperty.GetValue();
            }
            set
            {
                this._privateAnchorPosProperty.SetValue(value);
            }
        }


        public int MaxStageMedal
        {
            get
            {
                return _privateMaxStageMedalProperty.GetValue();
            }
            set
            {
                this._privateMaxStageMedalProperty.SetValue(value);
            }
        }


        public bool HasStageReward
        {
            get
            {
                return _privateHasStageRewardProperty.GetValue();
            }
            set
            {
                this._privateHasStageRewardProperty.SetValue(value);
            }
        }


        public Vector2 BgSize
        {
            get
            {
                return _privateBgSizeProperty.GetValue();
            }
            set
            {
                this._privateBgSizeProperty.SetValue(value);
            }
        }


        public Collection<LeagueMedalStageRewardContext> StageRewardList
        {
            get
            {
                return _privateStageRewardList;
            }
        }

        /// <summary>
        /// The popup receives only this row's rank, under the key "Rank".
        /// </summary>
        public override void Click()
        {
            PageMgr.ShowPopPage("PopPage_LeagueChestInfo", PageParam.Hash("Rank", Rank));
        }


        /// <summary>
        /// The page calls this once per rank in OnCreate, with the row's precomputed scroll offset.
        /// </summary>
        public void SetUp(int rank, UnityEngine.Vector2 anchorPos)
        {
            AnchorPos = anchorPos;
            RankEtcCfgData rankConfig = CfgDataCollection.GetRankEtcCfgData();

            Rank = rank;
            // Backgrounds alternate by parity: even ranks use "League_Bg02" and odd ranks use
            // "League_Bg01".
            BgIcon = Rank % 2 == 0 ?  "League_Bg02" : "League_Bg01";
            LeagueRank = LocalizeUtils.GetLeagueTitle(rank);
            LeagueName = LocalizeUtils.GetMilitaryRank(rank);
            MedalValue = rankConfig.GetMinVSPoint(rank);
            RankIcon = UIDataUtils.GetRankSprite(rank);

            // Out of season, no row is marked as the player's.
            Myself = ProfileMgr.MedalProfile.IsInSeason() && rank == rankConfig.GetRank(ProfileMgr.MedalProfile.GetCurrentSeasonMedal());

            int _rank = rank;
            var stageRewardCfg = CfgDataCollection.GetLeagueMedalStageRewardCfgData().GetDisplayRewardItemInStage(_rank);
            int Length = stageRewardCfg.Count;
            HasStageReward = Length > 0;
            // With no display rewards, the medal range and the StageRewardList are left untouched.
            if (HasStageReward)
            {
                // The first and last config entries set the range that every node in this row is
                // placed against.
                MinStageMedal = stageRewardCfg[0].needMedal;
                MaxStageMedal = stageRewardCfg[Length - 1].needMedal;

                for (int i = 0; i < Length; ++i)
                {
                    var cfgItem = stageRewardCfg[i];
                    // Each node also gets the total node count, which decides its line flag, and
                    // 967 as the width for its position.
                    UIBindingHelper.GetItem<LeagueMedalStageRewardContext>(i, StageRewardList).SetUp(cfgItem, _rank, cfgItem.node, Length, MinStageMedal, MaxStageMedal, 967);
                }
            }

            StageMedal = UserProfile.Inst.Medal;
        }

        /// <summary>
        /// Besides returning the flag, this resets AnimEnable and rewrites Myself, so calling it
        /// has side effects on the row.
        /// </summary>
        public bool IsMyCurrentRank()
        {
            AnimEnable = false;
            RankEtcCfgData rankConfig = CfgDataCollection.GetRankEtcCfgData();
            Myself = ProfileMgr.MedalProfile.IsInSeason() && Rank == rankConfig.GetRank(ProfileMgr.MedalProfile.GetCurrentSeasonMedal());
            return Myself;
        }

        /// <summary>
        /// The page calls this on bring-in and on each "UserProfileUpdate" message.
        /// </summary>
        public void RefreshState()
        {
            StageMedal = UserProfile.Inst.Medal;

            for (int i = 0; i < StageRewardList.Count; ++i)
            {
                StageRewardList.GetItem(i).RefreshState();
            }
        }
    }
}
