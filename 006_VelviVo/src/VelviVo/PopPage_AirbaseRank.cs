/*
 * Shows the season rank popup with two tabs, the season title and countdown, and the previous
 * season's top three. Top players are fetched by RPC at most once per 30 seconds per season, and
 * the reply is cached in cacheData for redraws in between. While HasReward2Receive is true, the
 * top list is emptied; claiming the reward clears the flag and rebuilds the list. A one-second
 * TimeDown timer runs from bring-in to dismiss.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Dravinix;
using UIBinding;
using UnityEngine.EventSystems;

namespace VelviVo
{
    public class PopPage_AirbaseRank : PopTabsPage
    {
        /// <summary>
        /// ShowInfoBubble selects btnInfo1 when ShowRight is true and btnInfo2 otherwise, so both
        /// buttons must be assigned.
        /// </summary>
        public RectTransform btnInfo1;
        public RectTransform btnInfo2;
        private readonly Property<bool> _privateShowRightProperty = new Property<bool>();
        private readonly Property<string> _privateCurSeasonTitleProperty = new Property<string>();
        private readonly Property<string> _privateCurSeasonIdProperty = new Property<string>();
        private readonly Property<string> _privateSeasonLeftTimeProperty = new Property<string>();
        private readonly Property<string> _privateForwardSeasonProperty = new Property<string>();
        private readonly Property<bool> _privateHasReward2ReceiveProperty = new Property<bool>();

        public bool ShowRight { get => _privateShowRightProperty.GetValue(); set => _privateShowRightProperty.SetValue(value); }
        public string CurSeasonTitle { get => _privateCurSeasonTitleProperty.GetValue(); set => _privateCurSeasonTitleProperty.SetValue(value); }
        public string CurSeasonId { get => _privateCurSeasonIdProperty.GetValue(); set => _privateCurSeasonIdProperty.SetValue(value); }
        public string SeasonLeftTime { get => _privateSeasonLeftTimeProperty.GetValue(); set => _privateSeasonLeftTimeProperty.SetValue(value); }
        public string ForwardSeason { get => _privateForwardSeasonProperty.GetValue(); set => _privateForwardSeasonProperty.SetValue(value); }
        public bool HasReward2Receive { get => _privateHasReward2ReceiveProperty.GetValue(); set => _privateHasReward2ReceiveProperty.SetValue(value); }

        private readonly Property<string> _privateTitleProperty = new Property<string>();

        private readonly Property<bool> _privateShowTitleProperty = new Property<bool>();
        public string Title { get => _privateTitleProperty.GetValue(); set => _privateTitleProperty.SetValue(value); }
        public bool ShowTitle { get => _privateShowTitleProperty.GetValue(); set => _privateShowTitleProperty.SetValue(value); }

        private readonly Collection<LastAirBaseSeasonRankItem> _privateLastSeasonList = new Collection<LastAirBaseSeasonRankItem>();
        public Collection<LastAirBaseSeasonRankItem> LastSeasonList { get => _privateLastSeasonList; }

        private int _lastSeasonId = 0;
        /// <summary>
        /// Starting at -120 puts the first check well outside the 30-second interval, so the first
        /// bring-in requests.
        /// </summary>
        float _lastGetTime = -120f;
        float _syncInterval = 30f;

        public override void OnCreate()
        {
            CloseVisible = true;
            SetTapPages("AirBaseRank_TopPlayers", "AirBaseRank_TeamPlayerRank");
        }
        
        public override void OnBringIn()
        {
            // Outside a team, both tab labels are blank and one title is shown. In a team, the
            // tabs are labelled and the title is blank.
            if(!Singleton<UserProfile>.Inst.InTeam)
            {
                BtnText1 = "";
                BtnText2 = "";
                this.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("TopPlayers_Title"));
            }
            else
            {
                BtnText1 = LanguageManager.GetValue("TopPlayers_Title");
                BtnText2 = LanguageManager.GetValue("MyTeam");
                this.Title = "";
            }
            CurSeasonTitle= LanguageManager.GetValue(string.Format("AirBaseSeasonName{0}", ProfileMgr.AirbaseSeasonProfile.ServerSeasonId));
            CurSeasonId= LanguageManager.GetValue("AirBaseSeasonNumber", ProfileMgr.AirbaseSeasonProfile.ServerSeasonId);
            // The previous season label uses ServerSeasonId minus one, so season 7 shows season 6.
            ForwardSeason = LanguageManager.GetValue("AirBaseSeasonNumber", ProfileMgr.AirbaseSeasonProfile.ServerSeasonId - 1);
            HasReward2Receive = ProfileMgr.AirbaseSeasonProfile.HasSeasonRankReward2Received();
            GetTopPlayers();
            // Selects the first tab on every bring-in.
            OnTapBtn(new object[] { 0 });
            InvokeRepeating("TimeDown", 0f, 1f);
        }

        private void GetTopPlayers()
        {
            // A request goes out when 30 seconds have passed since the last one, when the season
            // has changed, or when nothing is cached. _lastGetTime is set on sending, so calls
            // within the window reuse the cache.
            if(_lastGetTime + _syncInterval < Time.realtimeSinceStartup || _lastSeasonId != ProfileMgr.AirbaseSeasonProfile.ServerSeasonId || cacheData == null)
            {
                _lastSeasonId = ProfileMgr.AirbaseSeasonProfile.ServerSeasonId;
                _lastGetTime = Time.realtimeSinceStartup;
                AsyncJsonRPC.Request("AirbaseLogic:GetLastTop3").OnRequestCompleted(UpdateLeaderboard);
            }
            else
            {
                // cacheData is null until a request completes with data, and then the branch above
                // fetches instead.
                UpdateLeaderboard(cacheData);
            }
        }

        IDictionary<string, object> cacheData;

        void UpdateLeaderboard(IDictionary<string, object> dict)
        {
            // The reply is cached before it is read, so later calls within the interval redraw
            // from it.
            cacheData = dict;
            if (dict.TryGetValue("Top3", out object obj))
            {
                // With Top3 present, the right side is shown; without it, the right side is shown
                // only while a reward waits.
                this.ShowRight = true;
                if(!HasReward2Receive)
                {
                    List<object> cfgs = obj as List<object>;
                    if (cfgs != null)
                    {
                        // Entries are ordered ascending by their element 2 parsed as an integer.
                        cfgs = cfgs.OrderBy(o=> int.Parse((o as List<object>)?[2].ToString() ?? String.Empty)).ToList();
                        for (int i = 0; i < cfgs.Count; ++i)
                        {
                            List<object> data = cfgs[i] as List<object>;
                            LastAirBaseSeasonRankItem itemContext = UIBindingHelper.GetItem<LastAirBaseSeasonRankItem>(i, this.LastSeasonList);
                            itemContext.FillData(data);
                        }
                        // Drops rows beyond the new count that are left from a longer earlier
                        // list.
                        PageHepler.RemoveMoreoutItem(cfgs.Count, this.LastSeasonList);
                    }
                }
                else
                {
                    // While a reward waits, every row is removed.
                    PageHepler.RemoveMoreoutItem(0, this.LastSeasonList);
                }
            }
            else{
                ShowRight = HasReward2Receive;
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke("TimeDown");
            base.OnDismiss(destroyed);
        }

        void TimeDown()
        {
            // 倒计时
            double seasonEndTime = ProfileMgr.AirbaseSeasonProfile.SeasonEndTime;
            // Seconds left on server time; at zero or below, the end tip replaces the countdown.
            double durationSec = seasonEndTime - MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            if (durationSec > 0)
            {
                // 赛季剩余时间
                SeasonLeftTime = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTimeByColor(durationSec, TimeFormatter.TimeUnitType.DownToSeconds, "#FFFFFF");
            }
            else
            {
                SeasonLeftTime = LanguageManager.GetValue("SeasonEndTip");
            }
        }

        public void OnTapReceiveRankReward()
        {
            // Blocking request. On success with the reward field present, it shows the reward
            // balance with the rank, then clears HasReward2Receive before GetTopPlayers so the top
            // list is rebuilt rather than emptied.
            Client.BlockedRequest("AirbaseLogic:ReceiveSeasonRankReward")
            .OnRequestSuccess((JsonRPCResult t) => {
                if (t.Success && t.ContainsKey("AirBaseSeasonRankReward"))
                {
                    var rewardstr = t["AirBaseSeasonRankReward"].ToString();
                    var rank = t.GetInt("AirBaseSeasonRankRewardSeasonRank");
                    PageHepler.Workflow_ShowRewardBalance(CfgDataUtils.ParseRewardList(rewardstr), null, PageParam.Hash("airBaseSeasonRank", rank));
                    HasReward2Receive = false;
                    GetTopPlayers();
                }
            });
        }

        public void ClickInfo()
        {
            PageMgr.ShowPopPage<PopPage_AirBaseSeasonRankReward>();
            MonoSingletonAC<BubbleManager>.Inst.HideCurrentBubble();
        }

        public void ShowInfoBubble()
        {
            // Selects whichever info button is visible, then shows a bubble that does not
            // auto-hide and stops the current UI clip when hidden.
            EventSystem.current.SetSelectedGameObject(ShowRight ? btnInfo1.gameObject : btnInfo2.gameObject);
            GeneralBubble bubble = MonoSingletonAC<BubbleManager>.Inst.Show<GeneralBubble>(BubbleDirection.Up, PageParam.Hash(
                "title", String.Empty,
                "msg", LanguageManager.GetValue("tHint_CheckTopPlayerRankReward"),
                "onHide", new Action(UnitsAudioHelper.StopCurrentUIClip)));
            PageHepler.PlayUIClipOnLanguage("tHint_CheckTopPlayerRankReward", true);
            bubble.AutoHide = false;
        }

        public void OnTapAirbaseChallenge()
        {
            PageMgr.ShowPopPage<PopPage_AirbaseChallenge>();
        }
    }
}
