/*
 * Provides the popup for staking gold on which of the ranked players finishes first, together with
 * its row type. The page takes player ids from CLGroupMgr.GetRankIn32Players and splits them into
 * StakeList and BattleLosedList. A player goes to BattleLosedList after losing a finished battle
 * in a group whose stage ends in 3. Refresh rebuilds both lists whenever a "UserProfileUpdate"
 * message or a CLGroupMgr group update arrives; OnBringIn does not call it directly but does
 * request SyncStakeInfos. A one-second timer shows the countdown to the next scheduled battle.
 * Tapping stake on a row runs a chain of gold selection, purchase, confirmation dialog and finally
 * StakeGroup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using Dravinix.Realtime;

namespace VelviVo
{
    /// <summary>
    /// One row of either list: bound display values plus an unbound PlayerId used by the tap
    /// handlers.
    /// </summary>
    public class ChampionsRankOneStakeItem : ItemContext
    {
        private readonly UIBinding.Property<string> _privateAvatarProperty = new UIBinding.Property<string>();
        public string Avatar
        {
            get { return _privateAvatarProperty.GetValue(); }
            set { _privateAvatarProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateNameProperty = new UIBinding.Property<string>();
        public string Name
        {
            get { return _privateNameProperty.GetValue();}
            set { _privateNameProperty.SetValue(value, false);}
        }

        private readonly UIBinding.Property<int> _privateStakeCntProperty = new UIBinding.Property<int>();
        public int StakeCnt
        {
            get { return _privateStakeCntProperty.GetValue(); }
            set { _privateStakeCntProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<bool> _privateCanStakeProperty = new UIBinding.Property<bool>();
        public bool CanStake
        {
            get { return _privateCanStakeProperty.GetValue(); }
            set { _privateCanStakeProperty.SetValue(value, false); }
        }
        
        private readonly UIBinding.Property<int> _privateStakeCoinProperty = new UIBinding.Property<int>();
        public int StakeCoin
        {
            get { return _privateStakeCoinProperty.GetValue(); }
            set { _privateStakeCoinProperty.SetValue(value, false); }
        }
        
        private readonly UIBinding.Property<bool> _privateStakeLosedProperty = new UIBinding.Property<bool>();
        public bool StakeLosed
        {
            get { return _privateStakeLosedProperty.GetValue(); }
            set { _privateStakeLosedProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<bool> _privateGiveUpProperty = new UIBinding.Property<bool>();
        public bool GiveUp
        {
            get { return _privateGiveUpProperty.GetValue(); }
            set { _privateGiveUpProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Plain field, not bound to the view; 0 marks a row without a player, and the avatar tap
        /// ignores it.
        /// </summary>
        public int PlayerId;
        
        public void OnTapAvatar()
        {
            if (PlayerId == 0)
            {
                return;
            }

            // No bubble opens for the current user's own avatar; the name and team id for the
            // bubble are looked up in CLGroupMgr by id.
            if (PlayerId == UserProfile.Inst.PlayerId)
            {
                return;
            }
            
            BubbleManager.Inst.Show("ChampionsRankBubble", BubbleDirection.BottomLeft, PageParam.Hash("alias", CLGroupMgr.Inst.GetPlayerName(PlayerId), "playerId", PlayerId, "teamId", CLGroupMgr.Inst.GetPlayerTeamId(PlayerId), "posOffset", Vector2.zero));
        }

        /// <summary>
        /// The reward multiple depends on the current time window: before the first group battle it
        /// is StakeScale_1, before the Four2Two battle StakeScale_2, and after all group battles up
        /// to the first finals battle StakeScale_3. Outside those windows it stays 0.
        /// </summary>
        public void OnTapStake()
        {
            var cfgData = CfgDataCollection.GetChampionsLeagueCfgData();
            var cfgItem = cfgData.CheckActiveSeason();
            var stakeMultiple = 0.0f;
            if (cfgItem == null)
            {
                // With no active season the tap does nothing.
                return;
            }

            var tempNow = cfgData.NowTime;
            if (tempNow < cfgItem.GetGroupCompetitionFirstBattleTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex))
            {
                stakeMultiple = ChampionsLeagueCfgData.StakeScale_1;
            }
            else if (tempNow < cfgItem.GetGroupCompetitionFour2TwoBattleTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex))
            {
                stakeMultiple = ChampionsLeagueCfgData.StakeScale_2;
            }
            else if (cfgItem.IsGroupCompetitionAllBattleCompleted(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex) && tempNow <= cfgItem.GetFinalsCompetitionFirstBattleTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex))
            {
                stakeMultiple = ChampionsLeagueCfgData.StakeScale_3;
            }

            // Copied into locals so the callbacks below use this row's player even if a later
            // Refresh reuses the row for someone else.
            var stakePlayerId = PlayerId;
            var stakePlayerName = Name;
            var kwargs = new PageParam();
            // The selector page calls this with the chosen gold amount; the purchase workflow then
            // runs its own success callback, which opens the confirmation dialog.
            kwargs["callBack"] = new Action<int>(goldNum =>
            {
                Singleton<PurchaseWorkflow>.Inst.StartPurchase(new ResCost("gold", goldNum),
                    () =>
                    {
                        // The shown reward is goldNum times stakeMultiple; for example, 100 gold
                        // with a multiple of 1.5 shows 150, and outside every window it shows 0.
                        var msg = LanguageManager.GetValue("VictoryGuessConfirmMsg", goldNum.ToString(), stakePlayerName, (goldNum * stakeMultiple).ToString());
                        DialogPage.Show(LanguageManager.GetValue("GuessByGold"), msg, LanguageManager.GetValue("GuessCorrectRewardTip"), LanguageManager.GetValue("Ok"),
                            () =>
                            {
                                // The stake is sent only when the confirmation dialog's callback
                                // runs, after the purchase step has completed.
                                ProfileMgr.ChampionsLeagueProfile.StakeGroup(ChampionsLeagueProfile.RankOneStakeBattleId, stakePlayerId, ChampionsLeagueStakeType.Rank, goldNum);
                            });
                    });
            });
            kwargs["tips"] = LanguageManager.GetValue("ChampionGuessMaxTip");
            PageMgr.ShowPopPage("PopPage_SelectStakeGlod", kwargs);
        }
    }

    public class PopPage_ChampionsRankOneStake : AbstractPage
    {
        private readonly UIBinding.Property<string> _privateStakeTitleProperty = new UIBinding.Property<string>();
        public string StakeTitle
        {
            get { return _privateStakeTitleProperty.GetValue(); }
            set { _privateStakeTitleProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();
        public string LeftTime
        {
            get { return _privateLeftTimeProperty.GetValue(); }
            set { _privateLeftTimeProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<int> _privateLosedCntProperty = new UIBinding.Property<int>();
        public int LosedCnt
        {
            get { return _privateLosedCntProperty.GetValue(); }
            set { _privateLosedCntProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Players still in contention, ordered by ascending id.
        /// </summary>
        private readonly UIBinding.Collection<ChampionsRankOneStakeItem> _privateStakeList = new UIBinding.Collection<ChampionsRankOneStakeItem>();
        public UIBinding.Collection<ChampionsRankOneStakeItem> StakeList
        {
            get { return _privateStakeList; }
        }

        /// <summary>
        /// Players who lost a finished stage-3 battle; their rows have StakeLosed set and CanStake
        /// false.
        /// </summary>
        private readonly UIBinding.Collection<ChampionsRankOneStakeItem> _privateBattleLosedList = new UIBinding.Collection<ChampionsRankOneStakeItem>();
        public UIBinding.Collection<ChampionsRankOneStakeItem> BattleLosedList
        {
            get { return _privateBattleLosedList; }
        }

        private ChampionsLeagueCfgItem cfgItem;
        /// <summary>
        /// Optional; when it is set, Refresh toggles it through delayInitScrollView after
        /// rebuilding the lists.
        /// </summary>
        public ContentSizeFitter ContentSizeFitter;
        
        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // SeasonId is read on the next line, so a non-null "cfgItem" page parameter is
            // required.
            cfgItem = Param.Get<ChampionsLeagueCfgItem>("cfgItem", null);
            StakeTitle = LanguageManager.GetValue("ChampionGuessNumber", cfgItem.SeasonId);

            InvokeRepeating("RefershPerSecond", 0f, 1f);
            // The lists are only rebuilt from these two events, so they stay empty until one of
            // them fires.
            Messenger.AddListener("UserProfileUpdate", Refresh);
            CLGroupMgr.OnGroupUpdateEvent += Refresh;
            
            ProfileMgr.ChampionsLeagueProfile.SyncStakeInfos(null);
        }

        /// <summary>
        /// Removes exactly the handlers and timer added in OnBringIn before the base dismissal
        /// runs.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            CancelInvoke("RefershPerSecond");
            CLGroupMgr.OnGroupUpdateEvent -= Refresh;
            base.OnDismiss(destroyed);
        }

        /// <summary>
        /// The checks run in order: finalization shows NotOpen; outside both the group and finals
        /// competitions shows EventEnd; otherwise the first future battle time among the three is
        /// counted down.
        /// </summary>
        private void RefershPerSecond()
        {
            if (cfgItem.IsInFinalization())
            {
                LeftTime = LanguageManager.GetValue("NotOpen");
                return;
            }

            if (!cfgItem.IsInGroupCompetition() && !cfgItem.IsInFinalsCompetition())
            {
                LeftTime = LanguageManager.GetValue("EventEnd");
                return;
            }

            var nowTime = TimeManager.Inst.ServerTimestamp;
            // Battle times are turned into Unix seconds and compared with ServerTimestamp; for
            // example, now 1000 and stamp 4600 shows a 3600-second countdown in the given color.
            var stamp = DateTimeEngine.ToUnixTimeStamp(cfgItem.GetGroupCompetitionFirstBattleTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex), DateTimeEngine.UnixTimeStampUnit.Seconds);
            if (nowTime < stamp)
            {
                LeftTime = TimeFormatter.FormatTimeByColor(stamp - nowTime, TimeFormatter.TimeUnitType.DayHourMinSec, "#EFE7A1");
                return;
            }

            stamp = DateTimeEngine.ToUnixTimeStamp(cfgItem.GetGroupCompetitionFour2TwoBattleTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex), DateTimeEngine.UnixTimeStampUnit.Seconds);
            if (nowTime < stamp)
            {
                LeftTime = TimeFormatter.FormatTimeByColor(stamp - nowTime, TimeFormatter.TimeUnitType.DayHourMinSec, "#EFE7A1");
                return;
            }

            stamp = DateTimeEngine.ToUnixTimeStamp(cfgItem.GetFinalsCompetitionFirstBattleTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex), DateTimeEngine.UnixTimeStampUnit.Seconds);
            if (nowTime < stamp)
            {
                LeftTime = TimeFormatter.FormatTimeByColor(stamp - nowTime, TimeFormatter.TimeUnitType.DayHourMinSec, "#EFE7A1");
                return;
            }
            
            // All three battle times have passed.
            LeftTime = LanguageManager.GetValue("EventEnd");
        }

        /// <summary>
        /// Turns the fitter off for one frame and back on, so it sizes the content again for the
        /// rebuilt lists.
        /// </summary>
        private IEnumerator delayInitScrollView()
        {
            yield return new WaitForEndOfFrame();
            ContentSizeFitter.enabled = false;
            yield return new WaitForEndOfFrame();
            if (ContentSizeFitter != null)
            {
                ContentSizeFitter.enabled = true;
            }
        }

        private void Refresh()
        {
            if (ContentSizeFitter != null)
            {
                // Started by name, so the string must match the coroutine method name.
                StartCoroutine("delayInitScrollView");
            }

            PageHepler.RemoveMoreoutItem(0, StakeList);
            
            var ranks = CLGroupMgr.Inst.GetRankIn32Players();
            // ntRisePlayerIdDict holds players who lost a finished battle; giveUpPlayerIdDict
            // holds players flagged by the give-up checks. Both are keyed by player id.
            var ntRisePlayerIdDict = new Dictionary<int, bool>();
            var giveUpPlayerIdDict = new Dictionary<int, bool>();
            var cls = CLGroupMgr.Inst.CLGroups;
            foreach (var gid in cls)
            {
                var clGroup = gid.Value;
                // Only groups whose Stage ends in the digit 3 count; for example, 13 and 23 are
                // used and 12 is skipped.
                if (clGroup.Stage % 10 != 3)
                {
                    continue;
                }

                // In a finished group, whichever of Defender and Attacker is not the Riser is
                // recorded as having lost; the ContainsKey checks keep Dictionary.Add from
                // throwing on a player seen in another group.
                if (clGroup.IsBattleFinished)
                {
                    if (clGroup.Riser != clGroup.Defender && !ntRisePlayerIdDict.ContainsKey(clGroup.Defender) && !ntRisePlayerIdDict.ContainsKey(clGroup.Defender))
                    {
                        ntRisePlayerIdDict.Add(clGroup.Defender, true);
                    }
                    if (clGroup.Riser != clGroup.Attacker && !ntRisePlayerIdDict.ContainsKey(clGroup.Attacker) && !ntRisePlayerIdDict.ContainsKey(clGroup.Attacker))
                    {
                        ntRisePlayerIdDict.Add(clGroup.Attacker, true);
                    }
                }
                
                // Give-up flags are collected from every stage-3 group, finished or not.
                if (clGroup.IsAttackerGiveUpAllGroup() && !giveUpPlayerIdDict.ContainsKey(clGroup.Attacker))
                {
                    giveUpPlayerIdDict.Add(clGroup.Attacker, true);
                }
                
                if (clGroup.IsDefenderGiveUpAllGroup() && !giveUpPlayerIdDict.ContainsKey(clGroup.Defender))
                {
                    giveUpPlayerIdDict.Add(clGroup.Defender, true);
                }
            }

            // Players not in ntRisePlayerIdDict sort first, each part by ascending id; for
            // example, ids 7 (lost), 9 and 3 become 3, 9, 7.
            ranks.Sort((a, b) =>
            {
                var riseLost1 = ntRisePlayerIdDict.ContainsKey(a) ? 1 : 0;
                var riseLost2 = ntRisePlayerIdDict.ContainsKey(b) ? 1 : 0;

                return riseLost1 == riseLost2 ? a - b : riseLost1 - riseLost2;
            });

            var cs = CLGroupMgr.Inst.GetChampionshipsGroup();
            var isInBattle = false;
            var isFinished = false;
            if (cs != null)
            {
                var g01 = cs.GetGroupBattleRound01Gid();
                var g02 = cs.GetGroupBattleRound02Gid();
                // The round groups may be null, hence the null-conditional reads; if cs itself is
                // null, both flags stay false.
                isInBattle = cs.GroupState == ChampionsLeague_GroupState.InBattle || g01?.GroupState == ChampionsLeague_GroupState.InBattle || g02?.GroupState == ChampionsLeague_GroupState.InBattle;
                isFinished = cs.IsBattleFinished;
            }

            var isFinalCompStart = cfgItem.NowTime >= cfgItem.GetFinalsCompetitionFirstBattleTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex);
            
            // Each list keeps its own index, so rows in both lists are numbered from 0.
            var indStake = 0;
            var indBLost = 0;
            for (int i = 0; i < ranks.Count; i++)
            {
                var pid = ranks[i];
                ChampionsRankOneStakeItem item = null;
                
                if (ntRisePlayerIdDict.ContainsKey(pid))
                {
                    item = UIBindingHelper.GetItem<ChampionsRankOneStakeItem>(indBLost, BattleLosedList);
                    indBLost++;
                }
                else
                {
                    item = UIBindingHelper.GetItem<ChampionsRankOneStakeItem>(indStake, StakeList);
                    indStake++;
                }
                
                // The user's existing stake on this player, or null if none has been placed.
                var szs = ProfileMgr.ChampionsLeagueProfile.GetChampionsLeagueStake(ChampionsLeagueProfile.RankOneStakeBattleId, ChampionsLeagueStakeType.Rank, pid);

                item.PlayerId = pid;
                item.Avatar = UIDataUtils.GetAvatarSprite(CLGroupMgr.Inst.GetPlayerAvatar(pid));
                item.Name = CLGroupMgr.Inst.GetPlayerName(pid);
                item.GiveUp = giveUpPlayerIdDict.ContainsKey(pid) && giveUpPlayerIdDict[pid];
                if (szs != null)
                {
                    item.StakeCoin = szs.StakeGold;
                }
                else
                {
                    item.StakeCoin = 0;
                }
                
                // Staking is allowed only with no stake on this player yet, the player not
                // eliminated, no championship battle running, the championship not finished, and
                // the finals not yet started; any one of these blocks it.
                item.CanStake = (szs == null) && (!ntRisePlayerIdDict.ContainsKey(pid)) && (!isInBattle) && (!isFinished) && (!isFinalCompStart);

                item.StakeLosed = ntRisePlayerIdDict.ContainsKey(pid);
                
                item.StakeCnt = ProfileMgr.ChampionsLeagueProfile.GetChampionsLeagueStakeCnt(ChampionsLeagueProfile.RankOneStakeBattleId, pid);
            }

            // Equals the number of rows written to BattleLosedList during this pass.
            LosedCnt = indBLost;
        }

        public void OnTapHelp()
        {
            // Passes localization keys that PopPage_Info resolves itself; only the title is
            // resolved here.
            var arr = new object[] { "GuessRulesTitle", "ChampionGuessTimeIntro", "GuessRewardsTitle", "ChampionGuessRewardsIntro", };
            PageMgr.ShowPopPage("PopPage_Info", PageParam.Hash("dataArr", arr, "title", LanguageManager.GetValue("ChampionGuess")));
        }
    }
}
