using System.Collections.Generic;
using System.Linq;
using Dravinix;
using Dravinix.GameFramework;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The main page's daily tasks, chests, sign-in, newbie task, recruits and return activity: the profiles' requests
    // (TaskLogic, BattleChestLogic, OALogic, NewbieTaskLogic, ReturnLogic) against the game-server stand-in, each answer
    // imported into the profiles as Level1 sets the RPC client up, with the config tables under data/config.
    public class ActivitiesJobTests
    {
        const int Port = 27196;
        readonly List<string> tips = new List<string>();

        System.IDisposable NewPlayer() => GameSignIn.NewPlayer(Port, "activities", tips.Add);

        static JsonRPCResult Call(string method, params object[] args) => JobWait.Wait(Client.BlockedRequest(method, args));
        static long Gold => (long)Call("UpdateUserProfile")["Gold"];

        [Fact]
        public void DoneDailyTaskIsReceivedOnceAndFillsTheScoreChest()
        {
            using var server = NewPlayer();
            var tasks = ProfileMgr.CommonTaskProfile;
            Assert.Equal(CommonTaskState.WaitReceive, tasks.GetCommonTaskRecordDetail("s1").GetCommonTaskState());
            Assert.Equal(CommonTaskState.ToBeDone, tasks.GetCommonTaskRecordDetail("s2").GetCommonTaskState());
            var gold = Gold;

            Assert.True(JobWait.Wait(tasks.ReceiveCommonTaskReward("s1")).Success);
            Assert.Equal(CommonTaskState.Timing, tasks.GetCommonTaskRecordDetail("s1").GetCommonTaskState());
            Assert.Equal(gold + 200, Gold);
            Assert.Equal(10, ProfileMgr.ScoreChestProfile.CurrentScore);

            // Received already, and not done yet: refused, nothing added.
            Assert.False(JobWait.Wait(tasks.ReceiveCommonTaskReward("s1")).Success);
            Assert.False(JobWait.Wait(tasks.ReceiveCommonTaskReward("s2")).Success);
            Assert.Equal(gold + 200, Gold);
        }

        [Fact]
        public void GotChestUnlocksThenOpensForItsDiamondsWithTheLeaguesGold()
        {
            using var server = NewPlayer();
            var chests = ProfileMgr.BattleChestProfile;
            Assert.Equal(BattleChestState.Got, chests.GetBattleChest("s1").RealtimeState);
            Assert.Equal(BattleChestProfile.FIRST_WOODEN_CHEST, chests.GetBattleChest("s1").chestId);
            Assert.False(JobWait.Wait(chests.OpenChest("s1")).Success);   // not unlocking yet

            Assert.True(JobWait.Wait(chests.UnlockChest("s1")).Success);
            Assert.Equal(BattleChestState.Timing, chests.GetBattleChest("s1").RealtimeState);
            Assert.Equal(2, chests.GetNeedDiamond("s1"));   // 900 s left: a diamond each 600 s
            var before = Call("UpdateUserProfile");

            var open = JobWait.Wait(chests.OpenChest("s1"));
            Assert.True(open.Success);
            Assert.Equal(new[] { ("gold", 100) }, RewardResponseHandler.GetTempChestContent().Select(r => (r.k2, r.amount)));
            Assert.Equal((long)before["Gold"] + 100, (long)open["Gold"]);
            Assert.Equal((long)before["Diamond"] - 2, (long)open["Diamond"]);
            Assert.Equal(BattleChestState.Empty, chests.GetBattleChest("s1").RealtimeState);
        }

        [Fact]
        public void SignInRewardIsReceivedOnceADayAndTheGameCenterSignCountsTheDay()
        {
            using var server = NewPlayer();
            var signIn = ProfileMgr.SignInRewardProfile;
            Assert.Equal(1, signIn.GetActiveRewardDayIdx(out var wait));
            Assert.Equal(0, wait);
            var gold = Gold;

            Assert.True(Call("OALogic:ReceiveSignInRwd", 1).Success);
            Assert.True(signIn.HasReceivedToday());
            Assert.Equal(gold + 100, Gold);
            Assert.False(Call("OALogic:ReceiveSignInRwd", 2).Success);   // tomorrow's

            Assert.True(Call("OALogic:SelvabexSign").Success);
            Assert.True(Call("OALogic:SelvabexSign").Success);
            Assert.Equal(1, ProfileMgr.SelvabexSignInRewardProfile.GetSignDay());
            Assert.True(ProfileMgr.SelvabexSignInRewardProfile.GetCurrentDayHasSign());
            Assert.False(Call("OALogic:ReceiveSelvabexSignInReward", 2).Success);   // a day not signed
        }

        [Fact]
        public void DailyWindowAndShareRewardsAreReceivedOnceADay()
        {
            using var server = NewPlayer();
            var period = ProfileMgr.DailyPeriodRwdProfile;
            var share = ProfileMgr.DailyShareRwdProfile;
            Assert.Equal(DailyPeriodRwdState.CanReceive, period.GetPeriodState(1));   // the all-day window
            var gold = Gold;

            Assert.True(Call("OALogic:ReceiveDailyPeriodRwd", 1).Success);
            Assert.Equal(DailyPeriodRwdState.Received, period.GetPeriodState(1));
            Assert.False(Call("OALogic:ReceiveDailyPeriodRwd", 1).Success);   // received already
            Assert.False(Call("OALogic:ReceiveDailyPeriodRwd", 2).Success);   // no such window

            Assert.False(Call("OALogic:ReceiveDailyShareRwd").Success);   // nothing shared yet
            Assert.True(Call("SharedPlaneSuccess").Success);
            Assert.Equal(1, share.GetTodaySharedCount());
            Assert.Equal(RewardTaskState.CanReceive, share.GetActivePeriodTaskState());
            Assert.True(Call("OALogic:ReceiveDailyShareRwd").Success);
            Assert.Equal(RewardTaskState.Received, share.GetActivePeriodTaskState());
            Assert.False(Call("OALogic:ReceiveDailyShareRwd").Success);
            Assert.Equal(gold + 200, Gold);
        }

        [Fact]
        public void SeasonManualStartsTheOpenSeasonAndGivesALevelsRewardOnce()
        {
            using var server = NewPlayer();
            var manual = ProfileMgr.SeasonManualProfile;
            Assert.Equal(1, CfgDataCollection.GetSeasonManualCfgData().GetActiveSeasonId());
            Assert.False(Call("SznManLogic:ReceiveSznManLevReward", 1, 0).Success);   // the season not started for the player

            Assert.True(Call("SznManLogic:TryRefreshSeason").Success);
            Assert.Equal(1, manual.GetSeasonId());
            Assert.Equal(1, manual.GetCanReceiveRewardCount());   // level 1's common reward; the rare one needs the ticket
            var gold = Gold;
            Assert.False(Call("SznManLogic:ReceiveSznManLevReward", 1, 1).Success);
            Assert.False(Call("SznManLogic:ReceiveSznManLevReward", 2, 0).Success);   // score 0 of 100
            Assert.True(Call("SznManLogic:ReceiveSznManLevReward", 1, 0).Success);
            Assert.True(manual.IsReceivedCommonReward(1));
            Assert.False(Call("SznManLogic:ReceiveSznManLevReward", 1, 0).Success);
            Assert.Equal(gold + 100, Gold);
            Assert.True(Call("SznManLogic:TryRefreshSeason").Success);   // the same season: kept
            Assert.True(manual.IsReceivedCommonReward(1));
        }

        [Fact]
        public void OpenEventsCountTheFirstLoginDayWhoseRewardIsReceivedOnce()
        {
            using var server = NewPlayer();
            Assert.Equal(RewardTaskState.CanReceive, ProfileMgr.ChristmasActProfile.GetLoginTaskState(0));
            Assert.Equal(RewardTaskState.Unfinish, ProfileMgr.ChristmasActProfile.GetLoginTaskState(1));   // one day come
            Assert.Equal(RewardTaskState.CanReceive, ProfileMgr.SpringFestActProfile.GetLoginTaskState(0));
            Assert.Equal(RewardTaskState.CanReceive, ProfileMgr.ThemedEventProfile.GetLoginTaskState(0));
            var gold = Gold;

            foreach (var logic in new[] { "ChristmasActLogic", "SpringFestActLogic", "ThemedEventLogic" })
            {
                Assert.False(Call(logic + ":ReceiveLoginReward", 1).Success);   // day 2 not reached
                Assert.True(Call(logic + ":ReceiveLoginReward", 0).Success);
                Assert.False(Call(logic + ":ReceiveLoginReward", 0).Success);
            }
            Assert.Equal(RewardTaskState.Received, ProfileMgr.ChristmasActProfile.GetLoginTaskState(0));
            Assert.Equal(RewardTaskState.Received, ProfileMgr.SpringFestActProfile.GetLoginTaskState(0));
            Assert.Equal(RewardTaskState.Received, ProfileMgr.ThemedEventProfile.GetLoginTaskState(0));
            Assert.Equal(gold + 300, Gold);
            Call("UpdateUserProfile");   // a later request the same day counts no other day
            Assert.Equal(RewardTaskState.Unfinish, ProfileMgr.ChristmasActProfile.GetLoginTaskState(1));
        }

        [Fact]
        public void AnniversaryManualGivesItsReachedTierOnce()
        {
            using var server = NewPlayer();
            var anniversary = ProfileMgr.AnniversaryEventProfile;
            Assert.True(CfgDataCollection.GetAnniversaryManualCfgData().IsOpen());
            Assert.True(anniversary.CanReceiveManualReward(0));
            var gold = Gold;

            Assert.False(Call("AnniversaryEventLogic:ReceiveManualReward", 1).Success);   // tier 2 needs 100 exp
            Assert.True(Call("AnniversaryEventLogic:ReceiveManualReward", 0).Success);
            Assert.False(anniversary.CanReceiveManualReward(0));
            Assert.False(Call("AnniversaryEventLogic:ReceiveManualReward", 0).Success);
            Assert.Equal(gold + 100, Gold);
        }

        [Fact]
        public void RankCompetitionFreeGiftIsTakenOnceAClassAndTheBoardListsNoScorelessPlayer()
        {
            using var server = NewPlayer();
            var rank = Call("RankCompetitionLogic:GetRankCompetitionRank", "C", -1);
            Assert.Equal("C", rank["RankKey"]);
            Assert.Empty((List<object>)rank["TopPlayers"]);
            Assert.Equal(0L, System.Convert.ToInt64(rank["PlayerScore"]));
            var gold = Gold;

            Assert.False(Call("RankCompetitionLogic:PurchaseFreeGift", "X").Success);   // no such class
            // As IAPGiftsPage's free gift takes it, its answer counted by the game's analytics (which the running
            // egg-plane event's gift list takes part in); a throw there fails the test.
            ProfileMgr.RankCompetitionProfile.PurchaseFreeGift("C");
            for (int i = 0; i < 6000 && !ProfileMgr.RankCompetitionProfile.IsProductPurchased("C", 3601); i++) { EngineLoop.Step(); System.Threading.Thread.Sleep(5); }
            EngineLoop.Step();
            Assert.NotNull(CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig());
            Assert.True(ProfileMgr.RankCompetitionProfile.IsProductPurchased("C", 3601));
            Assert.False(ProfileMgr.RankCompetitionProfile.IsProductPurchased("B", 3601));
            Assert.False(Call("RankCompetitionLogic:PurchaseFreeGift", "C").Success);
            Assert.Equal(gold + 100, Gold);
        }

        [Fact]
        public void ReturnTaskTabMakesARowForEachTaskOfItsTable()
        {
            using var server = NewPlayer();
            var tab = new GameObject("ReturnActivity_Task").AddComponent<VelviVo.ReturnActivity_Task>();
            tab.OnBringIn();   // the daily tasks' tab
            var tasks = CfgDataCollection.GetReturnCfgData().GetTaskList(0);
            Assert.NotEmpty(tasks);
            Assert.Equal(tasks.Count, tab.ItemList.Count);
            Assert.Equal("0/" + tasks[0].targetAmount, tab.ItemList.GetItem(0).ProgressStr);
            tab.OnDismiss(false);
        }

        // A player who drops off the recruits' board (rank 3, then none), as the recruits page opens its popup: the rank
        // rolls from 3 to "500+" and never shows a better rank on the way.
        [Fact]
        public void ARankLostOffTheRecruitsBoardRollsToUnrankedWithoutBetterRanks()
        {
            EngineLoop.Reset();
            var page = new GameObject("PopPage_RecruitActRankChanged").AddComponent<VelviVo.PopPage_RecruitActRankChanged>();
            page.Param = PageParam.Hash("oldRank", 3, "newRank", -1);
            page.OnBringIn();
            var shown = new List<string> { page.RankChangedTxt };
            for (int i = 0; i < 90; i++) { EngineLoop.Step(); shown.Add(page.RankChangedTxt); }
            Assert.Equal("500+", shown.Last());
            Assert.DoesNotContain(shown, t => t != "500+" && int.Parse(t) < 3);
        }

        [Fact]
        public void NewbieTaskCountsOnlyItsTargetAndIsReceivedOnceDone()
        {
            using var server = NewPlayer();
            var newbie = ProfileMgr.NewbieTaskProfile;
            Assert.Equal(1, newbie.GetCurTaskId());
            Assert.False(Call("NewbieTaskLogic:ReceiveTaskRwd", 1).Success);   // not done yet

            Assert.True(Call("NewbieTaskLogic:HandleNewbieTaskCount", 5131).Success);   // another task's target
            Assert.Equal(0, newbie.GetTaskState(1));
            newbie.HandleSwitchWeapon(WeaponType.MISSILE, "M1");   // the missile switch the task asks for
            for (int i = 0; i < 50 && newbie.GetTaskState(1) == 0; i++) { EngineLoop.Step(); System.Threading.Thread.Sleep(10); }
            Assert.Equal(1, newbie.GetTaskState(1));
            Assert.Equal(1, newbie.GetTaskProgress(1));

            var gold = Gold;
            Assert.True(Call("NewbieTaskLogic:ReceiveTaskRwd", 1).Success);
            Assert.Equal(2, newbie.GetCurTaskId());
            Assert.Equal(gold + 300, Gold);
        }

        // A function the unlock popup has shown is recorded on the device, and the next start (Level1's import) still knows
        // it, so the popup is not offered again.
        [Fact]
        public void AnUnlockedFunctionIsStillRecordedAtTheNextStart()
        {
            using var server = NewPlayer();
            ProfileMgr.LocalUserProfile.ImportLocalUserData();
            ProfileMgr.GameEtcProfile.FunctionUnLockRecord2Server(FunctionUnlockType.DailyTask);
            ProfileMgr.LocalUserProfile.ImportLocalUserData();
            Assert.Contains(FunctionUnlockType.DailyTask, ProfileMgr.LocalUserProfile.FunctionRecord);
        }

        [Fact]
        public void RecruitsRankAndTasksFollowThePlayersFirstDaysAndANewPlayerHasNoReturn()
        {
            using var server = NewPlayer();
            var rank = Call("OALogic:GetMyRank");
            Assert.Equal(5, ((List<object>)rank["myInfo"]).Count);
            Assert.Equal(1, CfgDataCollection.GetRecruitsActCfgData().GetActivePeriodId(ProfileMgr.RecruitsActProfile.CreateAt));
            Assert.True(CfgDataCollection.GetRecruitsActCfgData().GetPeriodLeftTime(4, true, ProfileMgr.RecruitsActProfile.CreateAt) > 4 * 86400);
            Assert.False(Call("OALogic:RecruitsActReceiveRwd", 1, 0).Success);   // 0 of 5 done

            Assert.Equal("R-gold:1000,R-diamond:50", CfgDataCollection.GetReturnCfgData().GetSumLoginRwd(6));
            Assert.Equal(RewardTaskState.Undone, ProfileMgr.ReturnProfile.GetSumLoginReceiveState(1));
            Assert.False(Call("ReturnLogic:ReceiveSumLogin", 1).Success);
        }

        // The rank gift popup, left holding three rows by an event with three gifts, opened again for the egg-plane event:
        // it lists that event's gifts only, with no row left over from the earlier one.
        [Fact]
        public void TheRankGiftPopupOpenedForAnEventWithFewerGiftsKeepsNoLeftoverRows()
        {
            using var server = NewPlayer();
            var page = new GameObject("PopPage_AnniversaryRankGift").AddComponent<VelviVo.PopPage_AnniversaryRankGift>();
            // The earlier event's three gifts, each row with its reward's cell.
            for (int i = 0; i < 3; i++) VelviVo.CollectEx.GetOrAddItem(page.ItemList, i).RewardList2.GetItem<VelviVo.AnniversaryRankGiftRewardItem>(0);
            page.Param = PageParam.Hash("activityType", ActivityType.EggPlane);
            page.OnBringIn();
            Assert.Equal(CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig().GiftList.Count, page.ItemList.Count);
            page.OnDismiss(false);
        }
    }
}
