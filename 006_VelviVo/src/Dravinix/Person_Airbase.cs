/*
 * A page showing the airbase season rank for either another player or the local user. OnBringIn
 * looks for a "profile" entry in the page parameters. If one is found, that player's current and
 * historical best scores are shown; otherwise the local airbase profile's scores are used. For
 * each score the stage reward config maps the score to a level, which picks the icon and rank
 * title. The current and best columns use the same config and the same lookup.
 */
using GA;
using UIBinding;
using VelviVo;

namespace Dravinix
{
    public class Person_Airbase : AbstractPage
    {
        /// <summary>
        /// Backing stores for the six bound strings. Scores are stored as text, so the UI receives
        /// already formatted values.
        /// </summary>
        readonly UIBinding.Property<string> _privateCurIconProperty = new();
        readonly UIBinding.Property<string> _privateCurRankNameProperty = new();
        readonly UIBinding.Property<string> _privateCurScoreProperty = new();
        readonly UIBinding.Property<string> _privateBestIconProperty = new();
        readonly UIBinding.Property<string> _privateBestRankNameProperty = new();
        readonly UIBinding.Property<string> _privateBestScoreProperty = new();

        /// <summary>
        /// 本轮最高分对应的图标
        /// </summary>
        public string CurIcon
        {
            get => _privateCurIconProperty.GetValue();
            set => _privateCurIconProperty.SetValue(value);
        }

        /// <summary>
        /// 本轮最高分对应的等级的称谓
        /// </summary>
        public string CurRankName
        {
            get => _privateCurRankNameProperty.GetValue();
            set => _privateCurRankNameProperty.SetValue(value);
        }

        /// <summary>
        /// 本赛季最高分
        /// </summary>
        public string CurScore
        {
            get => _privateCurScoreProperty.GetValue();
            set => _privateCurScoreProperty.SetValue(value);
        }

        /// <summary>
        /// 历史最高分对应的图标
        /// </summary>
        public string BestIcon
        {
            get => _privateBestIconProperty.GetValue();
            set => _privateBestIconProperty.SetValue(value);
        }

        /// <summary>
        /// 历史最高分对应的等级的称谓
        /// </summary>
        public string BestRankName
        {
            get => _privateBestRankNameProperty.GetValue();
            set => _privateBestRankNameProperty.SetValue(value);
        }

        /// <summary>
        /// 历史最高分
        /// </summary>
        public string BestScore
        {
            get => _privateBestScoreProperty.GetValue();
            set => _privateBestScoreProperty.SetValue(value);
        }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            //是否是其他人的信息
            var profile = Param.TryPopGet<PlayerProfile>("profile");
            // A non-null profile means another player's data is being shown. The early return
            // keeps ShowMe from overwriting it.
            if (profile != null)
            {
                ShowUser(profile);
                return;
            }
            //自己的
            ShowMe();
        }

        void ShowUser(PlayerProfile profile)
        {
            // Scores from the other player's profile are cast to int before display and level
            // lookup.
            var score = (int)profile.AirbaseCurrentBestScore;
            CurScore = score.ToString();
            var cfgData = CfgDataCollection.GetAirBaseSeasonStageRewardCfgData();
            //防止就算服务器给的分过大，超出了阶段奖励配置最大值的情况
            cfgData.GetProgress(score, out var level);
            // level is the out value from GetProgress just above. The same level picks both the
            // icon and the rank title.
            CurIcon = UIDataUtils.GetAirBaseSeasonLevelIcon(level);
            CurRankName = LocalizeUtils.GetAirBaseLevelTitle(level);
            
            var bestScore = (int)profile.AirbaseHistoryBestScore;
            BestScore = bestScore.ToString();
            // The level variable is reused, so the best-score lookup replaces the current-score
            // level before the best icon and title are set.
            cfgData.GetProgress(bestScore, out level);
            BestIcon = UIDataUtils.GetAirBaseSeasonLevelIcon(level);
            BestRankName = LocalizeUtils.GetAirBaseLevelTitle(level);
        }

        void ShowMe()
        {
            // The local user's own season maximum and historical best are read from the airbase
            // profile, and the same level lookup as in ShowUser follows.
            var score = ProfileMgr.AirbaseProfile.SeasonMaxScore;
            CurScore = score.ToString();
            var cfgData = CfgDataCollection.GetAirBaseSeasonStageRewardCfgData();
            cfgData.GetProgress(score, out var level);
            CurIcon = UIDataUtils.GetAirBaseSeasonLevelIcon(level);
            CurRankName = LocalizeUtils.GetAirBaseLevelTitle(level);

            var bestScore = ProfileMgr.AirbaseProfile.HistoryBestSeasonScore;
            BestScore = bestScore.ToString();
            cfgData.GetProgress(bestScore, out level);
            BestIcon = UIDataUtils.GetAirBaseSeasonLevelIcon(level);
            BestRankName = LocalizeUtils.GetAirBaseLevelTitle(level);
        }
    }
}
