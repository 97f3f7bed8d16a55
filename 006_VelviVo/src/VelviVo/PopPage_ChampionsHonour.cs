/*
 * Shows the player's championship honours. OnBringIn parses the JSON string held in UserProfile,
 * sorts its season keys newest first, and writes one row per season and match type into RankList,
 * with GetRankStr turning the stored rank into localized text. The count of rows written goes to
 * RemoveMoreoutItem and sets NoItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

using Dravinix;
using MiniJSON = Dravinix.MiniJSON;


namespace VelviVo
{
    public class PopPage_ChampionsHonour : AbstractPage
    {
        #region UI BINDING PROPERTIES

        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        [UIBinding("Title")] public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<bool> _privateNoItemProperty = new UIBinding.Property<bool>();
        [UIBinding("NoItem")] public bool NoItem { get { return _privateNoItemProperty.GetValue(); } set { _privateNoItemProperty.SetValue(value, false); } }
        private readonly UIBinding.Collection<ChampionsHonourItem> _privateRankList = new UIBinding.Collection<ChampionsHonourItem>();
        [UIBinding("RankList")] public UIBinding.Collection<ChampionsHonourItem> RankList { get { return _privateRankList; } }

        #endregion

        /// <summary>
        /// Localization keys indexed by stored rank; ranks 1 to 7 map to the entries after the
        /// first.
        /// </summary>
        private List<string> rankNames = new List<string>() { "", "Group5To8Place", "Group4thPlace", "Final5To8Place", "Final4thPlace", "Final1stPlace", "Final2ndPlace", "Final3rdPlace" };

        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("ChampionCupEventHonor"));
        }

        public override void OnBringIn()
        {
            // An empty honour string marks the page as empty and skips parsing.
            if (string.IsNullOrEmpty(Singleton<UserProfile>.Inst.ChampionsLeaguehHonour))
            {
                NoItem = true;
                return;
            }

            int index = 0;

            var d = MiniJSON.Json.Deserialize(Singleton<UserProfile>.Inst.ChampionsLeaguehHonour) as Dictionary<string, object>;

            if (d == null)
                return;

            var list = d.Keys.ToList();

            // Keys are an s followed by a season number; removing the s and comparing b - a orders
            // them newest first, e.g. s3, s10, s7 become s10, s7, s3. A key that is not numeric
            // after the removal makes int.Parse throw.
            list.Sort((aKey, bKey) =>
            {
                var a = int.Parse(aKey.Replace("s", ""));
                var b = int.Parse(bKey.Replace("s", ""));
                return b - a;
            });

            // Within a season, fsc is checked before gc, so its row comes first; any type other
            // than gc gets the final-match title.
            List<string> typeNames = new List<string>() { "fsc", "gc" };
            foreach (var key in list)
            {
                var dict = d[key] as Dictionary<string, object>;
                foreach (var name in typeNames)
                {
                    if (dict.ContainsKey(name))
                    {
                        var t = name;
                        var _d = dict[t] as Dictionary<string, object>;
                        // gt is a timestamp shown as year-month-day in the server's logic time
                        // zone, and rk is the rank passed to GetRankStr.
                        int gameTime = _d.GetInt("gt", 0);
                        int rank = _d.GetInt("rk", 0);
                        var item = UIBinding.UIBindingHelper.GetItem<ChampionsHonourItem>(index, RankList);
                        item.SeasonTitle = t == "gc" ? LanguageManager.GetValue("GroupMatchNumber", key.Replace("s", "")) : LanguageManager.GetValue("FinalMatchNumber", key.Replace("s", ""));
                        item.SeasonTime = TimeUtil.GetDateTimeAtZone(gameTime, TimeUtil.GetServerLogicZoneOffset()).ToString("yyyy-M-d");
                        item.SeasonRank = GetRankStr(rank);
                        ++index;
                    }
                }
            }

            // index is the number of rows written this time, passed on with RankList and used to
            // set NoItem.
            PageHepler.RemoveMoreoutItem(index, RankList);
            NoItem = index == 0;
        }

        /// <summary>
        /// Ranks below the list length look up their key; larger ranks give an empty string, so
        /// rank 9 shows nothing.
        /// </summary>
        private string GetRankStr(int rank)
        {
            string str = "";
            if (rank < rankNames.Count)
            {
                return LanguageManager.GetValue(rankNames[rank]);
            }
            return str;
        }
    }

    /// <summary>
    /// One row of the honour list, holding the season title, date and rank text as bound strings.
    /// </summary>
    public class ChampionsHonourItem : UIBinding.ItemContext
    {
        private readonly UIBinding.Property<string> _privateSeasonTitleProperty = new UIBinding.Property<string>();
        [UIBinding("SeasonTitle")] public string SeasonTitle { get { return _privateSeasonTitleProperty.GetValue(); } set { _privateSeasonTitleProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<string> _privateSeasonTimeProperty = new UIBinding.Property<string>();
        [UIBinding("SeasonTime")] public string SeasonTime { get { return _privateSeasonTimeProperty.GetValue(); } set { _privateSeasonTimeProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<string> _privateSeasonRankProperty = new UIBinding.Property<string>();
        [UIBinding("SeasonRank")] public string SeasonRank { get { return _privateSeasonRankProperty.GetValue(); } set { _privateSeasonRankProperty.SetValue(value, false); } }
    }
}
