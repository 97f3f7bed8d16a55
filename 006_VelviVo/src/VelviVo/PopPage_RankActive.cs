/*
 * Binding contexts for rank competition lists. They cover a reward-tier row with its own
 * horizontal list of reward cells, a reward cell, a last-season entry and a leaderboard row. Each
 * bound value is stored in a UIBinding property and read and written through GetValue and
 * SetValue. RankHorizontalRwdItemContext.Click is the only member with logic: it opens a chest
 * bubble for rewards whose k1 starts with "chest" and a reward bubble for the rest. The pages that
 * fill these lists set every value; nothing here computes one.
 */
using Dravinix.CfgData;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// 单个排行等级
    /// </summary>
    public class RankCompetitionCfgRankItemContext : UIBinding.ItemContext
    {
        /// <summary>
        /// The tier's rank number; RankSprite and RankStr below carry its image and its text form.
        /// </summary>
        private readonly UIBinding.IntProperty
            _privateRankProperty = new UIBinding.IntProperty();

        public int Rank
        {
            get => _privateRankProperty.GetValue();
            set => _privateRankProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string>
            _privateRankSpriteProperty = new UIBinding.Property<string>();

        public string RankSprite
        {
            get => _privateRankSpriteProperty.GetValue();
            set => _privateRankSpriteProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string>
            _privateRankStrProperty = new UIBinding.Property<string>();

        public string RankStr
        {
            get => _privateRankStrProperty.GetValue();
            set => _privateRankStrProperty.SetValue(value);
        }

        /// <summary>
        /// Each tier row owns its own collection of reward cells, filled apart from the row's other
        /// values.
        /// </summary>
        private readonly UIBinding.Collection<RankHorizontalRwdItemContext>
            _privateRewardList =
                new UIBinding.Collection<RankHorizontalRwdItemContext>();

        public UIBinding.Collection<RankHorizontalRwdItemContext> RewardList =>
            _privateRewardList;
    }

    /// <summary>
    /// 横排奖励
    /// </summary>
    public class RankHorizontalRwdItemContext : UIBinding.ItemContext
    {
        private readonly UIBinding.Property<string>
            _privateIconProperty = new UIBinding.Property<string>();

        public string Icon
        {
            get => _privateIconProperty.GetValue();
            set => _privateIconProperty.SetValue(value);
        }

        /// <summary>
        /// The reward amount shown in the cell.
        /// </summary>
        private readonly UIBinding.IntProperty
            _privateNumProperty = new UIBinding.IntProperty();

        public int Num
        {
            get => _privateNumProperty.GetValue();
            set => _privateNumProperty.SetValue(value);
        }

        /// <summary>
        /// Left null for cells with no reward, in which case Click does nothing beyond base.Click.
        /// </summary>
        public RewardContentItem reward;

        public override void Click()
        {
            // Runs before the null check, so the base click behaviour happens even for empty
            // cells.
            base.Click();
            if (reward == null)
            {
                return;
            }

            // For chest rewards k2 must hold an integer chest ID; int.Parse throws FormatException
            // otherwise.
            if (reward.k1.StartsWith("chest"))
            {
                PageHepler.CallChestBubble(int.Parse(reward.k2));
            }
            else
            {
                // Non-chest rewards always use a centered bubble, unlike the left-opening bubble
                // in the anniversary popup.
                MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(reward, BubbleDirection.MIDDLE);
            }
        }
    }

    /// <summary>
    /// 上赛季积分 冠军本服时的官方榜
    /// </summary>
    public class RankCompetitionLastSeasonItemContext : UIBinding.ItemContext
    {
        private readonly UIBinding.Property<string>
            _privateUserAliasProperty = new UIBinding.Property<string>();

        public string UserAlias
        {
            get => _privateUserAliasProperty.GetValue();
            set => _privateUserAliasProperty.SetValue(value);
        }

        /// <summary>
        /// Fame and FameIcon are the only score data in the last-season entry; it has no rank or
        /// level.
        /// </summary>
        private readonly UIBinding.IntProperty
            _privateFameProperty = new UIBinding.IntProperty();

        public int Fame
        {
            get => _privateFameProperty.GetValue();
            set => _privateFameProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string>
            _privateFameIconProperty = new UIBinding.Property<string>();

        public string FameIcon
        {
            get => _privateFameIconProperty.GetValue();
            set => _privateFameIconProperty.SetValue(value);
        }
    }

    /// <summary>
    /// 排行榜item
    /// </summary>
    public class RankCompetitionItemContext : UIBinding.ItemContext
    {
        private readonly UIBinding.IntProperty
            _privateRankProperty = new UIBinding.IntProperty();

        public int Rank
        {
            get => _privateRankProperty.GetValue();
            set => _privateRankProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string>
            _privateRankSpriteProperty = new UIBinding.Property<string>();

        public string RankSprite
        {
            get => _privateRankSpriteProperty.GetValue();
            set => _privateRankSpriteProperty.SetValue(value);
        }

        private readonly UIBinding.IntProperty
            _privateLevelProperty = new UIBinding.IntProperty();

        public int Level
        {
            get => _privateLevelProperty.GetValue();
            set => _privateLevelProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string>
            _privateUserAliasProperty = new UIBinding.Property<string>();

        public string UserAlias
        {
            get => _privateUserAliasProperty.GetValue();
            set => _privateUserAliasProperty.SetValue(value);
        }

        /// <summary>
        /// The background can be set as a color here and as a sprite through BKGSprite below; both
        /// are kept separately.
        /// </summary>
        private readonly UIBinding.ColorProperty
            _privateBKGColorProperty = new UIBinding.ColorProperty();

        public Color BKGColor
        {
            get => _privateBKGColorProperty.GetValue();
            set => _privateBKGColorProperty.SetValue(value);
        }

        private readonly UIBinding.IntProperty
            _privateScoreProperty = new UIBinding.IntProperty();

        public int Score
        {
            get => _privateScoreProperty.GetValue();
            set => _privateScoreProperty.SetValue(value);
        }

        /// <summary>
        /// Lets a row hide its score value while still binding Score.
        /// </summary>
        private readonly UIBinding.BoolProperty
            _privateShowScoreProperty = new UIBinding.BoolProperty();

        public bool ShowScore
        {
            get => _privateShowScoreProperty.GetValue();
            set => _privateShowScoreProperty.SetValue(value);
        }

        private readonly UIBinding.IntProperty
            _privateFameProperty = new UIBinding.IntProperty();

        public int Fame
        {
            get => _privateFameProperty.GetValue();
            set => _privateFameProperty.SetValue(value);
        }
        
        private readonly UIBinding.Property<string>
            _privateScoreIconProperty = new UIBinding.Property<string>();

        /// <summary>
        /// ScoreIcon and FameIcon hold the sprite names shown next to Score and Fame.
        /// </summary>
        public string ScoreIcon
        {
            get => _privateScoreIconProperty.GetValue();
            set => _privateScoreIconProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string>
            _privateFameIconProperty = new UIBinding.Property<string>();

        public string FameIcon
        {
            get => _privateFameIconProperty.GetValue();
            set => _privateFameIconProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string>
            _privateBKGSpriteProperty = new UIBinding.Property<string>();

        public string BKGSprite
        {
            get => _privateBKGSpriteProperty.GetValue();
            set => _privateBKGSpriteProperty.SetValue(value);
        }

        /// <summary>
        /// teamId and PlayerId are plain members, not UIBinding properties, so setting them does
        /// not go through SetValue.
        /// </summary>
        public int teamId;
        public int PlayerId { get; set; }
    }
}
