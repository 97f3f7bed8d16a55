/*
 * Shows the current infinite-battle matchmaking group while it waits for a match, with the local
 * player first and the others ordered by join time. OnBringIn reads the page parameters, resets
 * state, draws the roster and subscribes RefreshPage to group updates; OnDismiss unsubscribes and
 * turns map finger input back on. Each frame, Update cycles the dot text, refreshes the
 * remaining-time tip and polls the group's MatchSuccess. Once that is true it starts
 * PlayAnimation, which plays the VS icon frames, counts down ten seconds and then allows the
 * battlefield to load. If there is no current group, Update disables itself and returns to the
 * previous page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.Realtime;
using UIBinding;
using UnityEngine;

namespace VelviVo
{
    public class PopPage_InfiniteBattleVersus : AbstractPage
    {
        public string MatchBeginText
        {
            get => _privateMatchBeginTextProperty.GetValue();
            set => _privateMatchBeginTextProperty.SetValue(value);
        }
        public bool Cancelable
        {
            get => _privateCancelableProperty.GetValue();
            set => _privateCancelableProperty.SetValue(value);
        }
        public string VersusIcon
        {
            get => _privateVersusIconProperty.GetValue();
            set => _privateVersusIconProperty.SetValue(value);
        }
        public string CancelBtnTxt
        {
            get => _privateCancelBtnTxtProperty.GetValue();
            set => _privateCancelBtnTxtProperty.SetValue(value);
        }
        public string TweenText
        {
            get => _privateTweenTextProperty.GetValue();
            set => _privateTweenTextProperty.SetValue(value);
        }
        public string MatchTimeLeft
        {
            get => _privateMatchTimeLeftProperty.GetValue();
            set => _privateMatchTimeLeftProperty.SetValue(value);
        }
        public string MatchTips
        {
            get => _privateMatchTipsProperty.GetValue();
            set => _privateMatchTipsProperty.SetValue(value);
        }
        public bool MatchSucc
        {
            get => _privateMatchSuccProperty.GetValue();
            set => _privateMatchSuccProperty.SetValue(value);
        }
        /// <summary>
        /// Rows for the roster, filled by RefreshPage in display order: the local player first,
        /// then the others.
        /// </summary>
        public Collection<InfiniteBattleVersusItem> Players => _privatePlayers;
        private readonly Property<string> _privateMatchBeginTextProperty = new();
        /// <summary>
        /// Starts true. Update clears it once the match succeeds, and ClickCancel ignores clicks
        /// while it is false.
        /// </summary>
        private readonly BoolProperty _privateCancelableProperty = new(true);
        private readonly Property<string> _privateVersusIconProperty = new();
        private readonly Property<string> _privateCancelBtnTxtProperty = new();
        private readonly Property<string> _privateTweenTextProperty = new();
        private readonly Property<string> _privateMatchTimeLeftProperty = new();
        private readonly Property<string> _privateMatchTipsProperty = new();
        private readonly Property<bool> _privateMatchSuccProperty = new();
        private readonly Collection<InfiniteBattleVersusItem> _privatePlayers = new();
        private bool _isRematch = false;
        private List<string> planeList;
        private int roundIndex;
        private GameMode gameMode = GameMode.Undefined;
        /// <summary>
        /// Read from the first roster row, which is the local player when present, and sent to
        /// analytics after the countdown.
        /// </summary>
        private PlaneCategory _battleCat;
        /// <summary>
        /// Four frames, each three characters wide, so the animated dots keep a constant width.
        /// Update moves to the next frame about once per second.
        /// </summary>
        private List<string> DispTweenTips = new()
        {
            "   ",
            ".  ",
            ".. ",
            "..."
        };
        /// <summary>
        /// Time.timeSinceLevelLoad at the last dot frame change. OnDismiss resets it to 0, so the
        /// first Update after the next bring-in changes the frame at once.
        /// </summary>
        private float LastDistTweenTime;
        private int LastDispTweenIdx;

        public override void OnCreate() { }

        public override void OnBringIn()
        {
            if (MonoSingleton<Han>.Exist())
            {
                MonoSingleton<Han>.Inst.Active3DCamera(true);
            }

            // roundIndex defaults to 1 and appears in the RoundInMatch tip. planeList is popped
            // from the parameters and only passed to analytics.
            roundIndex = Param.GetInt("roundIndex", 1);
            planeList = Param.TryPopGet<List<string>>("planeList");
            CancelBtnTxt = LanguageManager.GetValue("Cancel");
            MatchTimeLeft = "";
            if (PageMgr.IsPageActive("Territory_NoticeTips")) { PageMgr.Hide("Territory_NoticeTips", withTween: false); }
            if (PageMgr.IsPageActive("ChampionsLeague_NoticeTips")) { PageMgr.Hide("ChampionsLeague_NoticeTips", withTween: false); }

            // hide the map finger control
            if (MonoSingleton<UGUIMapController>.Exist() && MonoSingleton<UGUIMapController>.Inst.InMap)
            {
                UGUIMapController.IgnoreFinger(true);
            }

            // Clears the match flag and re-enables the component, so Update runs again even if an
            // earlier showing disabled it.
            MatchSucc = false;
            enabled = true;
            var group = GetCurrentGroup();
            // With no group, the event subscription is skipped. The next Update sees the null
            // group and returns the page.
            if (group == null) return;

            VersusIcon = $"VS_1";
            gameMode = group.GameMode;
            MatchBeginText = string.Empty;

            // Draws the roster once right away, because the event only fires on later group
            // changes. OnDismiss removes this handler.
            RefreshPage();
            InfiniteBattleGroupMgr.OnGroupUpdateEvent += RefreshPage;
        }
        public override void OnFinishBringIn()
        {
            base.OnFinishBringIn();
            // Calls DisagreeAll on the invite manager only when the invite bubble page is active.
            if (PageMgr.IsPageActive("Bubble_InviteTips"))
            {
                MonoSingletonAC<InviteTipsMgr>.Inst.DisagreeAll();
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            // Unsubscribes first so that group updates no longer redraw a dismissed page.
            InfiniteBattleGroupMgr.OnGroupUpdateEvent -= RefreshPage;
            // show the map finger control
            if (MonoSingleton<UGUIMapController>.Exist())
            {
                // Turns finger input back on whenever the controller exists, even if OnBringIn did
                // not turn it off because the map was not shown.
                UGUIMapController.IgnoreFinger(false);
            }

            LastDispTweenIdx = 0;
            LastDistTweenTime = 0;
        }

        private void RefreshPage()
        {
            var group = GetCurrentGroup();
            // Once the match has succeeded the roster is frozen. An empty actor table also returns
            // early and leaves the existing rows in place.
            if (group == null || group.MatchSuccess) return;

            var plays = group.ActorProperties;
            if (plays.Count == 0)
                return;

            List<Dictionary<string, object>> otherList = new List<Dictionary<string, object>>();
            Dictionary<string, object> selfDic = null;
            // Splits the local player, matched by RealtimeMgr's ClientId, from everyone else.
            foreach (var kv in plays)
            {
                var dic = kv.Value;

                if (kv.Key == MonoSingleton<RealtimeMgr>.Inst.ClientId)
                    selfDic = dic;
                else
                    otherList.Add(dic);
            }

            otherList.Sort(Comparison);

            // The local player is inserted after sorting so it always takes row 0. Without it, the
            // earliest joiner takes row 0.
            if (selfDic != null)
                otherList.Insert(0, selfDic);

            for (int i = 0; i < otherList.Count; i++)
            {
                // Reuses or creates row i. RemoveMoreoutItem then trims the leftovers; for
                // example, 3 players after a previous 4 leaves 3 rows.
                var item = UIBindingHelper.GetItem<InfiniteBattleVersusItem>(i, Players);
                item.Setup(otherList[i]);
                if (i == 0)
                {
                    _battleCat = (PlaneCategory)Enum.Parse(typeof(PlaneCategory), otherList[i].Get(CloudMsgKey.BattlePlaneCat, (string)null));
                }
            }

            PageHepler.RemoveMoreoutItem(otherList.Count, Players);
        }

        /// <summary>
        /// Sorts by JoinRoomTime, then by JoinGroupTime, both ascending. A missing key counts as 0
        /// and sorts first. Example: room times 100 and 100 with group times 50 and 40 put the
        /// second player ahead.
        /// </summary>
        private static int Comparison(Dictionary<string, object> dic1, Dictionary<string, object> dic2)
        {
            long roomTime1 = dic1.Get(CloudMsgKey.JoinRoomTime, 0L);
            long roomTime2 = dic2.Get(CloudMsgKey.JoinRoomTime, 0L);
            long groupTime1 = dic1.Get(CloudMsgKey.JoinGroupTime, 0L);
            long groupTime2 = dic2.Get(CloudMsgKey.JoinGroupTime, 0L);
            if (roomTime1 != roomTime2)
            {
                return roomTime1.CompareTo(roomTime2);
            }

            return groupTime1.CompareTo(groupTime2);
        }

        [InspectorButton(InspectorDiplayMode.Playing)]
        private IEnumerator PlayAnimation()
        {
            MatchBeginText = string.Empty;
            int i = 1;
            // Shows VS_1 to VS_8 at about 12 frames per second, roughly 0.67 s in total. Real-time
            // waits keep this independent of Time.timeScale.
            while (i <= 8)
            {
                VersusIcon = $"VS_{i}";
                i++;
                yield return Yielders.GetWaitForSecondsRealtime(0.08333325f);
            }

            // Shows 10 down to 1, one number per second, restarting the "VSText" tween for each
            // number.
            double countDown = 10;
            while (countDown > 0)
            {
                DOTween.Restart("VSText");
                MatchBeginText = countDown.ToString();
                yield return Yielders.GetWaitForSecondsRealtime(1);
                countDown--;
            }

            countDown = 0;
            MatchBeginText = LanguageManager.GetValue("Start");
            yield return Yielders.GetWaitForSecondsRealtime(0.5f);
            // The battlefield may load only after the countdown and the half-second "Start" text
            // have finished.
            MonoSingletonAC<Photon.GameRoomMgr>.Inst.SetCanLoadBattlefield(true);
            GA.GameAnalysis.GA_InfiniteBattle(gameMode, _battleCat, planeList);
        }

        private void Update()
        {
            if (Time.timeSinceLevelLoad - LastDistTweenTime > 1)
            {
                LastDistTweenTime = Time.timeSinceLevelLoad;
                TweenText = DispTweenTips[LastDispTweenIdx];
                LastDispTweenIdx++;
                if (LastDispTweenIdx >= DispTweenTips.Count)
                {
                    LastDispTweenIdx = 0;
                }
            }

            var group = GetCurrentGroup();
            if (MatchSucc)
            {
                MatchTips = LanguageManager.GetValue("MatchUpSuccess");
            }
            else if (group != null)
            {
                // Time left is the group's BattleTime minus the server clock, formatted for the
                // RoundInMatch tip.
                var remainingTime = group.BattleTime - MonoSingleton<TimeManager>.Inst.ServerTime;
                MatchTips = LanguageManager.GetValue("RoundInMatch", roundIndex, TimeFormatter.FormatTime(remainingTime));

                // Latching the flag here makes later frames take the first branch, so
                // PlayAnimation starts only once per showing.
                MatchSucc = group.MatchSuccess;
                if (MatchSucc)
                {
                    StartCoroutine(PlayAnimation());
                }

                Cancelable = !MatchSucc;

                // The text depends on the game mode. Other modes leave MatchTimeLeft as OnBringIn
                // set it.
                if (group.GameMode == GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG)
                {
                    MatchTimeLeft = MatchSucc ? LanguageManager.GetValue("AceSupBattleEnterTip") : LanguageManager.GetValue("AirSupremacy_CaptureFlagBattleStartTip");
                }
                else if (group.GameMode == GameMode.PHOTON_INFINITE_BATTLE_SINGLESCUFFLE)
                {
                    MatchTimeLeft = MatchSucc ? LanguageManager.GetValue("AceSupBattleEnterTip") : LanguageManager.GetValue("AirSupremacy_ScuffleBattleStartTip");
                }
                else if (group.GameMode == GameMode.PHOTON_INFINITE_BATTLE_FLEETSTRIKE)
                {
                    MatchTimeLeft = MatchSucc ? LanguageManager.GetValue("AceSupBattleEnterTip") : LanguageManager.GetValue("AirSupremacy_FleetRaidStartTip");
                }
            }
            else
            {
                // With no group there is nothing left to wait for, so Update stops and the page is
                // closed.
                MatchTips = "";
                enabled = false;
                PageMgr.ReturnPage();
            }
        }

        public void ClickCancel()
        {
            if (!Cancelable)
                return;

            var group = GetCurrentGroup();
            if (group != null)
            {
                // The page does not close here. It closes from Update once CurrentGroup is null.
                MonoSingleton<InfiniteBattleGroupMgr>.Inst.LeaveGroup(false);
            }
        }

        private InfiniteBattleGroup GetCurrentGroup() => MonoSingleton<InfiniteBattleGroupMgr>.Inst.CurrentGroup;
    }
}
