/*
 * Builds a team-chat text message on top of the base text-message setup by adding the sender's
 * localized team title. SetUp must run first, because SetTip reads TeamTitle outside the China
 * version, where the title is appended to the time instead of shown on its own. Click opens a chat
 * bubble only for other players' messages that are on screen.
 */
using System;
using System.Collections.Generic;
using Dravinix;
using Dravinix.Realtime;

namespace VelviVo
{
    public sealed class TeamChatTextMsgItem : ChatTextMsgItem
    {
        public override void SetUp(IDictionary<string, object> msg, float height, Func<string> getReportData = null)
        {
            base.SetUp(msg, height, getReportData);

            // The title arrives as an integer under the "TeamTitle" key, with 0 passed as the
            // fallback, and LocalizeUtils turns it into display text.
            var teamTitleInt = msg.GetMessageContent("TeamTitle", 0);
            TeamTitle = LocalizeUtils.GetTeamTitle(teamTitleInt);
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
                // Example: time "12:30" and title "Leader" give the tip "12:30 Leader".
                Tip = time + " " + TeamTitle;
            }
        }

        public override void Click()
        {
            if (PlayerId != UserProfile.Inst.id)
            {
                // The bubble is broadcast only when the bubble's y lies strictly between the
                // bottom and top visible world bounds, so items at or past the edges do nothing.
                if (BubblePosition.y < FakeChatItemMgr.TopWorldPointInView
                    && BubblePosition.y > FakeChatItemMgr.BottomWorldPointInView)
                {
                    var anchorPos = PageHepler.CalcNewAnchorPos(ItemSize, new UnityEngine.Vector2(0.5f, 0.5f), UnityEngine.Vector2.up,
                        bubblePosToLeftTop);
                    Messenger<UnityEngine.Vector2, string, int, int, bool , string>.Broadcast("ShowChatBubble", anchorPos, Alias, PlayerId,
                        TeamId, false, string.Empty);
                }
            }
        }
    }
}
