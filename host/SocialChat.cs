// The social page's chat, friend and group jobs.
using System;
using System.Linq;
using UnityEngine;

namespace Host
{
    public static partial class Program
    {
        // The messages a chat page's list shows (its fake items over the messages): sender and text, or the emoji's id.
        static void ReportChat(Component page)
        {
            var mgr = (VelviVo.FakeChatItemMgr)page.GetType().GetField("FakeChatItemMgr").GetValue(page);
            var shown = mgr.FakeChatItems.Take(mgr.Length).Select(i => i.TextMessage).Where(t => t != null)
                .Select(t => $"{Dravinix.Realtime.ChatMessageExtensions.GetMessageContent(t, "SenderAlias", "?")}: \"{Dravinix.Realtime.ChatMessageExtensions.GetMessageContent(t, "TextContent", "")}\""
                    + (Dravinix.Realtime.ChatMessageExtensions.GetMessageContent(t, "_type", 0L) == 3 ? " (emoji)" : "")
                    + (Dravinix.Realtime.ChatMessageExtensions.GetMessageContent(t, "ContainFilterWord", false) ? " (masked)" : "")).ToList();
            Say($"{page.name} lists {shown.Count} message(s){(shown.Count > 0 ? ": " + string.Join("; ", shown.Skip(Math.Max(0, shown.Count - 4))) : "")}");
        }

        // Types a message into a chat page's field; leaving the field sends it (the page's end-edit handler).
        static void SendChat(Component page, string text)
        {
            Say($"the player types \"{text}\" into {page.name}'s message field and sends it");
            TypeText((UnityEngine.UI.InputField)page.GetType().GetField("InputField").GetValue(page), text);
        }

        // chat: the world chat tab (Social_Global): the player sends a message (chat=, "Hello, pilots!" unless given), which
        // the game server posts to the realtime server's world chat room and the room pushes back to the page; then one
        // holding a banned word (banned=, "no hack here" unless given), which the word filter masks before it is sent;
        // then an emoji from the emoji panel. Then the team tab: in a team (made as the team job does when the player
        // has none), a team message (teamchat=) goes to the team's conversation, whose members' clients sync it.
        static int _chatCount;
        static bool ChatJob(Component main) => Steps(main, new (string, Step)[]
        {
            ("open", OpenSocial),
            ("world-tab", m => SocialTab("GlobalChatPage")),
            ("world", m =>
            {
                if (!(Page("Social_Global") is Component world) || StepFrames < 30) return false;
                Say($"Social_Global shows {Shows(world, "WorldChatUnlock", "FreeCnt", "Cooldown", "EmojiBtnVisible")}");
                ReportChat(world);
                _chatCount = Dravinix.Realtime.ChatRoomMsgMgr.Inst.Msgs.Count;
                SendChat(world, TypedOr("chat", "Hello, pilots!"));
                return true;
            }),
            ("world-sent", m => WorldMessageShown()),
            ("banned", m =>
            {
                // The world chat takes one message each interval (the app's GlobalChatInterval).
                if (!(Page("Social_Global") is Component world) || StepFrames < 30 * (Dravinix.CfgDataCollection.GetAppCfgData().GlobalChatInterval + 1)) return false;
                _chatCount = Dravinix.Realtime.ChatRoomMsgMgr.Inst.Msgs.Count;
                SendChat(world, TypedOr("banned", "no hack here"));
                return true;
            }),
            ("banned-sent", m => WorldMessageShown()),
            ("emoji", m =>
            {
                if (!(Page("Social_Global") is Component world) || StepFrames < 30 * (Dravinix.CfgDataCollection.GetAppCfgData().GlobalChatInterval + 1)) return false;
                Say("the player taps the emoji button on Social_Global");
                Tap(world, "OnTapEmojiBtn");
                return true;
            }),
            ("pick-emoji", m =>
            {
                if (!(Page("Social_Global") is Component world) || StepFrames < 10) return false;
                var emojis = Items(world, "EmojiList");
                Say($"Social_Global shows {Shows(world, "EmojiVisible")} with {emojis.Count} emoji(s)");
                if (emojis.Count == 0) return JumpTo("team-tab");
                _chatCount = Dravinix.Realtime.ChatRoomMsgMgr.Inst.Msgs.Count;
                TapItem(emojis[0], $"the emoji {((VelviVo.EmojiItem)emojis[0]).data.Id} ({Value(emojis[0], "TexturePath")})");
                return true;
            }),
            ("emoji-sent", m => WorldMessageShown()),
        }.Concat(MakeTeam("team-chat").Skip(1)).Concat(new (string, Step)[]
        {
            ("team-chat", CloseTeamPages),
            ("team-say", m =>
            {
                if (!(Page("Social_Team") is Component team) || StepFrames < 20) return false;
                ReportChat(team);
                _chatCount = Dravinix.Realtime.IMMgr.Inst.GetMsgs(MyTeam.ConvId)?.Count ?? 0;
                SendChat(team, TypedOr("teamchat", "Team, form up!"));
                return true;
            }),
            ("team-said", m =>
            {
                var count = Dravinix.Realtime.IMMgr.Inst.GetMsgs(MyTeam.ConvId)?.Count ?? 0;
                if (count == _chatCount && StepFrames < 150) return false;
                Say($"the team's conversation {MyTeam.ConvId} holds {count} message(s), {Dravinix.Realtime.IMMgr.Inst.GetUnreadMsgCount(MyTeam.ConvId)} unread");
                if (Page("Social_Team") is Component team) ReportChat(team);
                return true;
            }),
        }).Concat(LeaveSocial).ToArray());

        // Waits for the world chat room's push of the message just sent, then reports the page's list.
        static bool WorldMessageShown()
        {
            var msgs = Dravinix.Realtime.ChatRoomMsgMgr.Inst.Msgs;
            if (msgs.Count == _chatCount && StepFrames < 150) return false;
            if (msgs.Count == _chatCount) Say("no message came back from the world chat room");
            else Say($"the world chat room pushed the message back: \"{Dravinix.Realtime.ChatMessageExtensions.GetMessageContent(msgs[msgs.Count - 1], "TextContent", "")}\"");
            if (Page("Social_Global") is Component world) ReportChat(world);
            return true;
        }

        static Dravinix.FriendSysProfile Friends => Dravinix.ProfileMgr.FriendSysProfile;
        static string FriendState => $"friends [{string.Join(", ", Friends.GetFriendList().Select(f => f.UserAlias))}], applies to the player [{string.Join(", ", Friends.GetOthersApplyList().Select(f => f.UserAlias))}]";

        // friend: the friend tab (Social_Friend) opens on the friend list; its add tab lists players to add; the player
        // searches a name (friendname=, "Wingman" unless given) and taps add on the one found (the apply waits for that
        // player, another player, to answer); the apply tab lists the other account's apply to the player, who agrees:
        // they are friends; on the friend list the player opens the friend's bubble and removes the friend.
        static int _friendId;
        static bool FriendJob(Component main) => Steps(main, new (string, Step)[]
        {
            ("open", OpenSocial),
            ("friend-tab", m => SocialTab("FriendPage")),
            ("add-tab", m =>
            {
                if (!(Page("Social_Friend") is Component friend) || StepFrames < 20) return false;
                Say($"Social_Friend shows {Shows(friend, "SelectIndex", "FriendApply")}; the player is {FriendState}");
                TapWith(friend, "OnTapBtn", 2);
                return true;
            }),
            ("search", m =>
            {
                if (!(Page("Friend_AddFriend") is Component add) || StepFrames < 30) return false;
                ReportFriendRows(add);
                TypeInto(add, "InputText", TypedOr("friendname", "Wingman"));
                Say("the player taps search on Friend_AddFriend");
                Tap(add, "OnTapSearch");
                return true;
            }),
            ("add", m =>
            {
                if (!(Page("Friend_AddFriend") is Component add) || StepFrames < 30) return false;
                ReportFriendRows(add);
                var first = Items(add, "ItemList").FirstOrDefault();
                if (first == null) return JumpTo("apply-tab");
                _friendId = (int)Value(first, "PlayerId");
                Say($"the player taps add on {Value(first, "UserAlias")}'s row");
                Tap(first, "OnTapAddFriend");
                return true;
            }),
            ("apply-tab", m =>
            {
                if (!(Page("Social_Friend") is Component friend) || StepFrames < 30) return false;
                Say($"the player is {FriendState}; the player's apply waits for the other player");
                TapWith(friend, "OnTapBtn", 1);
                return true;
            }),
            ("agree", m =>
            {
                if (!(Page("Friend_Apply") is Component apply) || StepFrames < 20) return false;
                var items = Items(apply, "ItemList");
                Say($"Friend_Apply shows {Shows(apply, "HasApply")} with {items.Count} apply(s): {string.Join(", ", items.Select(i => Shows(i, "UserAlias", "Level")))}");
                if (items.Count == 0) return JumpTo("friend-list");
                _friendId = ((VelviVo.ApplyFriendItem)items[0]).playerId;
                Say($"the player taps agree on {Value(items[0], "UserAlias")}'s apply");
                Tap(items[0], "OnTapAgree");
                return true;
            }),
            ("friend-list", m =>
            {
                if (!(Page("Social_Friend") is Component friend) || StepFrames < 40) return false;
                Say($"the player is {FriendState}");
                TapWith(friend, "OnTapBtn", 0);
                return true;
            }),
            ("bubble", m =>
            {
                if (Page("Friend_MyFriend") == null || StepFrames < 20) return false;
                var info = Friends.GetFriendInfo(_friendId);
                if (info == null) return JumpTo("return");
                // The friend list's row opens the friend's bubble as the add and apply lists' rows do.
                Say($"the player taps {info.UserAlias}'s row on Friend_MyFriend: the row opens the friend's bubble (PageHepler.CallFriendBubble)");
                VelviVo.PageHepler.CallFriendBubble(info.id, info.UserAlias, info.TeamId, Vector2.zero, VelviVo.BubbleDirection.right);
                return true;
            }),
            ("remove", m =>
            {
                if (!(Page("FriendBubble") is Component bubble) || StepFrames < 10) return false;
                Say($"FriendBubble shows {Shows(bubble, "Alias", "CanRemove")}; the player taps remove");
                Tap(bubble, "OnTapRemove");
                return true;
            }),
            ("confirm-remove", m =>
            {
                if (!(Page("DialogPage") is Component dialog) || StepFrames < 5) return false;
                Say($"DialogPage asks {Shows(dialog, "Title", "Message")}; the player taps its right button");
                Tap(dialog, "OnTapRightBtn");
                return true;
            }),
            ("removed", m =>
            {
                if (Friends.IsFriend(_friendId) && StepFrames < 120) return false;
                Say($"the player is {FriendState}");
                return true;
            }),
        }.Concat(LeaveSocial).ToArray());

        static void ReportFriendRows(Component add)
        {
            var rows = Items(add, "ItemList").Select(i => Shows(i, "UserAlias", "Level", "FriendStatu"));
            Say($"Friend_AddFriend shows {Shows(add, "AddFriendText")} and the players: {string.Join("; ", rows)}");
        }

        // group: the group tab (Social_Group): the player picks a mode (friendly Solo unless groupmode= names the mode
        // button's index) and creates a room, which the realtime server makes as a group with the player as its master;
        // the page shows its members; the player sends its invite to the lobby's channel and opens the invite list on an
        // empty place (friends and team members online; the stand-in has no other player online); the player sets a
        // restriction (a group property) and ready (a member property); then leaves the room, which closes it.
        static bool GroupJob(Component main) => Steps(main, new (string, Step)[]
        {
            ("open", OpenSocial),
            ("group-tab", m => Page("Social_Group") != null && StepFrames > 20 || SocialTab("GroupPage")),
            ("mode", m =>
            {
                if (!(Page("Social_Group") is Component group) || StepFrames < 20) return false;
                var modes = Items(group, "ModelList");
                Say($"Social_Group shows {Shows(group, "HasRoom", "ModelText", "ModelType")} and the modes: {string.Join(", ", modes.Select(i => Value(i, "Text")))}");
                var index = int.TryParse(TypedOr("groupmode", "2"), out var i) ? i : 2;
                TapItem(modes[Math.Clamp(index, 0, modes.Count - 1)], $"the mode {Value(modes[Math.Clamp(index, 0, modes.Count - 1)], "Text")}");
                return true;
            }),
            ("create", m =>
            {
                if (!(Page("Social_Group") is Component group) || StepFrames < 10) return false;
                Say($"Social_Group shows {Shows(group, "ModelText", "ModelType")}; the player taps create room");
                Tap(group, "OnTapCreatRoom");
                return true;
            }),
            ("room", m =>
            {
                if (!(Page("Social_Group") is Component group) || Value(group, "HasRoom") is not true || StepFrames < 20)
                {
                    if (StepFrames > 150) { Say("no room was made"); return JumpTo("return"); }
                    return false;
                }
                ReportGroup(group);
                Say("the player taps send invite on Social_Group");
                Tap(group, "OnTapSendInvite");
                return true;
            }),
            ("invite-list", m =>
            {
                if (!(Page("Social_Group") is Component group) || StepFrames < 30) return false;
                var empty = new[] { "GroupItemList", "LeftGroupList", "RightGroupList", "LeftGroupList_1", "RightGroupList_1" }
                    .SelectMany(l => Items(group, l)).FirstOrDefault(i => Value(i, "HasPlayer") is false);
                if (empty == null) return JumpTo("ready");
                Say("the player taps invite on an empty place of the room");
                Tap(empty, "OnTapInvite");
                return true;
            }),
            ("invitees", m =>
            {
                if (StepFrames > 60 && Page("PopPage_Invite") == null) return true;
                if (!(Page("PopPage_Invite") is Component invite) || StepFrames < 30) return false;
                Say($"PopPage_Invite shows {Shows(invite, "TabIndex", "NoData", "Tips")} and lists {Items(invite, "ItemList").Count} player(s) to invite: {string.Join("; ", Items(invite, "ItemList").Select(i => Shows(i, "UserAlias", "IsOnline")))}; the player taps close");
                Tap(invite, "OnTapClose");
                return true;
            }),
            ("ready", m =>
            {
                if (!(Page("Social_Group") is Component group) || StepFrames < 10) return false;
                Say($"Social_Group shows {Shows(group, "IsHomeowner", "CanReady", "IsReady")}; the player taps ready");
                Tap(group, "OnTapStartReady");
                return true;
            }),
            ("readied", m =>
            {
                if (!(Page("Social_Group") is Component group) || StepFrames < 30) return false;
                ReportGroup(group);
                return true;
            }),
            ("restriction", m =>
            {
                if (!(Page("Social_Group") is Component group) || StepFrames < 20) return false;
                var planes = Items(group, "PlaneRestrictionList");
                if (planes.Count < 2 || Dravinix.Realtime.GroupMgr.Inst.CurrentGroup?.IsFriendlyBattle != true) return JumpTo("leave");
                TapWith(group, "OnTapRestriction", 1);
                Say($"Social_Group shows {Shows(group, "RestrictionIndex")}: the plane restrictions {string.Join(", ", planes.Select(p => Value(p, "Label")))}");
                TapItem(planes[1], $"the plane restriction {Value(planes[1], "Label")} on Social_Group");
                return true;
            }),
            ("restricted", m =>
            {
                if (!(Page("Social_Group") is Component group) || StepFrames < 30) return false;
                Say($"the room's restriction is {string.Join(",", Dravinix.Realtime.GroupMgr.Inst.CurrentGroup?.Restriction ?? new System.Collections.Generic.List<int>())}: Social_Group shows {Shows(group, "PlaneRestrictionStr", "MissileRestrictionStr", "CannonRestrictionStr")}");
                return true;
            }),
            ("leave", m =>
            {
                if (!(Page("Social_Group") is Component group) || StepFrames < 10) return false;
                Say("the player taps leave on Social_Group");
                Tap(group, "OnTapDismissed");
                return true;
            }),
            ("confirm-leave", m =>
            {
                if (!(Page("DialogPage") is Component dialog) || StepFrames < 5) return false;
                Say($"DialogPage asks {Shows(dialog, "Title", "Message")}; the player taps its right button");
                Tap(dialog, "OnTapRightBtn");
                return true;
            }),
            ("left", m =>
            {
                if (Dravinix.Realtime.GroupMgr.Inst.CurrentGroup != null && StepFrames < 120) return false;
                Say($"the player left the room: GroupMgr's group is {(Dravinix.Realtime.GroupMgr.Inst.CurrentGroup == null ? "none" : Dravinix.Realtime.GroupMgr.Inst.CurrentGroup.Id)}");
                if (Page("Social_Group") is Component group) Say($"Social_Group shows {Shows(group, "HasRoom")}");
                return true;
            }),
        }.Concat(LeaveSocial).ToArray());

        static void ReportGroup(Component group)
        {
            var g = Dravinix.Realtime.GroupMgr.Inst.CurrentGroup;
            Say($"the room {g?.Id}: mode {g?.GameMode} friendly {g?.IsFriendlyBattle}, master {g?.IsMaster()}, {g?.ActorProperties.Count} member(s), all ready {g?.IsAllReady()}; Social_Group shows {Shows(group, "HasRoom", "IsHomeowner", "IsReady", "IsFull", "ModelText")}");
            foreach (var list in new[] { "GroupItemList", "LeftGroupList", "RightGroupList", "LeftGroupList_1", "RightGroupList_1" })
                foreach (var item in Items(group, list))
                    Say($"  {list}: {Shows(item, "HasPlayer", "Alias", "IsMe", "IsReady", "NeedReady")}");
        }
    }
}
