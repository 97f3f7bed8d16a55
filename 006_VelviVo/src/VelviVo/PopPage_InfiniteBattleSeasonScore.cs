/*
 * Shows the player's match history for the current season as a list of bindable rows. OnBringIn
 * sets the title and season score, calls Refresh and scrolls to the top. Refresh reuses
 * seasonScoreList if it was fetched less than 300 ServerTimestamp units ago; otherwise it requests
 * the records through ProfileMgr and caches the reply. Both paths end in the DispList coroutine,
 * which turns each record dictionary into an InfiniteBattleSeasonScoreItem and pauses after every
 * ten rows. Result text, result colour and per-camp scores are filled only for game modes
 * InfiniteBattle201 and InfiniteBattle203.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dravinix.MiniJSON;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// One history row; DispList writes every field from a single record dictionary.
    /// </summary>
    public class InfiniteBattleSeasonScoreItem: UIBinding.ItemContext
    {
        public string BKGSprite
        {
            get
            {
                return _privateBKGSpriteProperty.GetValue();
            }
            set
            {
                _privateBKGSpriteProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Background tint; DispList always sets it to white.
        /// </summary>
        protected readonly UIBinding.ColorProperty _privateBKGColorProperty = new UIBinding.ColorProperty();
        public Color BKGColor
        {
            get
            {
                return _privateBKGColorProperty.GetValue();
            }
            set
            {
                _privateBKGColorProperty.SetValue(value, false);
            }
        }

        public string IndexNum
        {
            get
            {
                return _privateIndexNumProperty.GetValue();
            }
            set
            {
                _privateIndexNumProperty.SetValue(value, false);
            }
        }

        public string Score
        {
            get
            {
                return _privateScoreProperty.GetValue();
            }
            set
            {
                _privateScoreProperty.SetValue(value, false);
            }
        }

        public string BattleTime
        {
            get
            {
                return _privateBattleTimeProperty.GetValue();
            }
            set
            {
                _privateBattleTimeProperty.SetValue(value, false);
            }
        }

        public string BattlePlaneCat
        {
            get
            {
                return _privateBattlePlaneCatProperty.GetValue();
            }
            set
            {
                _privateBattlePlaneCatProperty.SetValue(value, false);
            }
        }

        public string BattleModeName
        {
            get
            {
                return _privateBattleModeNameProperty.GetValue();
            }
            set
            {
                _privateBattleModeNameProperty.SetValue(value, false);
            }
        }

        public int GameMode
        {
            get
            {
                return _privateGameModeProperty.GetValue();
            }
            set
            {
                _privateGameModeProperty.SetValue(value, false);
            }
        }

        public string Rank
        {
            get
            {
                return _privateRankProperty.GetValue();
            }
            set
            {
                _privateRankProperty.SetValue(value, false);
            }
        }

        public int CampRank
        {
            get
            {
                return _privateCampRankProperty.GetValue();
            }
            set
            {
                _privateCampRankProperty.SetValue(value, false);
            }
        }

        public string GameResult
        {
            get
            {
                return _privateGameResultProperty.GetValue();
            }
            set
            {
                _privateGameResultProperty.SetValue(value, false);
            }
        }

        readonly UIBinding.ColorProperty _privateResultColorProperty = new UIBinding.ColorProperty();
        public Color ResultColor
        {
            get
            {
                return _privateResultColorProperty.GetValue();
            }
            set
            {
                _privateResultColorProperty.SetValue(value, false);
            }
        }

        public int ClientCamp01Score
        {
            get
            {
                return _privateClientCamp01ScoreProperty.GetValue();
            }
            set
            {
                _privateClientCamp01ScoreProperty.SetValue(value, false);
            }
        }

        public int ClientCamp02Score
        {
            get
            {
                return _privateClientCamp02ScoreProperty.GetValue();
            }
            set
            {
                _privateClientCamp02ScoreProperty.SetValue(value, false);
            }
        }

        public int ClientCamp03Score
        {
            get
            {
                return _privateClientCamp03ScoreProperty.GetValue();
            }
            set
            {
                _privateClientCamp03ScoreProperty.SetValue(value, false);
            }
        }

        readonly UIBinding.Property<string> _privateBKGSpriteProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateIndexNumProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateScoreProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateBattleTimeProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateBattlePlaneCatProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateBattleModeNameProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<int> _privateGameModeProperty = new UIBinding.Property<int>();
        readonly UIBinding.Property<string> _privateRankProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<int> _privateCampRankProperty = new UIBinding.Property<int>();
        readonly UIBinding.Property<string> _privateGameResultProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<int> _privateClientCamp01ScoreProperty = new UIBinding.Property<int>();
        readonly UIBinding.Property<int> _privateClientCamp02ScoreProperty = new UIBinding.Property<int>();
        readonly UIBinding.Property<int> _privateClientCamp03ScoreProperty = new UIBinding.Property<int>();
    }

    /// <summary>
    /// History page; the cache fields below persist across bring-ins, so reopening within the cache
    /// window skips the request.
    /// </summary>
    public class PopPage_InfiniteBattleSeasonScore : AbstractPage
    {
        public string SeasonTitle
        {
            get
            {
                return _privateSeasonTitleProperty.GetValue();
            }
            set
            {
                _privateSeasonTitleProperty.SetValue(value, false);
            }
        }

        public string SeasonScore
        {
            get
            {
                return _privateSeasonScoreProperty.GetValue();
            }
            set
            {
                _privateSeasonScoreProperty.SetValue(value, false);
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
                _privateNoItemProperty.SetValue(value, false);
            }
        }

        public Collection<InfiniteBattleSeasonScoreItem> RecordList
        {
            get
            {
                return _privateRecordList;
            }
        }

        /// <summary>
        /// Public field, so it can be null; OnBringIn checks it before scrolling.
        /// </summary>
        public ScrollRect ScrollRect;

        InfiniteBattleSeasonCfgItem cfgItem;
        /// <summary>
        /// Seconds DispList waits after each batch of ten rows.
        /// </summary>
        const float waitForItemLoad = 0.2f;
        /// <summary>
        /// ServerTimestamp at the last successful fetch; it starts at 0, and seasonScoreList starts
        /// null, so the first Refresh always requests.
        /// </summary>
        private double lastSyscTime = 0;
        private List<Dictionary<string, object>> seasonScoreList = null;

        /// <summary>
        /// Result colours: green for a win, red for a loss, yellow for a draw.
        /// </summary>
        readonly Color winColor = (Color)new Color32(60, 218, 59, 255);
        readonly Color loseColor = (Color)new Color32(253, 89, 60, 255);
        readonly Color drawColor = (Color)new Color32(244, 242, 20, 255);
        readonly UIBinding.Property<string> _privateSeasonTitleProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateSeasonScoreProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<bool> _privateNoItemProperty = new UIBinding.Property<bool>();
        readonly UIBinding.Collection<InfiniteBattleSeasonScoreItem> _privateRecordList = new UIBinding.Collection<InfiniteBattleSeasonScoreItem>();

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            cfgItem = Param.Get<InfiniteBattleSeasonCfgItem>("curSeason", null);
            // cfgItem is the season config passed in as "curSeason"; only its id is used here.
            SeasonTitle = LanguageManager.GetValue("AirSupSeasonCount", (object)cfgItem.SeasonId);
            SeasonScore = LanguageManager.GetValue("AirSupCurrentScore", ProfileMgr.InfiniteBattleProfile.SeasonScore);
            Refresh();
            if(ScrollRect != null)
            {
                // A vertical normalized position of 1 is the top of the ScrollRect; it is set
                // right away, even if the list arrives later.
                ScrollRect.verticalNormalizedPosition = 1;
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            // Stops DispList part-way if the page closes while rows are still being filled.
            StopAllCoroutines();
        }

        private void Refresh()
        {
            // Example: fetched at 1000 and now 1200 gives 200, which is under 300, so a non-null
            // cached list is shown again without a request.
            if(TimeManager.Inst.ServerTimestamp - lastSyscTime < 300 && seasonScoreList != null)
            {
                StartCoroutine("DispList");
                return;
            }
            // On failure, or when the reply lacks InfiniteBattleRecord, only NoItem is set; the
            // cache and its timestamp stay unchanged.
            ProfileMgr.InfiniteBattleProfile.GetSeasonScoreRecord(delegate (JsonRPCResult t)
            {
                if (!t.Success) {
                    NoItem = true;
                    return;
                } else if (!t.ContainsKey("InfiniteBattleRecord")) {
                    NoItem = true;
                    return;
                }
                // The timestamp is updated only once a usable reply has arrived.
                lastSyscTime = TimeManager.Inst.ServerTimestamp;
                var records = t["InfiniteBattleRecord"] as List<object>;
                if(records != null)
                {
                    // Elements that are not dictionaries become null here, and DispList skips null
                    // entries.
                    seasonScoreList = records.ConvertAll((System.Converter<object, Dictionary<string, object>>)((object o) => {
                        return o as Dictionary<string, object>;
                    }));
                }
                else
                {
                    // A missing or non-list record set leaves the cache null, so the next Refresh
                    // sends a new request even inside the 300-unit window.
                    seasonScoreList = null;
                }

                // 如果當機、切後台等問題
                if (!this.gameObject.activeInHierarchy) return;
                // Started only when the page is still active in the hierarchy, since Unity does
                // not start coroutines on an inactive GameObject.
                StartCoroutine("DispList");
            });
        }

        IEnumerator DispList()
        {
            // A null or empty list shows the empty state and writes no rows.
            if(seasonScoreList == null || seasonScoreList.Count == 0)
            {
                NoItem = true;
            }
            else
            {
                int index = 0;
                foreach (var data in seasonScoreList)
                {
                    if(data != null)
                    {
                        // Rows count down, so with 12 records the first row reads "G12" and the
                        // last reads "G1".
                        var itemCount = seasonScoreList.Count - index;
                        var v = UIBinding.UIBindingHelper.GetItem<InfiniteBattleSeasonScoreItem>(index, this.RecordList);
                        v.IndexNum = "G" + itemCount.ToString();
                        v.Rank = LanguageManager.GetValue("RankNumber", data["PlayerRank"]);
                        // Prefixed with "+"; the null-conditional gives an empty string after "+"
                        // when the stored value is null.
                        v.Score = "+" + data["SeasonScore"]?.ToString();
                        // BattleTime is parsed as an int timestamp and shown as year.month.day,
                        // without leading zeros.
                        v.BattleTime = TimeUtil.TimestampToLocalTime(int.Parse(data["BattleTime"].ToString())).ToString("yyyy.M.d");
                        v.CampRank = data.GetInt("CampRank");
                        v.GameMode = data.GetInt("GameMode");
                        v.BattleModeName = LocalizeUtils.GetInfiniteBattleTag((Dravinix.Base.EF5.GameMode)v.GameMode);
                        v.BattlePlaneCat = LanguageManager.GetValue("BlueprintClass", data["BattleCat"]);
                        // Background sprite chosen by row position.
                        v.BKGSprite = UIDataUtils.GetRankItemBKGIcon(index, false);
                        v.BKGColor = Color.white;

                        // InfiniteBattle201 counts only camp rank 1 as a win; any other rank is a
                        // loss. Scores are shown for three camps.
                        if(v.GameMode == (int)Dravinix.Base.EF5.GameMode.InfiniteBattle201)
                        {
                            v.GameResult = v.CampRank == 1 ? LanguageManager.GetValue("Result_MapComplete") : LanguageManager.GetValue("Result_MapFailed");
                            v.ResultColor = v.CampRank == 1 ? winColor : loseColor;
                            // CampScore is itself a JSON string, decoded with MiniJSON into a
                            // dictionary keyed "1", "2" and "3"; if it does not decode to a
                            // dictionary, the scores are shown as 0.
                            var campScore = Json.Deserialize(data["CampScore"].ToString()) as Dictionary<string, object>;
                            if (campScore != null)
                            {
                                v.ClientCamp01Score = campScore.GetInt("1");
                                v.ClientCamp02Score = campScore.GetInt("2");
                                v.ClientCamp03Score = campScore.GetInt("3");
                            }
                            else
                            {
                                v.ClientCamp01Score = 0;
                                v.ClientCamp02Score = 0;
                                v.ClientCamp03Score = 0;
                            }
                        }
                        else if(v.GameMode == (int)Dravinix.Base.EF5.GameMode.InfiniteBattle203)
                        {
                            // InfiniteBattle203 reads the sign of CampRank: 0 is a draw, a
                            // positive value a win, a negative value a loss. Only two camp scores
                            // are read.
                            v.GameResult = v.CampRank == 0 ? LanguageManager.GetValue("Result_Planish") : v.CampRank > 0 ? LanguageManager.GetValue("Result_MapComplete") : LanguageManager.GetValue("Result_MapFailed");
                            v.ResultColor = v.CampRank == 0 ? drawColor : v.CampRank > 0 ? winColor : loseColor;
                            var campScore = Json.Deserialize(data["CampScore"].ToString()) as Dictionary<string, object>;
                            if (campScore != null)
                            {
                                v.ClientCamp01Score = campScore.GetInt("1");
                                v.ClientCamp02Score = campScore.GetInt("2");
                            }
                            else
                            {
                                v.ClientCamp01Score = 0;
                                v.ClientCamp02Score = 0;
                            }
                        }

                        // The pre-increment pauses after the 10th, 20th and later rows, spreading
                        // the filling over several frames.
                        if (++index % 10 == 0) yield return new WaitForSeconds(waitForItemLoad);
                    }
                }
                // Set false once any row was filled; if every record was null, the empty state
                // shows.
                NoItem = index == 0;
            }
        }
    }
}
