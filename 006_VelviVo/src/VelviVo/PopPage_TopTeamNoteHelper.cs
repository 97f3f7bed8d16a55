/*
 * A rules popup for the top squad ranking. It shares its layout of four rule collections with the
 * top players rules page, but OnBringIn fills only the duration and reward sections, each from its
 * own localized key, along with the uppercased title.
 */
using Dravinix;

namespace VelviVo
{
    public class PopPage_TopTeamNoteHelper : AbstractPage
    {
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Collection<RuleTips> _privateSeasonDurationDes = new UIBinding.Collection<RuleTips>();
        private readonly UIBinding.Collection<RuleTips> _privateSeasonRewardDes = new UIBinding.Collection<RuleTips>();
        private readonly UIBinding.Collection<RuleTips> _privateGeneralMedalDes = new UIBinding.Collection<RuleTips>();
        private readonly UIBinding.Collection<RuleTips> _privateMedalResetDes = new UIBinding.Collection<RuleTips>();

        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value, false);
        }

        public UIBinding.Collection<RuleTips> SeasonDurationDes => _privateSeasonDurationDes;
        public UIBinding.Collection<RuleTips> SeasonRewardDes => _privateSeasonRewardDes;
        public UIBinding.Collection<RuleTips> GeneralMedalDes => _privateGeneralMedalDes;
        public UIBinding.Collection<RuleTips> MedalResetDes => _privateMedalResetDes;
        public override void OnCreate()
        {
        }

        /// <summary>
        /// GeneralMedalDes and MedalResetDes are exposed for binding but are not filled here, so
        /// they keep whatever content they already hold.
        /// </summary>
        public override void OnBringIn()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("TopSquadRank"));

            // 赛季时间说明
            RuleTipsFactory.InitRules(SeasonDurationDes, "TopSquadRankDuration");

            //排名奖励说明
            RuleTipsFactory.InitRules(SeasonRewardDes, "SubRank_Msg");

        }
    }
}
