/*
 * Runs a pop-up page that lists past championship seasons and shows the top three of the chosen
 * one. On bring-in it picks the season config and calls Refresh, which either reuses a list cached
 * for under 300 server-time units or fetches the history; DispSeasonList then fills one row per
 * season and selects the current season's row through OnTapSeason. OnTapSeason swaps the active
 * row, plays the slide animation from the second selection on, and has RefreshSeasonInfos fill the
 * podium names, teams, avatars and the player ids that OnTapAvatar later uses. The selection
 * handler is attached in OnBringIn and detached in OnDismiss.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using DravinixCfgData;

namespace VelviVo
{
    public class PopPage_ChampionsHistory : AbstractPage
    {
        #region UI BINDING PROPERTIES

        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        [UIBinding("Title")] public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value, false); } }
        private readonly UIBinding.Collection<ChampionsHistoryItem> _privateSeasonList = new UIBinding.Collection<ChampionsHistoryItem>();
        [UIBinding("seasonList")] public UIBinding.Collection<ChampionsHistoryItem> SeasonList { get { return _privateSeasonList; } }
        private readonly UIBinding.Property<string> _privateSecondRankAvatarProperty = new UIBinding.Property<string>();
        [UIBinding("SecondRankAvatar")] public string SecondRankAvatar { get { return _privateSecondRankAvatarProperty.GetValue(); } set { _privateSecondRankAvatarProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<string> _privateSecondRankNameProperty = new UIBinding.Property<string>();
        [UIBinding("SecondRankName")] public string SecondRankName { get { return _privateSecondRankNameProperty.GetValue(); } set { _privateSecondRankNameProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<string> _privateSecondRankTeamNameProperty = new UIBinding.Property<string>();
        [UIBinding("SecondRankTeamName")] public string SecondRankTeamName { get { return _privateSecondRankTeamNameProperty.GetValue(); } set { _privateSecondRankTeamNameProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<string> _privateFirstRankAvatarProperty = new UIBinding.Property<string>();
        [UIBinding("FirstRankAvatar")] public string FirstRankAvatar { get { return _privateFirstRankAvatarProperty.GetValue(); } set { _privateFirstRankAvatarProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<string> _privateFirstRankNameProperty = new UIBinding.Property<string>();
        [UIBinding("FirstRankName")] public string FirstRankName { get { return _privateFirstRankNameProperty.GetValue(); } set { _privateFirstRankNameProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<string> _privateFirstRankTeamNameProperty = new UIBinding.Property<string>();
        [UIBinding("FirstRankTeamName")] public string FirstRankTeamName { get { return _privateFirstRankTeamNameProperty.GetValue(); } set { _privateFirstRankTeamNameProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<string> _privateThirdRankAvatarProperty = new UIBinding.Property<string>();
        [UIBinding("ThirdRankAvatar")] public string ThirdRankAvatar { get { return _privateThirdRankAvatarProperty.GetValue(); } set { _privateThirdRankAvatarProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<string> _privateThirdRankNameProperty = new UIBinding.Property<string>();
        [UIBinding("ThirdRankName")] public string ThirdRankName { get { return _privateThirdRankNameProperty.GetValue(); } set { _privateThirdRankNameProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<string> _privateThirdRankTeamNameProperty = new UIBinding.Property<string>();
        [UIBinding("ThirdRankTeamName")] public string ThirdRankTeamName { get { return _privateThirdRankTeamNameProperty.GetValue(); } set { _privateThirdRankTeamNameProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<float> _privateOriAlphaValProperty = new UIBinding.Property<float>();
        [UIBinding("OriAlpha")] public float OriAlphaVal { get { return _privateOriAlphaValProperty.GetValue(); } set { _privateOriAlphaValProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<float> _privateAlphaValProperty = new UIBinding.Property<float>();
        [UIBinding("Alpha")] public float AlphaVal { get { return _privateAlphaValProperty.GetValue(); } set { _privateAlphaValProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<Vector3> _privateOriPosValProperty = new UIBinding.Property<Vector3>();
        [UIBinding("OriPos")] public Vector3 OriPosVal { get { return _privateOriPosValProperty.GetValue(); } set { _privateOriPosValProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<Vector3> _privatePosValProperty = new UIBinding.Property<Vector3>();
        [UIBinding("Pos")] public Vector3 PosVal { get { return _privatePosValProperty.GetValue(); } set { _privatePosValProperty.SetValue(value, false); } }

        #endregion

        /// <summary>
        /// Season config for the current season: taken from the page parameter when given, else
        /// from the active-season check; while it is null, no row is matched as the current season.
        /// </summary>
        private ChampionsLeagueCfgItem cfgItem;
        private string ChampionsCup_QuestionMark = "ChampionsCup_QuestionMark";
        /// <summary>
        /// Server timestamp of the last successful fetch; this starting value of 0, together with a
        /// null list, forces the first Refresh to request data.
        /// </summary>
        private double lastSyscTime = 0;
        /// <summary>
        /// Raw season entries from the server, kept between bring-ins as the cache that Refresh
        /// reuses.
        /// </summary>
        private List<object> seasonListInfos;
        /// <summary>
        /// Player ids of the podium shown for the selected season; 0 means the place is vacant, and
        /// OnTapAvatar then ignores it.
        /// </summary>
        private int FirstRankPlayerId = 0;
        private int SecondRankPlayerId = 0;
        private int ThirdRankPlayerId = 0;

        /// <summary>
        /// Resting position of the podium; addPos is the slide offset, and durationTime is the
        /// seconds each tween in ChampionsMove takes.
        /// </summary>
        private Vector3 pos = new Vector3(0, -170, 0);
        private Vector3 addPos = new Vector3(200, 0, 0);
        private float durationTime = 0.5f;

        public ScrollRect ScrollRect;

        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("HallOfFame"));
        }

        /// <summary>
        /// Row selected before the current one; OnTapSeason compares positions with it to pick the
        /// slide direction, and while it is null the next selection plays no animation.
        /// </summary>
        ChampionsHistoryItem lastSelected;
        public override void OnBringIn()
        {
            // Cleared first so the selection DispSeasonList makes on bring-in shows without a
            // slide.
            lastSelected = null;
            SeasonList.OnItemSelect += OnTapSeason;

            // A null default means no cfgItem parameter was passed, which falls back to the active
            // season's config.
            cfgItem = Param.Get("cfgItem", (ChampionsLeagueCfgItem)null);
            if(cfgItem == null)
            {
                cfgItem = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
            }

            // Resets the Ori-bound values to full alpha at the resting position, undoing where a
            // previous ChampionsMove left them.
            OriAlphaVal = 1;
            OriPosVal = pos;

            Refresh();

            // Cancelling first keeps repeated bring-ins from queuing more than one scroll; the 0.2
            // second delay lets rows built by a cached Refresh exist before the scroll reads
            // SeasonList.Count.
            CancelInvoke(nameof(AutoMove2CurSeason));
            Invoke(nameof(AutoMove2CurSeason), 0.2f);
        }

        private void AutoMove2CurSeason()
        {
            // Passes the row count, read when the delayed call runs, as the scroll target.
            ScrollRect.MoveTo(SeasonList.Count, 10, true);
        }

        public override void OnDismiss(bool destroyed)
        {
            // Pairs with the subscription in OnBringIn so handlers do not pile up over repeated
            // openings.
            SeasonList.OnItemSelect -= OnTapSeason;
            base.OnDismiss(destroyed);
        }

        private void Refresh()
        {
            // The list is reused only if it exists and was fetched under 300 timestamp units ago;
            // otherwise a new request runs.
            if(MonoSingleton<TimeManager>.Inst.ServerTimestamp - lastSyscTime < 300 && seasonListInfos != null)
            {
                DispSeasonList();
            }
            else
            {
                ProfileMgr.ChampionsLeagueProfile.GetChampionsHistory(t =>
                {
                    // A failed request, or a response without ChampionsHistory, leaves the cache
                    // time and the shown list untouched.
                    if(t.Success == false)
                        return;

                    if (t.ContainsKey("ChampionsHistory") == false)
                        return;

                    lastSyscTime = MonoSingleton<TimeManager>.Inst.ServerTimestamp;

                    // A value that is not a List<object> becomes null here, which DispSeasonList
                    // shows as three vacant places.
                    seasonListInfos = t["ChampionsHistory"] as List<object>;

                    DispSeasonList();
                });
            }
        }

        private void DispSeasonList()
        {
            // With no seasons the podium shows the placeholder avatar and the Vacancy text; the
            // list rows are left as they are.
            if (seasonListInfos == null || seasonListInfos.Count == 0)
            {
                FirstRankAvatar = ChampionsCup_QuestionMark;
                SecondRankAvatar = ChampionsCup_QuestionMark;
                ThirdRankAvatar = ChampionsCup_QuestionMark;

                FirstRankName = LanguageManager.GetValue("Vacancy");
                SecondRankName = LanguageManager.GetValue("Vacancy");
                ThirdRankName = LanguageManager.GetValue("Vacancy");
                FirstRankTeamName = "";
                SecondRankTeamName = "";
                ThirdRankTeamName = "";
                return;
            }

            //当前赛季SeasonId
            int curSeasonId = 0;
            if(cfgItem != null)
            {
                curSeasonId = cfgItem.SeasonId;
            }

            // index counts only entries that are dictionaries, so it is both the next row to fill
            // and the number of rows filled; selIndex keeps the last row whose SeasonId equals the
            // current season and stays 0 if none does.
            int index = 0;
            bool containsCurSeason = false;

            int selIndex = 0;
            foreach (var p in seasonListInfos)
            {
                var d = p as Dictionary<string, object>;
                if (d != null)
                {
                    // GetItem supplies the row at this index in SeasonList, and each row starts
                    // inactive until OnTapSeason activates the chosen one.
                    var item = UIBinding.UIBindingHelper.GetItem<ChampionsHistoryItem>(index, SeasonList);
                    item.Active = false;
                    item.SeasonTitle = LanguageManager.GetValue("SeasonNumber", d.GetInt("SeasonId", 0));


                    // StartTime and EndTime are timestamps converted in the server's logic time
                    // zone and shown as year, dot, then month without a leading zero, joined by a
                    // tilde.
                    var startTime = TimeUtil.GetDateTimeAtZone(d.GetInt("StartTime", 0), TimeUtil.GetServerLogicZoneOffset());
                    var endTime = TimeUtil.GetDateTimeAtZone(d.GetInt("EndTime", 0), TimeUtil.GetServerLogicZoneOffset());
                    item.SeasonTime = startTime.ToString("yyyy.M") + "~" + endTime.ToString("yyyy.M");

                    item.SeasonInfos = d;

                    // Example: seasons 1, 2, 3 with current season 3 set containsCurSeason and
                    // make selIndex 2.
                    if (d.GetInt("SeasonId", 0) == curSeasonId)
                    {
                        containsCurSeason = true;
                    }

                    if (d.GetInt("SeasonId", 0) == curSeasonId)
                    {
                        selIndex = index;
                    }
                    ++index;
                }
            }

            // When the current season is not in the history yet, a placeholder row is added after
            // the fetched ones with all three ranks at 0, so RefreshSeasonInfos shows it as
            // vacant; its dates come from the config instead of timestamps.
            if (!containsCurSeason && curSeasonId != 0 && cfgItem != null)
            {
                var tempInfos = new Dictionary<string, object>();
                // index is not incremented here, so this row is never the default selection; with
                // seasons 1 and 2 fetched and current season 3, the placeholder is row 2 while
                // selIndex stays 0.
                var item = UIBinding.UIBindingHelper.GetItem<ChampionsHistoryItem>(index, SeasonList);
                tempInfos.Add("SeasonId", curSeasonId);
                tempInfos.Add("FirstRank", 0);
                tempInfos.Add("SecondRank", 0);
                tempInfos.Add("ThirdRank", 0);
                item.Active = false;
                item.SeasonTitle = LanguageManager.GetValue("SeasonNumber", tempInfos.GetInt("SeasonId", 0));
                item.SeasonTime = cfgItem.StartTime.ToString("yyyy.M") + "~" + cfgItem.EndTime.ToString("yyyy.M");
                item.SeasonInfos = tempInfos;
            }

            // Selecting through OnTapSeason activates the row and fills the podium; nothing is
            // selected when no fetched entry was a dictionary, even if a placeholder row was
            // added.
            if(index > 0)
                OnTapSeason(SeasonList.GetItem(selIndex));
        }

        private void RefreshSeasonInfos()
        {
            // Reads the row OnTapSeason stored as SelectedItem, so it must run after that
            // assignment.
            var infos = ((ChampionsHistoryItem)SeasonList.SelectedItem).SeasonInfos;
            // A positive FirstRank is the player's id: it fills the name, team and avatar and is
            // kept for OnTapAvatar, while 0 or a missing key shows the place as vacant. Second and
            // third places follow the same rule.
            if(infos.GetInt("FirstRank", 0) > 0)
            {
                FirstRankName = infos.TryGetString("FirstAlias");
                FirstRankTeamName = infos.TryGetString("FirstTeam");
                FirstRankAvatar = UIDataUtils.GetAvatarSprite(infos.TryGetString("FirstAvatar"));
                FirstRankPlayerId = infos.GetInt("FirstRank", 0);
            }
            else
            {
                FirstRankName = LanguageManager.GetValue("Vacancy");
                FirstRankTeamName = "";
                FirstRankAvatar = ChampionsCup_QuestionMark;
                FirstRankPlayerId = 0;
            }
            if (infos.GetInt("SecondRank", 0) > 0)
            {
                SecondRankName = infos.TryGetString("SecondAlias");
                SecondRankTeamName = infos.TryGetString("SecondTeam");
                SecondRankAvatar = UIDataUtils.GetAvatarSprite(infos.TryGetString("SecondAvatar"));
                SecondRankPlayerId = infos.GetInt("SecondRank", 0);
            }
            else
            {
                SecondRankPlayerId = 0;
                SecondRankName = LanguageManager.GetValue("Vacancy");
                SecondRankTeamName = "";
                SecondRankAvatar = ChampionsCup_QuestionMark;
            }
            if (infos.GetInt("ThirdRank", 0) > 0)
            {
                ThirdRankName = infos.TryGetString("ThirdAlias");
                ThirdRankTeamName = infos.TryGetString("ThirdTeam");
                ThirdRankAvatar = UIDataUtils.GetAvatarSprite(infos.TryGetString("ThirdAvatar"));
                ThirdRankPlayerId = infos.GetInt("ThirdRank", 0);
            }
            else
            {
                ThirdRankPlayerId = 0;
                ThirdRankName = LanguageManager.GetValue("Vacancy");
                ThirdRankTeamName = "";
                ThirdRankAvatar = ChampionsCup_QuestionMark;
            }
        }

        private void OnTapSeason(UIBinding.ItemContext item)
        {
            // The cast throws for an item of another type; only a null item returns early.
            var _item = (ChampionsHistoryItem)item;
            if (_item == null)
                return;

            // Only one row is active at a time: the previous one is switched off before the new
            // one is switched on.
            if(lastSelected != null)
            {
                lastSelected.Active = false;
            }

            _item.Active = true;
            SeasonList.SelectedItem = _item;
            if (lastSelected != null)
            {
                // A row further along the list slides the podium with dir 1; otherwise dir is -1,
                // including a tap on the same row.
                ChampionsMove(_item.PositionIndex - lastSelected.PositionIndex > 0 ? 1 : -1);
            }

            lastSelected = _item;

            RefreshSeasonInfos();
        }

        /// <summary>
        /// Plays the podium change: the values bound to OriAlpha and OriPos fade out and slide away
        /// while Alpha and Pos fade in and slide to rest, with all four tweens joined so they run
        /// together for durationTime. Example with dir 1: the outgoing values move from (0, -170,
        /// 0) to (200, -170, 0) and the incoming ones from (-200, -170, 0) to (0, -170, 0).
        /// </summary>
        private void ChampionsMove(int dir)
        {
            // Incoming values are set to their start before the tweens, so the first frame does
            // not show them at rest.
            AlphaVal = 0;
            PosVal = pos - addPos * dir;
            
            var oldSeq = DOTween.Sequence();
            // Each getter returns a fixed start value rather than the current one, so every move
            // starts from the same values.
            oldSeq.Join(DOTween.To(delegate()
            {
                return 1f;
            }, delegate (float x)
            {
                OriAlphaVal = x;
            }, 0f, durationTime));
            oldSeq.Join(DOTween.To(delegate ()
            {
                return 0f;
            }, delegate (float x)
            {
                AlphaVal = x;
            }, 1f, durationTime));

            oldSeq.Join(DOTween.To(delegate ()
            {
                return pos;
            }, delegate (Vector3 x)
            {
                OriPosVal = x;
            }, pos + addPos * dir, durationTime));


            oldSeq.Join(DOTween.To(delegate ()
            {
                return pos - addPos * dir;
            }, delegate (Vector3 x)
            {
                PosVal = x;
            }, pos, durationTime));
            
            UnitsAudioHelper.PlayUIClip("BPout");
        }

        public void OnTapHonour()
        {
            // Opens the reward pop-up for the profile's season rank with isReceive false.
            PageMgr.ShowPopPage("PopPage_ChampionsRewardShow", PageParam.Hash("seasonRank", ProfileMgr.ChampionsLeagueProfile.SeasonRank, "isReceive", false));

        }

        public void OnTapAvatar(object[] param)
        {
            // param[0] must be a boxed int; 1, 2 and 3 pick first, second and third place, and a
            // place with player id 0 does nothing.
            int type = (int)param[0];
            if (type == 1 && FirstRankPlayerId > 0)
            {
                MonoSingletonAC<PlayerProfilePool>.Inst.ShowPlayerInfo(FirstRankPlayerId, "PopPage_ChatInfo");
            }
            else if (type == 2 && SecondRankPlayerId > 0)
            {
                MonoSingletonAC<PlayerProfilePool>.Inst.ShowPlayerInfo(SecondRankPlayerId, "PopPage_ChatInfo");
            }
            else if (type == 3 && ThirdRankPlayerId > 0)
            {
                MonoSingletonAC<PlayerProfilePool>.Inst.ShowPlayerInfo(ThirdRankPlayerId, "PopPage_ChatInfo");
            }
        }

    }
}
