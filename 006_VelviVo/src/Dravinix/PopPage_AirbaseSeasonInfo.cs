/*
 * Fills a season info popup with one row per group in the season stage reward config. Each row
 * shows the level icons for the group's first and last entries, the big-level title of the first
 * entry and the first entry's parsed rewards.
 */
using DG.Tweening;
using Dravinix;
using Dravinix.Aot;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using System;
using System.Linq;
using GA;
using Dravinix.LanviRo;
using UObject = UnityEngine.Object;
using Dravinix.Logic;
using Dravinix.Singleton;
using ToolGood.Words;

namespace Dravinix
{
    public class PopPage_AirbaseSeasonInfo : VelviVo.PopPage_Info
    {
        public UIBinding.Collection<AirbaseSeasonInfoItem> ItemList { get; } = new UIBinding.Collection<AirbaseSeasonInfoItem>();

        public override void OnBringIn()
        {
            base.OnBringIn();

            var cfg = CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().DataList;

            var index = 0;
            foreach (var grouped in cfg)
            {
                var item = UIBinding.UIBindingHelper.GetItem<AirbaseSeasonInfoItem>(index++, ItemList);
                // Each group needs at least one entry; with a single entry, the same level icon
                // appears on both sides.
                item.Init(grouped[0], grouped[grouped.Count - 1]);
            }

            // Passes the group count on to RemoveMoreoutItem, matching the rows that were filled.
            VelviVo.PageHepler.RemoveMoreoutItem(cfg.Count, ItemList);
        }
    }

    public class AirbaseSeasonInfoItem : UIBinding.ItemContext
    {
        public string RankName
        {
            get { return _privateRankNameProperty.GetValue(); }
            set { _privateRankNameProperty.SetValue(value); }
        }

        public string RankL
        {
            get { return _privateRankLProperty.GetValue(); }
            set { _privateRankLProperty.SetValue(value); }
        }

        public string RankR
        {
            get { return _privateRankRProperty.GetValue(); }
            set { _privateRankRProperty.SetValue(value); }
        }

        private readonly UIBinding.Property<string> _privateRankNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateRankLProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateRankRProperty = new UIBinding.Property<string>();

        public UIBinding.Collection<VelviVo.AirBaseSeasonRankReward> RewardList { get; } = new UIBinding.Collection<VelviVo.AirBaseSeasonRankReward>();

        public void Init(AirBaseSeasonRewardCfgItem config, AirBaseSeasonRewardCfgItem nextConfig)
        {
            // GetProgress turns each required score into a level through its out parameter, and
            // that level chooses the icon.
            CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(config.RequireScore, out var curLevel);
            CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(nextConfig.RequireScore, out var nextLevel);

            RankL = UIDataUtils.GetAirBaseSeasonLevelIcon(curLevel);
            RankR = UIDataUtils.GetAirBaseSeasonLevelIcon(nextLevel);
            RankName = LocalizeUtils.GetAirBaseBigLevelTitle((int)config.SeasonBigLevel);

            var reward = CfgDataUtils.ParseRewardList(config.SeasonReward);
            // Reward cells are filled by index, and their count is then passed to
            // RemoveMoreoutItem.
            for (var i = 0; i < reward.Count; i++)
            {
                var item = reward[i];

                var rewardCell = UIBinding.UIBindingHelper.GetItem<VelviVo.AirBaseSeasonRankReward>(i, RewardList);
                rewardCell.Icon = UIDataUtils.GetRewardIcon(item.resId);
                rewardCell.Num = item.amount.ToString();
                rewardCell.ResId = item.resId;
            }

            VelviVo.PageHepler.RemoveMoreoutItem(reward.Count, RewardList);
        }
    }
}
