/*
 * A rules popup with an uppercased title and four rule sections (season duration, season rewards,
 * general medals and medal reset). Each section collection is filled by RuleTipsFactory from its
 * own localized key on every bring-in.
 */
using Dravinix;

namespace VelviVo
{
    public class PopPage_TopPlayersHelper : AbstractPage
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
        /// All four sections are rebuilt each time the page is brought in, so text changes in the
        /// language data show up on the next open.
        /// </summary>
        public override void OnBringIn()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("TopPlayersRuleTitle"));

            // 赛季时间说明
            RuleTipsFactory.InitRules(SeasonDurationDes, "TopPlayersRuleMsg");

            //排名奖励说明
            RuleTipsFactory.InitRules(SeasonRewardDes, "SeasonRewardRuleMsg");

            //战功奖章说明
            RuleTipsFactory.InitRules(GeneralMedalDes, "GeneralMedalRuleMsg");

            //战功奖章重置说明
            RuleTipsFactory.InitRules(MedalResetDes, "MedalResetRuleMsg");
        }
    }
}
