using System.Collections.Generic;
using System.Linq;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.GameFramework;
using Dravinix.Realtime;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using VelviVo;
using Xunit;

namespace Game.Tests
{
    // The social page's jobs through the game's own code as Level1 joins it: the RPC client whose answers the profiles
    // import, the realtime client with its chat, IM and group managers, and the pages' own handlers; against the
    // game-server and realtime stand-ins (which hold one other account, with a team and a friend apply, as data).
    public class SocialJobTests
    {
        const int Port = 27310;

        // Config, the RPC client and the profile import as Level1 sets them up, and the player signed in on the stand-in.
        static void SignIn(string device)
        {
            ClientData.TeamId = 0;
            GameSignIn.Login(Port, "social", device);
            FilterWordManager.Init();
            // The tips the pages show (TipsMgr loads the tip's prefab and shows it under TipsParent).
            new GameObject("TipsParent", typeof(RectTransform));
            TipsMgr.UIPrefabLoader = name =>
            {
                var tip = new GameObject(name, typeof(RectTransform), typeof(CanvasGroup)).AddComponent<TextTipData>();
                tip.rectTransform = (RectTransform)tip.transform;
                tip.canvasGroup = tip.GetComponent<CanvasGroup>();
                tip.text = new GameObject("Text", typeof(RectTransform)).AddComponent<Text>();
                tip.text.transform.SetParent(tip.transform, false);
                return tip.gameObject;
            };
        }

        static JsonRPCResult Call(string method, params object[] args) => JobWait.Wait(Client.BlockedRequest(method, args));
        static string Tip => Object.FindObjectsOfType<TextTipData>().LastOrDefault()?.text.text;
        static void Frames(int n) { for (int i = 0; i < n; i++) { EngineLoop.Step(); System.Threading.Thread.Sleep(10); } }

        // The realtime client Level1 logs in with the login's client id, its chat, IM and group managers beside it.
        static void RealtimeLogin()
        {
            var go = new GameObject("RealtimeMgr");
            go.SetActive(false);
            go.AddComponent<Dravinix.Realtime.Realtime>().Url = $"ws://127.0.0.1:{Port}/realtime";
            go.AddComponent<RealtimeMgr>();
            foreach (var type in new[] { typeof(TBGroupMgr), typeof(CLGroupMgr), typeof(GroupMgr), typeof(InfiniteBattleGroupMgr), typeof(TerritoryDataMgr),
                typeof(OnlineStateMgr), typeof(RealtimeMsgMgr), typeof(IMMgr), typeof(DataSyncMgr) }) go.AddComponent(type);
            go.SetActive(true);
            RealtimeMgr.Inst.Login($"local_{System.Guid.NewGuid():N}_{ClientData.PlayerId}");
            for (int i = 0; i < 200 && !RealtimeMgr.Inst.IsLogin; i++) Frames(1);
            Assert.True(RealtimeMgr.Inst.IsLogin);
        }

        [Fact]
        public void TheGroupTabMakesItsModeButtonsAndRestrictionChoicesAsItIsCreated()
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();
            var page = new GameObject("Social_Group").AddComponent<Social_Group>();
            page.OnCreate();
            // Ranked 2V2 and 4V4, then friendly 1V1, 2V2 and 4V4, each named as the group modes are (the language's keys
            // here); the plane classes after "unlimited".
            Assert.Equal(new[] { false, false, true, true, true }, page.ModelList.Items.Select(m => m.IsFriendBattle));
            Assert.Equal(new[] { "PVP2Group", "PVP4Group", "1V1Training", "2V2Training", "4V4Training" },
                page.ModelList.Items.Select(m => System.Text.RegularExpressions.Regex.Replace(m.Text, "<[^>]*>", "")));
            Assert.Equal(new[] { "S", "A", "B", "C" }, page.PlaneRestrictionList.Items.Skip(1).Select(i => i.Label));
            Assert.Equal(CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponCodeList(WeaponType.Missile).Count + 1, page.MissileRestrictionList.Count);
            Assert.Equal(new[] { 0, 1, 2 }, new[] { page.PlaneRestrictionList, page.MissileRestrictionList, page.CannonRestrictionList }.Select(l => l.GetItem(0).RestrictionIndex));
        }

        [Fact]
        public void ATeamIsMadeUpgradedRenamedAndLeftAndOnlyItsCommanderMayEditIt()
        {
            using var server = JobWait.StartServer(Port);
            SignIn("team-device");
            Assert.True(Call("TeamLogic:CreateTeam", "Aces High", "11", 0, 0, "").Success);
            var team = ProfileMgr.TeamProfile;
            Assert.True(ClientData.InTeam);
            Assert.Equal("Aces High", team.TeamName);
            // The commander the server names may edit the team, send its mail and upgrade it.
            Assert.True(team.IsCommander);
            Assert.True(team.CanEditTeam(ClientData.PlayerId) && team.CanSendMail(ClientData.PlayerId));

            Assert.True(Call("TeamLogic:UpdateTeamScaleWithNum", 20).Success);
            Assert.Equal(20, team.TeamCount);
            Assert.True(Call("TeamLogic:ChangeTeamName", "Aces Two").Success);
            Assert.Equal("Aces Two", team.TeamName);
            Assert.True(Call("TeamLogic:LeftTeam").Success);
            Assert.False(ClientData.InTeam);

            // In the other account's team the player is a member, who may not edit it.
            var search = Call("TeamLogic:SearchTeam", "Name", "Wolves", 0, 0, 50, 0);
            var found = new List<TeamLeaderboard>();
            Messenger<TeamLeaderboard[], int>.AddListener("UpdateSearchTeamResult", (rows, n) => found.AddRange(rows.Take(n)));
            new GameObject("TeamSearchResultMgr").AddComponent<TeamSearchResultMgr>().UpdateSearchTeamResult(search);
            Assert.Equal("Sky Wolves", Assert.Single(found).TeamName);
            Assert.True(Call("TeamLogic:RequestJoinTeam", found[0].TeamId).Success);
            Assert.Equal(found[0].TeamId, ClientData.TeamId);
            Assert.Equal(TeamTitleEnum.TITLE_TEAMMATE, team.GetTeamTitle(ClientData.PlayerId));
            Assert.False(team.CanEditTeam(ClientData.PlayerId));
            Assert.Equal(2, team.TeamMemberCount);
        }

        [Fact]
        public void AnEmptyTeamNameAndABannedWordAreRefusedAsTheGameSaysBeforeAnyRequest()
        {
            using var server = JobWait.StartServer(Port);
            SignIn("name-device");
            var create = new GameObject("Team_Create").AddComponent<Team_Create>();
            create.input_Name = new GameObject("Name").AddComponent<InputField>();
            create.input_Desc = new GameObject("Desc").AddComponent<InputField>();
            create.OnCreate();
            // The create page masks a banned word as it is typed, and refuses a name of spaces.
            create.input_Name.text = "hack squad";
            Assert.Equal("**** squad", create.input_Name.text);
            create.input_Name.text = "  ";
            create.OnTapCreate();
            Frames(5);
            Assert.Equal("TeamNameIsNull", Tip);
            Assert.False(ClientData.InTeam);

            // The rename page refuses an empty name, and a name holding a banned word.
            Assert.True(Call("TeamLogic:CreateTeam", "Aces High", "11", 0, 0, "").Success);
            var rename = new GameObject("PopPage_ChangeTeamName").AddComponent<PopPage_ChangeTeamName>();
            rename.TeamName = " ";
            rename.OnTapRightBtn();
            Assert.Equal("NameIsNull", Tip);
            rename.TeamName = "cheat club";
            rename.OnTapRightBtn();
            Frames(5);
            Assert.Equal("SensitiveWordsWarning", Tip);
            Assert.Equal("Aces High", ProfileMgr.TeamProfile.TeamName);
        }

        [Fact]
        public void JoiningIsRefusedForAClosedOrFullTeamAndForTooFewMedals()
        {
            new GameObject("TimeManager", typeof(TimeManager));
            TeamProfile Team(int type, int members, int count, int require)
            {
                var team = new TeamProfile();
                team.LoadTeam(new Dictionary<string, object>
                {
                    ["id"] = 77, ["TeamType"] = type, ["TeamCount"] = count, ["TeamRequire"] = require, ["Status"] = 1,
                    ["TeamMembers"] = Enumerable.Range(1, members).Select(i => (object)new Dictionary<string, object> { ["id"] = i }).ToList(),
                });
                return team;
            }
            int Reason(TeamProfile team) { team.CanJoin(99, 300, out var reason, out _); return reason; }
            Assert.True(Team(0, 1, 10, 0).CanJoin(99, 300, out _, out _));
            Assert.Equal(2, Reason(Team(2, 1, 10, 0)));
            Assert.Equal(3, Reason(Team(0, 10, 10, 0)));
            Assert.Equal(5, Reason(Team(1, 1, 10, 500)));
        }

        [Fact]
        public void TeamMailSentByTheCommanderIsSyncedIntoSqliteForTheTeamsMailPage()
        {
            using var server = JobWait.StartServer(Port);
            SignIn("mail-device");
            Assert.True(Call("TeamLogic:CreateTeam", "Aces High", "11", 0, 0, "").Success);
            Assert.True(Call("MailLogic:SendTeamMail", "Training tonight", "All pilots to the hangar.", 30).Success);

            ClientData.HostNameMD5 = System.Guid.NewGuid().ToString("N");
            var go = new GameObject("MailHandler");
            var mail = go.AddComponent<MailHandler>();
            mail.SysMailHandler = go.AddComponent<SysMailHandler>();
            mail.TeamMailHandler = go.AddComponent<TeamMailHandler>();
            mail.TeamLogHandler = go.AddComponent<TeamLogHandler>();
            mail.WarLogHandler = go.AddComponent<WarLogHandler>();
            mail.BattleReportHandler = go.AddComponent<BattleReportHandler>();
            mail.Init(ProfileMgr.TeamProfile.GetRealyJoinTime);
            mail.SyncMail();
            for (int i = 0; i < 200 && (mail.TeamMailHandler.Mails == null || mail.TeamMailHandler.Mails.Count == 0); i++) Frames(1);

            var sent = Assert.Single(mail.TeamMailHandler.Mails);
            Assert.Equal(("Training tonight", "All pilots to the hangar.", 30), (sent.Title, sent.Content, sent.SenderTitle));
            Assert.Equal(1, mail.TeamMailHandler.MailsCnt);
            // Kept in SQLite: a new handler loads it.
            mail.Init(ProfileMgr.TeamProfile.GetRealyJoinTime);
            Assert.Equal("Training tonight", Assert.Single(mail.TeamMailHandler.Mails).Title);
        }

        [Fact]
        public void TheDonationPageListsThePlayersPlanesAndSendsTheRequestTheTeamKeepsAndRefusesAPlaneNotOwned()
        {
            using var server = JobWait.StartServer(Port);
            SignIn("donation-device");
            Assert.True(Call("TeamLogic:CreateTeam", "Aces High", "11", 0, 0, "").Success);
            var page = new GameObject("PopPage_DonateRequest").AddComponent<PopPage_DonateRequest>();
            page.OnCreate();
            page.OnBringIn();
            // The planes of the categories C, B, A and S a new player may ask for: the owned base plane may be asked for,
            // the others unlocked but not owned stand in the ban list (reason 5).
            var allowed = Assert.Single(page.AllowList.Items);
            Assert.Equal("C01", allowed.PlaneCode);
            Assert.Equal("0/10", allowed.BpProgressStr);
            Assert.Contains(page.BanList.Items, i => i.PlaneCode == "S01" && i.reason == 5);
            Assert.True(page.CanRequest);

            page.OnTapRequest();
            JobWait.Settle();
            var request = ProfileMgr.TeamProfile.GetTeamMember(ClientData.PlayerId).DonationRequestProfile;
            Assert.Equal(("C01", 0, 10), (request.PlaneCode, request.ReceiveNum, request.LimitNum));

            // A plane the player does not own: the page says so and sends nothing.
            page.BanList.Items.First(i => i.PlaneCode == "S01").Click();
            page.OnTapRequest();
            Assert.Equal("NotOwnPlane", Tip);
        }

        [Fact]
        public void TheOtherAccountsApplyIsAcceptedAndTheFriendRemovedAndASecondApplyIsNotSent()
        {
            using var server = JobWait.StartServer(Port);
            SignIn("friend-device");
            var friends = ProfileMgr.FriendSysProfile;
            friends.RequestSearch("Wing");
            for (int i = 0; i < 100 && friends.GetSearchResultList().Count == 0; i++) Frames(1);
            var wingman = Assert.Single(friends.GetSearchResultList());
            Assert.Contains(friends.GetOthersApplyList(), a => a.id == wingman.id);

            friends.ApplyForFriend(wingman.id);
            for (int i = 0; i < 100 && !friends.IsMeApplyFriend(wingman.id); i++) Frames(1);
            Assert.Equal("ApplicationAlreadySent", Tip);
            friends.ApplyForFriend(wingman.id);   // already applied: only the tip, no second request
            Assert.Equal("ApplicationAlreadySent", Tip);

            friends.HandleFriendApply(wingman.id, 1, wingman.UserAlias);
            for (int i = 0; i < 100 && !friends.IsFriend(wingman.id); i++) Frames(1);
            Assert.NotEqual(0, friends.GetFriendInfo(wingman.id).convId);
            Assert.Empty(friends.GetOthersApplyList());
            friends.DissolveFriend(wingman.id);
            for (int i = 0; i < 100 && friends.IsFriend(wingman.id); i++) Frames(1);
            Assert.False(friends.IsFriend(wingman.id));
        }

        [Fact]
        public void WorldMessagesComeBackFromTheChatRoomMaskedAndTeamMessagesThroughTheTeamsConversation()
        {
            using var server = JobWait.StartServer(Port);
            using var realtime = RealtimeServerStandIn.RealtimeServer.Start(Port);
            SignIn("chat-device");
            RealtimeLogin();
            ChatRoomMsgMgr.Inst.Clear();
            // The chat pages ask first whether the channel is muted: the login says until when each is.
            Assert.False(ProfileMgr.ChatProfile.IsForbidden((int)EChatChannel.World) || ProfileMgr.ChatProfile.IsForbidden(LanviRoClient.SocialChatType.TEAM_CHAT));
            // What the chat page sends for what the player typed: lines and banned words filtered first.
            var text = InputFilter.Filter(InputFilter.SplitNewline("no hack here", CfgDataCollection.GetMiscCfgData().ChatTextLineLimit), out var banned, CfgDataCollection.GetMiscCfgData().ChatTextLimit);
            Assert.True(Call("ChatLogic:SendWorldMsg", Dravinix.MiniJSON.Json.Serialize(MessageUtils.GetChatMsg(text, banned))).Success);
            for (int i = 0; i < 100 && ChatRoomMsgMgr.Inst.Msgs.Count == 0; i++) Frames(1);
            var world = Assert.Single(ChatRoomMsgMgr.Inst.Msgs);
            Assert.Equal("no **** here", world.GetMessageContent<string>("TextContent"));
            Assert.True(world.GetMessageContent<bool>("ContainFilterWord"));
            Assert.Equal(ClientData.PlayerId, world.GetMessageContent<int>("SenderId"));
            Assert.Equal(1, ProfileMgr.ChatEtcProfile.FreeChatCountToday);

            Assert.True(Call("TeamLogic:CreateTeam", "Aces High", "11", 0, 0, "").Success);
            var conv = ProfileMgr.TeamProfile.ConvId;
            Assert.True(Call("ChatLogic:SendTeamMsg", Dravinix.MiniJSON.Json.Serialize(MessageUtils.GetChatMsg("Team, form up!", false)), conv).Success);
            for (int i = 0; i < 100 && IMMgr.Inst.GetMsgs(conv) == null; i++) Frames(1);
            var team = Assert.Single(IMMgr.Inst.GetMsgs(conv));
            Assert.Equal("Team, form up!", team.MsgDict.GetMessageContent<string>("TextContent"));
            Assert.Equal(1, IMMgr.Inst.GetUnreadMsgCount(conv));
            IMMgr.Inst.ReadConv(conv);
            Assert.False(IMMgr.Inst.HasUnreadMsg(conv));
        }

        [Fact]
        public void AGroupIsCreatedWithThePlayerAsMasterItsPropertiesSetAndLeft()
        {
            using var server = JobWait.StartServer(Port);
            using var realtime = RealtimeServerStandIn.RealtimeServer.Start(Port);
            SignIn("group-device");
            RealtimeLogin();
            Assert.True(JobWait.Wait(GroupMgr.GroupAutoMatch(GameMode.PHOTON_VER_1V1, ActMode.Practise, 0, true)).Success);
            var group = GroupMgr.Inst.CurrentGroup;
            Assert.True(group.IsMaster());
            Assert.True(group.IsFriendlyBattle);
            Assert.Single(group.ActorProperties);
            // A friendly 1V1 room holds both sides: one place each.
            Assert.Equal(2, group.MaxPlayerCount);

            Assert.True(JobWait.Wait(GroupMgr.Inst.ChangeOpinion(true)).Success);
            Assert.True(GroupMgr.Inst.CurrentGroup.IsAllReady());
            Assert.True(JobWait.Wait(GroupMgr.Inst.UpdateGroupProperty(new Dictionary<string, object> { ["restriction"] = new List<int> { 1, 0, 0 } })).Success);
            Assert.Equal(new[] { 1, 0, 0 }, GroupMgr.Inst.CurrentGroup.Restriction);

            Assert.True(JobWait.Wait(GroupMgr.Inst.LeaveGroup(false)).Success);
            Assert.Null(GroupMgr.Inst.CurrentGroup);
        }

        // The infinite battle's page matches for the open round's plane category: the group the player joins carries it.
        [Fact]
        public void AnInfiniteBattleGroupIsJoinedForTheRoundsPlaneCategory()
        {
            using var server = JobWait.StartServer(Port);
            using var realtime = RealtimeServerStandIn.RealtimeServer.Start(Port);
            SignIn("infinite-device");
            RealtimeLogin();
            var round = CfgDataCollection.GetInfiniteBattleCfgData().CheckActiveSeason().CheckActiveItem();
            Assert.True(JobWait.Wait(InfiniteBattleGroupMgr.GroupAutoMatch(null, 0, round.BattlePlaneCategory, round.GetGameMode())).Success);
            var me = InfiniteBattleGroupMgr.Inst.CurrentGroup.ActorProperties[RealtimeMgr.Inst.ClientId];
            Assert.Equal(round.BattlePlaneCategory.ToString(), me.Get("82", ""));
            Assert.True(JobWait.Wait(InfiniteBattleGroupMgr.Inst.LeaveGroup()).Success);
        }
    }
}
