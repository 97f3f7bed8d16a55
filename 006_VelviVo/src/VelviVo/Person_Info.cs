/*
 * Shows a profile statistics page, filling bindable properties either from a PlayerProfile passed
 * in the page parameters or, when none is passed, from the local ProfileMgr and UserProfile data.
 * OnBringIn picks the source each time the page is shown, and the two Show methods copy the same
 * set of values field for field. Both end by handing a JSON string to ShowChampionsRwdWall, which
 * turns it into at most three honour items in ChampionsHonourList and sets HavChampionsHonour to
 * whether any were filled. OnDismiss clears the parameters so the next showing decides its source
 * afresh.
 */
using Messengers = global::Messenger;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dravinix;
using UIBinding;
using Object = UnityEngine.Object;

namespace VelviVo
{
    /// <summary>
    /// Page whose public properties are read by the UI binding layer; each setter writes through to
    /// a private property object and each getter reads back from it, so the page keeps no second
    /// copy of the values.
    /// </summary>
    public class Person_Info : AbstractPage
    {
        /// <summary>
        /// Season medal value, taken from GetCurrentSeasonMedal for the local user or from
        /// CurrentSeasonMedal of a passed profile.
        /// </summary>
        private readonly IntProperty _privateCurrentMedalValueProperty = new IntProperty();
        public int CurrentMedalValue
        {
            get { return _privateCurrentMedalValueProperty.GetValue(); }
            set { _privateCurrentMedalValueProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Per-mode statistics come in groups of three: a time string, a match count and a win
        /// count. The PVP1, PVP2 and PVP4 groups are filled the same way, with the raw time passed
        /// through TimeFormatter.FormatFlyTime before it is stored as text.
        /// </summary>
        private readonly Property<string> _privatePVP1TimeProperty = new Property<string>();
        public string PVP1Time
        {
            get { return _privatePVP1TimeProperty.GetValue(); }
            set { _privatePVP1TimeProperty.SetValue(value, false); }
        }
        private readonly IntProperty _privatePVP1CountProperty = new IntProperty();
        public int PVP1Count
        {
            get { return _privatePVP1CountProperty.GetValue(); }
            set { _privatePVP1CountProperty.SetValue(value, false); }
        }
        private readonly IntProperty _privatePVP1WinCountProperty = new IntProperty();
        public int PVP1WinCount
        {
            get { return _privatePVP1WinCountProperty.GetValue(); }
            set { _privatePVP1WinCountProperty.SetValue(value, false); }
        }

        private readonly Property<string> _privatePVP2TimeProperty = new Property<string>();
        public string PVP2Time
        {
            get { return _privatePVP2TimeProperty.GetValue(); }
            set { _privatePVP2TimeProperty.SetValue(value, false); }
        }
        private readonly IntProperty _privatePVP2CountProperty = new IntProperty();
        public int PVP2Count
        {
            get { return _privatePVP2CountProperty.GetValue(); }
            set { _privatePVP2CountProperty.SetValue(value, false); }
        }
        private readonly IntProperty _privatePVP2WinCountProperty = new IntProperty();
        public int PVP2WinCount
        {
            get { return _privatePVP2WinCountProperty.GetValue(); }
            set { _privatePVP2WinCountProperty.SetValue(value, false); }
        }

        private readonly Property<string> _privatePVP4TimeProperty = new Property<string>();
        public string PVP4Time
        {
            get { return _privatePVP4TimeProperty.GetValue(); }
            set { _privatePVP4TimeProperty.SetValue(value, false); }
        }
        private readonly IntProperty _privatePVP4CountProperty = new IntProperty();
        public int PVP4Count
        {
            get { return _privatePVP4CountProperty.GetValue(); }
            set { _privatePVP4CountProperty.SetValue(value, false); }
        }
        private readonly IntProperty _privatePVP4WinCountProperty = new IntProperty();
        public int PVP4WinCount
        {
            get { return _privatePVP4WinCountProperty.GetValue(); }
            set { _privatePVP4WinCountProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Kept as a string because both sources convert the owned plane count with ToString before
        /// assigning it.
        /// </summary>
        private readonly Property<string> _privatePlaneOwnedValueProperty = new Property<string>();
        public string PlaneOwnedValue
        {
            get { return _privatePlaneOwnedValueProperty.GetValue(); }
            set { _privatePlaneOwnedValueProperty.SetValue(value, false); }
        }
        /// <summary>
        /// Total time across modes, formatted with the same FormatFlyTime call as the per-mode
        /// times.
        /// </summary>
        private readonly Property<string> _privateTotalFlyTimeValueProperty = new Property<string>();
        public string TotalFlyTimeValue
        {
            get { return _privateTotalFlyTimeValueProperty.GetValue(); }
            set { _privateTotalFlyTimeValueProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Challenge group of count, BP gained and wins, copied from the TZ fields of whichever
        /// profile source is in use.
        /// </summary>
        private readonly IntProperty _privateChallengeJoinCountProperty = new IntProperty();
        public int ChallengeJoinCount
        {
            get { return _privateChallengeJoinCountProperty.GetValue(); }
            set { _privateChallengeJoinCountProperty.SetValue(value, false); }
        }
        private readonly IntProperty _privateChallengeWinBpProperty = new IntProperty();
        public int ChallengeWinBp
        {
            get { return _privateChallengeWinBpProperty.GetValue(); }
            set { _privateChallengeWinBpProperty.SetValue(value, false); }
        }
        private readonly IntProperty _privateChallengeWinProperty = new IntProperty();
        public int ChallengeWin
        {
            get { return _privateChallengeWinProperty.GetValue(); }
            set { _privateChallengeWinProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Second group of count, BP gained and wins, copied from the HD fields in the same order
        /// as the challenge group.
        /// </summary>
        private readonly IntProperty _privateActJoinCountProperty = new IntProperty();
        public int ActJoinCount
        {
            get { return _privateActJoinCountProperty.GetValue(); }
            set { _privateActJoinCountProperty.SetValue(value, false); }
        }
        private readonly IntProperty _privateActWinBpProperty = new IntProperty();
        public int ActWinBp
        {
            get { return _privateActWinBpProperty.GetValue(); }
            set { _privateActWinBpProperty.SetValue(value, false); }
        }
        private readonly IntProperty _privateActWinProperty = new IntProperty();
        public int ActWin
        {
            get { return _privateActWinProperty.GetValue(); }
            set { _privateActWinProperty.SetValue(value, false); }
        }

        private readonly IntProperty _privateAirbaseAtkCountProperty = new IntProperty();
        public int AirbaseAtkCount
        {
            get { return _privateAirbaseAtkCountProperty.GetValue(); }
            set { _privateAirbaseAtkCountProperty.SetValue(value, false); }
        }
        private readonly IntProperty _privateAirbaseWinAtkCountProperty = new IntProperty();
        public int AirbaseWinAtkCount
        {
            get { return _privateAirbaseWinAtkCountProperty.GetValue(); }
            set { _privateAirbaseWinAtkCountProperty.SetValue(value, false); }
        }
        private readonly IntProperty _privateAirbaseDefCountProperty = new IntProperty();
        public int AirbaseDefCount
        {
            get { return _privateAirbaseDefCountProperty.GetValue(); }
            set { _privateAirbaseDefCountProperty.SetValue(value, false); }
        }
        private readonly IntProperty _privateAirbaseWinDefCountProperty = new IntProperty();
        public int AirbaseWinDefCount
        {
            get { return _privateAirbaseWinDefCountProperty.GetValue(); }
            set { _privateAirbaseWinDefCountProperty.SetValue(value, false); }
        }
        
        /// <summary>
        /// Territory battle count and wins, from TerritoryBattleCnt and TerritoryBattleWinCnt of
        /// the chosen source.
        /// </summary>
        private readonly IntProperty _privateEmpireJoinCountProperty = new IntProperty();
        public int EmpireJoinCount
        {
            get { return _privateEmpireJoinCountProperty.GetValue(); }
            set { _privateEmpireJoinCountProperty.SetValue(value, false); }
        }
        private readonly IntProperty _privateEmpireWinCountProperty = new IntProperty();
        public int EmpireWinCount
        {
            get { return _privateEmpireWinCountProperty.GetValue(); }
            set { _privateEmpireWinCountProperty.SetValue(value, false); }
        }
        
        /// <summary>
        /// True only when ShowChampionsRwdWall filled at least one honour item; each early exit in
        /// that method sets it to false.
        /// </summary>
        private readonly Property<bool> _privateHavChampionsHonourProperty = new Property<bool>();
        public bool HavChampionsHonour
        {
            get { return _privateHavChampionsHonourProperty.GetValue(); }
            set { _privateHavChampionsHonourProperty.SetValue(value, false); }
        }
        /// <summary>
        /// Honour items are fetched by index through UIBindingHelper.GetItem; the collection
        /// instance itself is created once and only its contents change.
        /// </summary>
        private readonly Collection<PersonInfoChampionsHonourItem> _privateChampionsHonourList = new Collection<PersonInfoChampionsHonourItem>();
        public Collection<PersonInfoChampionsHonourItem> ChampionsHonourList
        {
            get { return _privateChampionsHonourList; }
        }
        /// <summary>
        /// Profile of another player, set only when the parameters carry a "profile" entry; it is
        /// not cleared when the page later shows the local user.
        /// </summary>
        private PlayerProfile playerPro;
        /// <summary>
        /// Optional scroll view; when it is assigned it is reset to the top on every bring-in.
        /// </summary>
        public UnityEngine.UI.ScrollRect scroll;
        public override void OnCreate()
        {
        }
        public override void OnBringIn()
        {
            // A "profile" entry selects the other-player view and its absence selects the local
            // user. The cast throws InvalidCastException if the entry holds some other non-null
            // type.
            if (Param.ContainsKey("profile"))
            {
                playerPro = (PlayerProfile)Param["profile"];
                ShowPlayerProfile();
            }
            else
            {
                ShowUserProfile();
            }
            if (scroll != null)
            {
                // A vertical normalized position of 1 is the top of a Unity ScrollRect, so each
                // showing starts scrolled to the top rather than where the user left it.
                scroll.verticalNormalizedPosition = 1;
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            // Emptying the parameters before the base dismissal means a later bring-in without a
            // new "profile" entry takes the local-user branch instead of seeing the old entry.
            Param.Clear();
            base.OnDismiss(destroyed);
        }

        /// <summary>
        /// Reads every statistic from the ProfileMgr sub-profiles; only the honour wall string
        /// comes from UserProfile.Inst instead.
        /// </summary>
        private void ShowUserProfile()
        {
            CurrentMedalValue = ProfileMgr.MedalProfile.GetCurrentSeasonMedal();
            PVP1Time = TimeFormatter.FormatFlyTime(ProfileMgr.BattleRecordProfile.PVP1TotalTime);
            PVP1Count = ProfileMgr.BattleRecordProfile.PVP1Count;
            PVP1WinCount = ProfileMgr.BattleRecordProfile.PVP1WinCount;
            PVP2Time = TimeFormatter.FormatFlyTime(ProfileMgr.BattleRecordProfile.PVP2TotalTime);
            PVP2Count = ProfileMgr.BattleRecordProfile.PVP2Count;
            PVP2WinCount = ProfileMgr.BattleRecordProfile.PVP2WinCount;
            PVP4Time = TimeFormatter.FormatFlyTime(ProfileMgr.BattleRecordProfile.PVP4TotalTime);
            PVP4Count = ProfileMgr.BattleRecordProfile.PVP4Count;
            PVP4WinCount = ProfileMgr.BattleRecordProfile.PVP4WinCount;
            PlaneOwnedValue = ProfileMgr.PlaneProfile.GetOwnedPlanesCount().ToString();
            TotalFlyTimeValue = TimeFormatter.FormatFlyTime(ProfileMgr.BattleRecordProfile.TotalTime);
            ChallengeJoinCount = ProfileMgr.BattleRecordProfile.TZCnt;
            ChallengeWinBp = ProfileMgr.BattleRecordProfile.TZGotBp;
            ChallengeWin = ProfileMgr.BattleRecordProfile.TZWinCnt;
            ActJoinCount = ProfileMgr.BattleRecordProfile.HDCnt;
            ActWinBp = ProfileMgr.BattleRecordProfile.HDGotBp;
            ActWin = ProfileMgr.BattleRecordProfile.HDWinCnt;
            EmpireJoinCount = ProfileMgr.BattleRecordProfile.TerritoryBattleCnt;
            EmpireWinCount = ProfileMgr.BattleRecordProfile.TerritoryBattleWinCnt;
            ShowChampionsRwdWall(UserProfile.Inst.ChampionsLeaguehRwd);
        }

        /// <summary>
        /// Mirrors ShowUserProfile field for field. When the "profile" entry was present but null,
        /// nothing is assigned, so every property and the honour list keep what the page showed
        /// before.
        /// </summary>
        private void ShowPlayerProfile()
        {
            if (playerPro != null)
            {
                CurrentMedalValue = playerPro.CurrentSeasonMedal;
                PVP1Time = TimeFormatter.FormatFlyTime(playerPro.PVP1TotalTime);
                PVP1Count = playerPro.PVP1Count;
                PVP1WinCount = playerPro.PVP1WinCount;
                PVP2Time = TimeFormatter.FormatFlyTime(playerPro.PVP2TotalTime);
                PVP2Count = playerPro.PVP2Count;
                PVP2WinCount = playerPro.PVP2WinCount;
                PVP4Time = TimeFormatter.FormatFlyTime(playerPro.PVP4TotalTime);
                PVP4Count = playerPro.PVP4Count;
                PVP4WinCount = playerPro.PVP4WinCount;
                PlaneOwnedValue = playerPro.OwnedPlaneCount.ToString();
                TotalFlyTimeValue = TimeFormatter.FormatFlyTime(playerPro.TotalTime);
                ChallengeJoinCount = playerPro.TZCnt;
                ChallengeWinBp = playerPro.TZGotBp;
                ChallengeWin = playerPro.TZWinCnt;
                ActJoinCount = playerPro.HDCnt;
                ActWinBp = playerPro.HDGotBp;
                ActWin = playerPro.HDWinCnt;
                EmpireJoinCount = playerPro.TerritoryBattleCnt;
                EmpireWinCount = playerPro.TerritoryBattleWinCnt;
                ShowChampionsRwdWall(playerPro.ChampionsLeaguehRwd);
            }
        }

        /// <summary>
        /// Expects a JSON object with an "rwd" object mapping season keys to reward type strings
        /// and an optional "wall" array of season keys. Null or empty input, a missing "rwd" key,
        /// or an "rwd" value that is not an object set HavChampionsHonour to false and leave
        /// ChampionsHonourList untouched.
        /// </summary>
        private void ShowChampionsRwdWall(string championsLeaguehRwd)
        {
            if (!string.IsNullOrEmpty(championsLeaguehRwd))
            {
                // MiniJSON yields Dictionary<string, object> for JSON objects and List<object> for
                // arrays, which is what the as-casts below depend on.
                var data = Dravinix.MiniJSON.Json.Deserialize(championsLeaguehRwd) as Dictionary<string, object>;
                if (data.ContainsKey("rwd"))
                {
                    
                    Dictionary<string, object> rwd = data["rwd"] as Dictionary<string, object>;
                    if (rwd == null)
                    {
                        HavChampionsHonour = false;
                        return;
                    }

                    // count is both the next index handed to GetItem and, after the loops, the
                    // number of items filled.
                    int count = 0;
                    // With a "wall" array the seasons appear in the array's order; each entry's
                    // text must be a key of "rwd", or the lookup below throws
                    // KeyNotFoundException.
                    if (data.ContainsKey("wall"))
                    {
                        foreach (var item in data["wall"] as List<object>)
                        {
                            string season = item.ToString();
                            string constType = rwd[season].ToString();

                            // count is incremented in the same expression, so the first item is
                            // fetched at index 0 and count is 1 after it.
                            PersonInfoChampionsHonourItem model = UIBindingHelper.GetItem<PersonInfoChampionsHonourItem>(count++, ChampionsHonourList);
                            model.SeasonTitle = season;
                            model.Icon = UIDataUtils.GetChampionsRewardIcon(constType);
                            model.ConstType = constType;
                            SetChampionsRwdWallIconPos(model, constType);
                            // Caps the wall at three items; with five wall seasons only the first
                            // three are shown.
                            if (count >= 3)
                                break;
                        }
                    }
                    else
                    {
                        // Without a "wall" array every key of "rwd" is a candidate, ordered
                        // numerically so the latest seasons can be taken from the end.
                        List<string> seasonList = rwd.Keys.ToList();
                        seasonList.Sort((a, b) =>
                        {
                            // Sorting uses everything after the first character of each key,
                            // parsed as an int. Keys shorter than two characters or with a
                            // non-digit there throw.
                            string seasonA = a.Substring(1);
                            string seasonB = b.Substring(1);
                            // Ascending order by the parsed number: keys "A10", "A3" and "A1"
                            // become A1, A3, A10, whereas plain string order would put A10 before
                            // A3.
                            return int.Parse(seasonA) - int.Parse(seasonB);
                        });
                        // Starts three from the end so only the three highest seasons are shown,
                        // lowest first: with seven keys i runs 4, 5, 6; with two keys Mathf.Max
                        // keeps the start at 0 and both are shown.
                        for (int i = Mathf.Max(0, seasonList.Count - 3); i < seasonList.Count; i++)
                        {
                            string season = seasonList[i];
                            string constType = rwd[season].ToString();
                            PersonInfoChampionsHonourItem model = UIBindingHelper.GetItem<PersonInfoChampionsHonourItem>(count++, ChampionsHonourList);
                            model.SeasonTitle = season;
                            model.Icon = UIDataUtils.GetChampionsRewardIcon(constType);
                            model.ConstType = constType;
                            SetChampionsRwdWallIconPos(model, constType);
                            if (count >= 3)
                                break;
                        }
                    }
                    // Called after either branch with this call's filled count and the list, so
                    // the trimming is based on what was filled just now.
                    PageHepler.RemoveMoreoutItem(count,ChampionsHonourList);
                    HavChampionsHonour = count > 0 ? true : false;
                }
                else
                {
                    HavChampionsHonour = false;
                }
            }
            else
            {
                HavChampionsHonour = false;
            }
        }

        /// <summary>
        /// Only the icon scale is set: 0.55 for the three JB reward types and 0.6 for any other
        /// type, including unrecognised ones.
        /// </summary>
        private void SetChampionsRwdWallIconPos(PersonInfoChampionsHonourItem model,string constType)
        {
            if (constType == "JB-1")
            {
                model.IconScale = Vector3.one * 0.55f;
            }
            else if (constType == "JB-2")
            {
                model.IconScale = Vector3.one * 0.55f;
            }
            else if (constType == "JB-3")
            {
                model.IconScale = Vector3.one * 0.55f;
            }
            else
            {
                model.IconScale = Vector3.one * 0.6f;
            }
        }
    }
}
