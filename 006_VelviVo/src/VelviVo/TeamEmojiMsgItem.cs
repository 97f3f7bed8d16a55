/*
 * Handles an emoji chat entry in team chat: it adds the sender's team title and opens a player
 * bubble when tapped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using Dravinix.Realtime;

namespace VelviVo
{
    public class TeamEmojiMsgItem : EmojiMsgItem
    {
        public override void SetUp(IDictionary<string, object> msg, Func<string> getReportData = null)
        {
            base.SetUp(msg, getReportData);
            int teamTitle = msg.GetMessageContent("TeamTitle", 0);
            TeamTitle = LocalizeUtils.GetTeamTitle(teamTitle);
            // The team title gets its own label only in the China version. Elsewhere SetTip
            // appends it to the time text, so a time "10:05" and a title "Captain" give "10:05
            // Captain".
            ShowTeamTitle = GameConfigExtensions.IsChinaVersion();
        }

        protected override void SetTip(string time)
        {
            if (GameConfigExtensions.IsChinaVersion())
            {
                base.SetTip(time);
            }
            else
            {
                Tip = time + " " + TeamTitle;
            }
        }

        public override void Click()
        {
            // Taps on the viewer's own message, or on a bubble outside the visible top and bottom
            // bounds, do nothing. Otherwise the position is recalculated from the item size with a
            // centered pivot, and then broadcast with the alias and the player and team ids.
            if (PlayerId != UserProfile.Inst.PlayerId
                && BubblePosition.y < FakeChatItemMgr.TopWorldPointInView
                && BubblePosition.y > FakeChatItemMgr.BottomWorldPointInView)
            {
                var anchoredPosition = PageHepler.CalcNewAnchorPos(ItemSize, new Vector2(0.5f, 0.5f), _oldPivot, bubblePosToLeftTop);
                Messenger<Vector2, string, int,int, bool, string>.Broadcast("ShowChatBubble", anchoredPosition, Alias, PlayerId, TeamId, false, string.Empty);
            }
        }
    }
}
