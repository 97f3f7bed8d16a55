// The social page's team jobs: a team made, its page with the chest, gifts, donation requests, upgrade, log and name,
// and leaving it; another player's team searched for and joined; team mail sent and read.
using System;
using System.Linq;
using UnityEngine;

namespace Host
{
    public static partial class Program
    {
        // The team page's tabs (PopPage_Team): the team, its chest, the search.
        const int TeamInfoTab = 0, TeamChestTab = 1;

        // The social page's team tab, and a team made there when the player has none: Social_NoTeam's create button opens
        // Team_Create, where the player types the team's name (teamname=, "Aces High" unless given) and taps create; the
        // game refuses an empty name (TeamNameIsNull) and masks a banned word as it is typed. Goes on at "made" once the
        // team page shows the new team, or at "return" when no team was made.
        static (string, Step)[] MakeTeam(string made) => new (string, Step)[]
        {
            ("open", OpenSocial),
            ("team-tab", m => SocialTab("TeamPage")),
            ("no-team", m =>
            {
                // When the player already has a team, creation is skipped and the job goes on at
                // the step named by made. The 10-frame waits let the tab settle before it is
                // judged.
                if (Page("Social_Team") is Component team && StepFrames > 10)
                {
                    Say($"Social_Team shows {Shows(team, "TeamName", "TeamMedal", "OnlineStatus")}: the player is {TeamState}");
                    return JumpTo(made);
                }
                // Only Social_NoTeam leads to creating a team, and only after 10 frames on the
                // step.
                if (!(Page("Social_NoTeam") is Component noTeam) || StepFrames < 10) return false;
                Say($"Social_NoTeam shows {Shows(noTeam, "NotInTeamHint", "NotInTeamTip")}; the player taps create");
                Tap(noTeam, "OnTapCreate");
                return true;
            }),
            ("type-name", m =>
            {
                if (!(Page("Team_Create") is VelviVo.Team_Create create) || StepFrames < 10) return false;
                // A value given as teamname= is used; otherwise "Aces High".
                var name = TypedOr("teamname", "Aces High");
                Say($"Team_Create shows {Shows(create, "TeamAvatar", "Condition1", "Condition2", "CostVal", "MoneyEnough")}; the player types the name \"{name}\"");
                TypeText(create.input_Name, name);
                Say($"the name field shows \"{create.input_Name.text}\"; the player taps create");
                Tap(create, "OnTapCreate");
                return true;
            }),
            ("made", m =>
            {
                // Success needs both the team state and its page, shown for more than 10 frames.
                if (InTeam && Page("Team_TeamInfo") is Component info && StepFrames > 10)
                {
                    Say($"the team is made: the player is {TeamState}");
                    return true;
                }
                // The step waits up to 120 frames for the team. After that, with none, it closes
                // PopPage_Team and goes on at "return".
                if (StepFrames < 120 || InTeam) return false;
                Say($"no team was made: the player is {TeamState}; the player taps close on PopPage_Team");
                Tap(Page("PopPage_Team"), "OnTapClose");
                return JumpTo("return");
            }),
        };

        // The team page (PopPage_Team, Team_TeamInfo) as it shows the team and its members.
        static void ReportTeamInfo(Component info)
        {
            Say($"Team_TeamInfo shows {Shows(info, "TeamName", "TeamTag", "TeamDesc", "JoinType", "MemberStr", "CanEdit", "CanSendMail", "CanUpgrade", "CanLeft", "JoinVisible")}");
            foreach (var member in Items(info, "MemberList").Where(i => Value(i, "Active") is true))
                Say($"  member {Shows(member, "Rank", "UserAlias", "Level", "TeamTitle", "VSPoint", "IsOnline")}");
        }

        // Taps the close button of each team popup still shown, then waits for the social page's team tab.
        static bool CloseTeamPages(Component main)
        {
            // Only one close is tapped per call, on frames 5, 20, 35 and so on of the step, so a
            // closing page gets time to go. The inner popups come before PopPage_Team.
            foreach (var name in new[] { "PopPage_TeamLog", "PopPage_ChangeTeamName", "PopPage_UpgradeTeam", "PopPage_DonateRequest", "PopPage_Team" })
                if (Page(name) is Component page)
                {
                    if (StepFrames % 15 != 5) return false;
                    Say($"the player taps close on {name}");
                    Tap(page, "OnTapClose");
                    return false;
                }
            // It returns true only when no listed popup shows and SocialPage has shown for more
            // than 20 frames.
            return Page("SocialPage") != null && StepFrames > 20;
        }

        // team: a team made (teamname=), its page and members; the chest tab; the upgrade (a larger member limit); a new
        // name (newteamname=, "Aces Two" unless given; an empty one or one with a banned word is refused); the team's
        // chat page with its chest, gift and the donation request for a plane's blueprints; the team's log; leaving the
        // team, which closes it when the player was its last member.
        static string _newTeamName;
        static int _teamCountBefore;
        /// <summary>
        /// MakeTeam("info") goes on at the info step below once the team is made or already there.
        /// </summary>
        static bool TeamJob(Component main) => Steps(main, MakeTeam("info").Concat(new (string, Step)[]
        {
            ("info", m =>
            {
                // Back on the team tab, the team's name is tapped, and the step repeats until
                // Team_TeamInfo shows.
                if (Page("SocialPage") is Component && Page("Team_TeamInfo") == null && Page("Social_Team") is Component team)
                {
                    Say("the player taps the team's name on Social_Team");
                    Tap(team, "OnTapMyTeam");
                    return false;
                }
                if (!(Page("Team_TeamInfo") is Component info) || StepFrames < 15) return false;
                ReportTeamInfo(info);
                // The chest tab is tapped here, so the next step finds Team_Chest.
                TapWith(Page("PopPage_Team"), "OnTapBtn", TeamChestTab);
                return true;
            }),
            ("chest", m =>
            {
                if (!(Page("Team_Chest") is Component chest) || StepFrames < 30) return false;
                Say($"Team_Chest shows {Shows(chest, "InTeam", "TeamChestState", "TeamChestStage", "TeamChestProgressStr", "IdleMemberCnt")} with {Items(chest, "JoinList").Count} member(s) in the chest's battles and {Items(chest, "IdleList").Count} not");
                TapWith(Page("PopPage_Team"), "OnTapBtn", TeamInfoTab);
                return true;
            }),
            ("upgrade", m =>
            {
                if (!(Page("Team_TeamInfo") is Component info) || StepFrames < 15) return false;
                // The member limit before the upgrade, which "upgraded" compares against to see a
                // change.
                _teamCountBefore = MyTeam.TeamCount;
                Say($"Team_TeamInfo shows {Shows(info, "MemberStr", "CanUpgrade")}; the player taps upgrade");
                Tap(info, "OnTapUpgrade");
                return true;
            }),
            ("upgrade-page", m =>
            {
                if (!(Page("PopPage_UpgradeTeam") is Component upgrade) || StepFrames < 10) return false;
                Say($"PopPage_UpgradeTeam shows {Shows(upgrade, "Msg", "CostIcon", "CostVal", "MoneyEnough")}; the player taps confirm");
                Tap(upgrade, "OnTapConfirm");
                return true;
            }),
            ("upgraded", m =>
            {
                // The step waits until TeamCount changes or 120 frames pass, so a refused upgrade
                // still moves on.
                if (MyTeam.TeamCount == _teamCountBefore && StepFrames < 120) return false;
                Say($"after the upgrade the player is {TeamState}");
                return true;
            }),
            ("edit", m =>
            {
                if (!(Page("Team_TeamInfo") is Component info) || StepFrames < 20) return false;
                ReportTeamInfo(info);
                Say("the player taps edit on Team_TeamInfo");
                Tap(info, "OnTapEdit");
                return true;
            }),
            ("change-name", m =>
            {
                if (!(Page("Team_Create") is Component edit) || StepFrames < 10) return false;
                Say($"Team_Create shows the team to edit: {Shows(edit, "InTeam", "TeamAvatar", "Condition1")}; the player taps change name");
                Tap(edit, "OnTapChangeName");
                return true;
            }),
            ("new-name", m =>
            {
                if (!(Page("PopPage_ChangeTeamName") is VelviVo.PopPage_ChangeTeamName rename) || StepFrames < 10) return false;
                _newTeamName = TypedOr("newteamname", "Aces Two");
                Say($"PopPage_ChangeTeamName shows {Shows(rename, "Title", "Diamond", "MoneyEnough")} and the name \"{rename.input.text}\"; the player types \"{_newTeamName}\"");
                // The field is emptied first, so the name typed is the only text in it.
                rename.input.text = "";
                TypeText(rename.input, _newTeamName);
                // The field's text after typing, as the game may have masked it, is what goes to
                // TeamName.
                TypeInto(rename, "TeamName", rename.input.text);
                Say("the player taps the right button (change) on PopPage_ChangeTeamName");
                Tap(rename, "OnTapRightBtn");
                return true;
            }),
            ("renamed", m =>
            {
                // The team's name is compared with the typed name trimmed of spaces. If it has not
                // changed after 120 frames, the name counts as refused.
                if (MyTeam.TeamName != _newTeamName.Trim() && StepFrames < 120) return false;
                Say(MyTeam.TeamName == _newTeamName.Trim() ? $"the team is renamed: the player is {TeamState}" : $"the name \"{_newTeamName}\" was refused: the player is {TeamState}");
                return true;
            }),
            ("to-team-tab", CloseTeamPages),
            ("team-chat", m =>
            {
                if (!(Page("Social_Team") is Component team) || StepFrames < 20) return false;
                var gift = Value(team, "Gift");
                var chest = Value(team, "TeamChest");
                Say($"Social_Team shows {Shows(team, "TeamName", "TeamMedal", "OnlineStatus", "CanRequestDonation", "DonationButtonText")}, "
                    + $"the gift {Shows(gift, "Visible", "GiftCount")} (a member's bought gift pack brings one), the chest {Shows(chest, "TeamChestState", "TeamChestStage")}");
                Say("the player taps the team chest on Social_Team");
                Tap(chest, "OnTapTeamChest");
                return true;
            }),
            ("chest-tab", m =>
            {
                if (!(Page("Team_Chest") is Component chest) || StepFrames < 20) return false;
                Say($"the chest has nothing to open yet: Team_Chest shows {Shows(chest, "TeamChestState", "TeamChestStage")}");
                return true;
            }),
            ("to-team-tab-2", CloseTeamPages),
            ("donation", m =>
            {
                if (!(Page("Social_Team") is Component team) || StepFrames < 20) return false;
                Say("the player taps the donation request on Social_Team");
                Tap(team, "OnTapDonateRequest");
                return true;
            }),
            ("donation-page", m =>
            {
                // When no donation page has shown after 60 frames, the job goes on at the log.
                if (StepFrames > 60 && Page("PopPage_DonateRequest") == null) return JumpTo("log");
                if (!(Page("PopPage_DonateRequest") is Component request) || StepFrames < 15) return false;
                // Allowed planes are listed first, then banned ones with their reason.
                var planes = Items(request, "AllowList").Concat(Items(request, "BanList")).Cast<VelviVo.DonationBpModel>()
                    .Select(i => $"{i.PlaneCode} {i.BpProgressStr}{(i.CanRequest ? "" : $" (not: reason {i.reason})")}").ToList();
                if (planes.Count == 0)
                {
                    Say($"PopPage_DonateRequest shows {Shows(request, "Tip", "CanRequest")} and lists no plane to ask blueprints for");
                    return JumpTo("log");
                }
                Say($"PopPage_DonateRequest shows {Shows(request, "Tip", "CanRequest")} for the planes {string.Join(", ", planes)}; the player taps request");
                Tap(request, "OnTapRequest");
                return true;
            }),
            ("donation-sent", m =>
            {
                // The request gets 60 frames to reach the team before it is reported.
                if (StepFrames < 60) return false;
                var mine = MyTeam.GetTeamMember(Dravinix.ClientData.PlayerId)?.DonationRequestProfile;
                Say($"the player's request stands for {mine?.PlaneCode} ({mine?.ReceiveNum}/{mine?.LimitNum} blueprints; the other members give them), in the team chat's {MyTeam.DonationMessages.Count} donation message(s)");
                if (Page("Social_Team") is Component team) Say($"Social_Team shows {Shows(team, "CanRequestDonation", "DonationButtonText")}");
                return true;
            }),
            ("log", m =>
            {
                // The log is tapped only once the team popups are closed and Social_Team shows.
                if (!CloseTeamPages(m) || !(Page("Social_Team") is Component team)) return false;
                Say("the player taps the team log on Social_Team");
                Tap(team, "OnTapTeamLog");
                return true;
            }),
            ("log-page", m =>
            {
                if (!(Page("PopPage_TeamLog") is Component log) || StepFrames < 30) return false;
                foreach (var day in Items(log, "ItemList"))
                    foreach (var entry in Items(day, "SubList"))
                        Say($"PopPage_TeamLog shows {Value(day, "Date")} {Value(entry, "Moment")} \"{Value(entry, "Log")}\"");
                Say("the player taps close on PopPage_TeamLog");
                Tap(log, "OnTapClose");
                return true;
            }),
        }).Concat(LeaveTeam).Concat(LeaveSocial).ToArray());

        // teamsearch: Social_NoTeam's search button opens Team_Search, which lists the teams the player may join; the
        // player types a name (teamsearch=, "Wolves" unless given) and taps search, taps the first team found, and its
        // page shows the team and its members; the player taps join: an open team takes the player at once (a
        // verifying one waits for its commander, another player, to decide); then the player leaves it again.
        static bool TeamSearchJob(Component main) => Steps(main, new (string, Step)[]
        {
            ("open", OpenSocial),
            ("team-tab", m => SocialTab("TeamPage")),
            ("no-team", m =>
            {
                // A player already in a team gets no search, and the job goes on at "return".
                if (Page("Social_Team") is Component && StepFrames > 10)
                {
                    Say($"the player is {TeamState}: a team search is for a player in none");
                    return JumpTo("return");
                }
                if (!(Page("Social_NoTeam") is Component noTeam) || StepFrames < 10) return false;
                Say("the player taps search on Social_NoTeam");
                Tap(noTeam, "OnTapSearch");
                return true;
            }),
            ("search", m =>
            {
                if (!(Page("Team_Search") is VelviVo.Team_Search search) || StepFrames < 30) return false;
                ReportTeamRows(search);
                var text = TypedOr("teamsearch", "Wolves");
                Say($"the player types \"{text}\" into Team_Search's search field and taps search");
                TypeText(search.input_Search, text);
                Tap(search, "OnTapSearch");
                return true;
            }),
            ("found", m =>
            {
                if (!(Page("Team_Search") is Component search) || StepFrames < 30) return false;
                ReportTeamRows(search);
                // Only active rows count, and the first one is tapped.
                var first = Items(search, "ResultList").FirstOrDefault(i => Value(i, "Active") is true);
                if (first == null)
                {
                    Say("no team was found; the player taps close on PopPage_Team");
                    Tap(Page("PopPage_Team"), "OnTapClose");
                    return JumpTo("return");
                }
                TapItem(first, $"the team {Value(first, "TeamName")} on Team_Search");
                return true;
            }),
            ("join", m =>
            {
                if (!(Page("Team_TeamInfo") is Component info) || StepFrames < 20) return false;
                ReportTeamInfo(info);
                Say($"Team_TeamInfo shows {Shows(info, "CanJoin", "TeamJoinTip")}; the player taps join");
                Tap(info, "OnTapJoin");
                return true;
            }),
            ("joined", m =>
            {
                // The step waits up to 120 frames. A verifying team leaves the player outside, so
                // the job goes on at LeaveTeam's close-team step.
                if (!InTeam && StepFrames < 120) return false;
                if (!InTeam)
                {
                    Say($"the player is {TeamState}: the team's commander decides on the request");
                    return JumpTo("close-team");
                }
                Say($"the player joined: the player is {TeamState}");
                if (Page("Team_TeamInfo") is Component info) ReportTeamInfo(info);
                return true;
            }),
            ("to-team-tab", CloseTeamPages),
        }.Concat(LeaveTeam).Concat(LeaveSocial).ToArray());

        static void ReportTeamRows(Component search)
        {
            var rows = Items(search, "ResultList").Where(i => Value(i, "Active") is true).Select(i => $"\"{Value(i, "TeamName")}\" ({Value(i, "TeamType")}, {Value(i, "TeamMemberCount")})");
            Say($"Team_Search shows {Shows(search, "SearchResultLabel", "ResultText")} and the teams: {string.Join(", ", rows)}");
        }

        // teammail: in a team (one made as the team job does, when the player has none), the team page's mail button opens
        // PopPage_SendTeamMail; the player types a title and content (mailtitle=, mailtext=) and taps send; the game
        // server keeps the mail and the realtime server tells the members' clients to sync their mail: the client's team
        // mail handler stores it in SQLite. On the main page's mail page, the team tab lists it; the player reads it.
        static bool TeamMailJob(Component main) => Steps(main, MakeTeam("mail").Concat(new (string, Step)[]
        {
            ("mail", m =>
            {
                // The team's name is tapped every 30 frames (10, 40, and so on) until
                // Team_TeamInfo shows.
                if (Page("SocialPage") is Component && Page("Team_TeamInfo") == null && Page("Social_Team") is Component team && StepFrames % 30 == 10)
                {
                    Say("the player taps the team's name on Social_Team");
                    Tap(team, "OnTapMyTeam");
                    return false;
                }
                if (!(Page("Team_TeamInfo") is Component info) || StepFrames < 15) return false;
                Say($"Team_TeamInfo shows {Shows(info, "TeamName", "CanSendMail")}; the player taps send mail");
                Tap(info, "OnTapSendMail");
                return true;
            }),
            ("write", m =>
            {
                if (!(Page("PopPage_SendTeamMail") is Component write) || StepFrames < 10) return false;
                TypeInto(write, "MailTitle", TypedOr("mailtitle", "Training tonight"));
                TypeInto(write, "MailContent", TypedOr("mailtext", "All pilots to the hangar at eight."));
                Say("the player taps send on PopPage_SendTeamMail");
                Tap(write, "OnTapSend");
                return true;
            }),
            ("stored", m =>
            {
                var mails = Dravinix.MonoSingleton<Dravinix.TeamMailHandler>.Inst.Mails;
                // The step waits up to 300 frames for the mail to be stored; a null list is
                // reported as 0.
                if ((mails == null || mails.Count == 0) && StepFrames < 300) return false;
                Say($"the team mail handler holds {mails?.Count ?? 0} team mail(s) in SQLite: {string.Join(", ", (mails ?? new System.Collections.Generic.List<Dravinix.TeamMail>()).Select(x => x.ToString()))}");
                return true;
            }),
            ("to-team-tab", CloseTeamPages),
            ("leave-social", m =>
            {
                if (!(Page("SocialPage") is Component social)) return false;
                Say("the player taps return on SocialPage");
                Tap(social, "OnTapReturn");
                return true;
            }),
            ("open-mail", m =>
            {
                // This needs the main page and SocialPage gone for 15 frames.
                if (m == null || Page("SocialPage") != null || StepFrames < 15) return false;
                Say("the player taps mail on MainPage");
                Tap(m, "OnTapMail");
                return true;
            }),
            ("team-tab-mail", m =>
            {
                if (!(Page("MailPage") is Component mail) || StepFrames < 15) return false;
                // The tap switches MailPage to its team tab, index 1.
                TapWith(mail, "OnTapLeftBtn", 1);
                return true;
            }),
            ("read", m =>
            {
                if (!(Page("MailPage") is Component mail) || StepFrames < 15) return false;
                var items = Items(mail, "MailItemList");
                Say($"MailPage's team tab shows {Shows(mail, "MailTypeIndex", "HasMail", "Tip")} with {items.Count} mail(s){(items.Count > 0 ? $"; the first: \"{Value(items[0], "MailTitle")}\" IsRead={Value(items[0], "IsRead")}" : "")}");
                // With no team mail there is nothing to read, so the job goes straight to closing
                // MailPage.
                if (items.Count == 0) return JumpTo("close-mail");
                Say("the player taps the first team mail");
                ((UIBinding.ItemContext)items[0]).Click();
                return true;
            }),
            ("shown", m =>
            {
                if (!(Page("MailPage") is Component mail) || StepFrames < 10) return false;
                Say($"MailPage shows {Shows(mail, "MailTitle", "MailContent", "MailSender")} and the mail IsRead={Value(Items(mail, "MailItemList")[0], "IsRead")}");
                return true;
            }),
            ("close-mail", m =>
            {
                if (!(Page("MailPage") is Component mail)) return false;
                Say("the player taps close on MailPage");
                Tap(mail, "OnTapClose");
                return true;
            }),
        }).Concat(LeaveSocial).ToArray());

        // Leaving the team from its page: Team_TeamInfo's exit button, the dialog's confirm; the page then offers to make a team.
        static (string, Step)[] LeaveTeam => new (string, Step)[]
        {
            ("my-team", m =>
            {
                // The tap waits until the log popup has closed.
                if (!(Page("Social_Team") is Component team) || Page("PopPage_TeamLog") != null || StepFrames < 20) return false;
                Say("the player taps the team's name on Social_Team");
                Tap(team, "OnTapMyTeam");
                return true;
            }),
            ("exit", m =>
            {
                if (!(Page("Team_TeamInfo") is Component info) || StepFrames < 15) return false;
                Say($"Team_TeamInfo shows {Shows(info, "TeamName", "MemberStr", "CanLeft")}; the player taps exit");
                Tap(info, "OnTapExit");
                return true;
            }),
            ("confirm-exit", m =>
            {
                if (!(Page("DialogPage") is Component dialog) || StepFrames < 5) return false;
                Say($"DialogPage asks {Shows(dialog, "Title", "Message")}; the player taps its right button");
                Tap(dialog, "OnTapRightBtn");
                return true;
            }),
            ("left", m =>
            {
                // Leaving counts only once the player is in no team and PopPage_Team shows
                // Team_Create.
                if (InTeam || !(Page("Team_Create") is Component) || StepFrames < 15) return false;
                Say($"the player left the team: the player is {TeamState}; PopPage_Team shows Team_Create");
                return true;
            }),
            ("close-team", CloseTeamPages),
        };
    }
}
