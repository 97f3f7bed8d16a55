/*
 * Keeps the layout record for one row of a virtualized chat list: its center position, height,
 * kind, alignment, and any pooled widget currently attached to draw it. One of the two SetUp
 * overloads fills the record. The message overload reads the "_type" entry to set at most one kind
 * flag, and shifts x by 50 toward the sender's side. The owning FakeChatItemMgr supplies the
 * viewport and content bounds that the visibility and normalized-position properties compare
 * against Top and Bottom. The manager then attaches or releases widgets in the public widget slots
 * according to NeedVisible.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using Dravinix.Realtime;

namespace VelviVo
{
    public class FakeChatItem
    {
        public Alignment Alignment;
        public float Width = 1150f;
        /// <summary>
        /// Padding added above Top and below Bottom for NeedVisible, so a row keeps a widget while
        /// still up to this far outside the viewport; with 400, a row whose bottom edge sits 300
        /// units above the viewport still counts.
        /// </summary>
        public float Offset = 400f;

        /// <summary>
        /// Owner whose viewport and content bounds, in the content's local space, every visibility
        /// and normalized-position property compares against.
        /// </summary>
        private readonly FakeChatItemMgr _fakeChatItemMgr;
        public float Height;
        public Vector2 Position;
        public int Index;
        /// <summary>
        /// Widget slots the manager fills from and returns to its pools; AttachedMsgItem reads them
        /// in a fixed order.
        /// </summary>
        public TeamDonationRequestItem TeamDonationRequestItem = null;
        public ChatTextMsgItem ChatTextMsgItem = null;
        public BattleDetailMsgItem BattleDetailMsgItem = null;
        public GroupMsgItem GroupMsgItem = null;
        public SharePlaneMsgItem SharePlaneMsgItem = null;
        public EmojiMsgItem EmojiMsgItem = null;

        /// <summary>
        /// Raw message fields looked up by key, such as "_type", "SenderId", "_sid" and
        /// "TextContent"; the group overload of SetUp leaves this as it was.
        /// </summary>
        public IDictionary<string, object> TextMessage;
        public DisplayGroup DisplayGroup;

        public FakeChatItem(FakeChatItemMgr fakeChatItemMgr)
        {
            _fakeChatItemMgr = fakeChatItemMgr;
        }

        /// <summary>
        /// Group overload: marks the row as a group entry, centered, with no x shift, and keeps the
        /// given position as is.
        /// </summary>
        public void SetUp(Vector2 position, float height, int index, DisplayGroup displayGroup)
        {
            Position = position;
            Height = height;
            Index = index;
            DisplayGroup = displayGroup;
            IsChatMsg = false;
            IsDonationMsg = false;
            IsGroupMsg = true;
            IsShareMsg = false;
            IsBattleDetailMsg = false;
            IsEmojiMsg = false;
            Alignment = Alignment.Center;
        }

        /// <summary>
        /// Message overload: clears the kind flags, then sets one from "_type": 0 donation, 1
        /// battle detail, 2 share, 3 emoji, 4 airbase assist. Any other value leaves every flag
        /// false, and a message without "_type" becomes a plain chat row.
        /// </summary>
        public void SetUp(Vector2 position, float height, int index, IDictionary<string, object> textMessage, bool isFriendMsg)
        {
            Position = position;
            Height = height;
            Index = index;
            TextMessage = textMessage;
            IsChatMsg = false;
            IsDonationMsg = false;
            IsGroupMsg = false;
            IsBattleDetailMsg = false;
            IsShareMsg = false;
            IsEmojiMsg = false;
            IsAirbaseAssistRequest = false;
            Alignment = Alignment.Center;

            if (textMessage.ContainsKey("_type"))
            {
                var type = DataUtil.TryGetInt(textMessage, "_type", 0);
                switch (type)
                {
                    case 0:
                        IsDonationMsg = true;
                        var requestUserId = textMessage.GetMessageContent("_sid", 0);
                        var requestTime = textMessage.GetMessageContent("RequestTime", 0L);
                        var planeCode = textMessage.GetMessageContent<string>("PlaneCode");
                        var userId = textMessage.GetMessageContent("_sid", 0);
                        // The current user's own request can never be donated to; any other
                        // request is checked by the current user's team donation profile against
                        // the sender, request time and plane code.
                        if (userId == UserProfile.Inst.id)
                        {
                            CanDonation = false;
                        }
                        else
                        {
                            CanDonation = ProfileMgr.TeamProfile.GetTeamMember(UserProfile.Inst.id).DonationProfile
                                .CanDonation(requestUserId, requestTime, planeCode, out _);
                        }

                        break;
                    case 1:
                        IsBattleDetailMsg = true;
                        var cSenderId = textMessage.GetMessageContent("SenderId", 0);
                        // A row sent by the current player aligns right and moves 50 units right,
                        // any other row aligns left and moves 50 left, so x ends at +50 or -50
                        // from the given position; cases 2, 3 and plain chat apply the same rule.
                        Alignment = cSenderId == UserProfile.Inst.PlayerId ? Alignment.Right : Alignment.Left;

                        if (Alignment == Alignment.Right)
                        {
                            Position.x += 50f;
                        }
                        else
                        {
                            Position.x -= 50f;
                        }

                        break;
                    case 2:
                        IsShareMsg = true;
                        var ssenderId = textMessage.GetMessageContent("SenderId", 0);
                        Alignment = ssenderId == UserProfile.Inst.PlayerId ? Alignment.Right : Alignment.Left;

                        if (Alignment == Alignment.Right)
                        {
                            Position.x += 50f;
                        }
                        else
                        {
                            Position.x -= 50f;
                        }

                        break;
                    case 3:
                        IsEmojiMsg = true;
                        var eSenderId = textMessage.GetMessageContent("SenderId", 0);
                        Alignment = eSenderId == UserProfile.Inst.PlayerId ? Alignment.Right : Alignment.Left;

                        if (Alignment == Alignment.Right)
                        {
                            Position.x += 50f;
                        }
                        else
                        {
                            Position.x -= 50f;
                        }

                        break;
                    case 4:
                        // Airbase assist rows keep center alignment and no x shift.
                        IsAirbaseAssistRequest = true;
                        break;
                }
            }
            else
            {
                var senderId = textMessage.GetMessageContent("SenderId", 0);
                Alignment = senderId == UserProfile.Inst.PlayerId ? Alignment.Right : Alignment.Left;

                if (Alignment == Alignment.Right)
                {
                    Position.x += 50f;
                }
                else
                {
                    Position.x -= 50f;
                }

                IsChatMsg = true;
            }
        }

        public bool IsDonationMsg { get; private set; }
        public bool IsAirbaseAssistRequest { get; private set; }
        public bool IsChatMsg { get; private set; }
        public bool IsGroupMsg { get; private set; }
        public bool IsBattleDetailMsg { get; private set; }
        public bool IsShareMsg { get; private set; }
        public bool IsEmojiMsg { get; private set; }

        /// <summary>
        /// Null when no widget slot is filled.
        /// </summary>
        public Transform AttachedTrans => AttachedMsgItem != null ? AttachedMsgItem.transform : null;

        /// <summary>
        /// Returns the first filled slot in the order chat, donation, group, battle detail, share,
        /// emoji, or null when none is filled.
        /// </summary>
        public MsgItem AttachedMsgItem
        {
            get
            {
                if (ChatTextMsgItem != null)
                {
                    return ChatTextMsgItem;
                }

                if (TeamDonationRequestItem != null)
                {
                    return TeamDonationRequestItem;
                }

                if (GroupMsgItem != null)
                {
                    return GroupMsgItem;
                }

                if (BattleDetailMsgItem != null)
                {
                    return BattleDetailMsgItem;
                }

                if (SharePlaneMsgItem != null)
                {
                    return SharePlaneMsgItem;
                }

                if (EmojiMsgItem != null)
                {
                    return EmojiMsgItem;
                }

                return null;
            }
        }

        /// <summary>
        /// Set here for donation rows, then overwritten by the manager from the donation widget
        /// after each of that widget's SetUp calls.
        /// </summary>
        public bool CanDonation;

        /// <summary>
        /// Only donation rows that can still be donated to report a side: -1 when the row is wholly
        /// below the viewport (Top under its bottom edge), 1 when wholly above it, else 0; every
        /// other row reports 0.
        /// </summary>
        public int VisibleIndex
        {
            get
            {
                if (IsDonationMsg && CanDonation)
                {
                    if (Top < _fakeChatItemMgr.BottomPointInView)
                    {
                        return -1;
                    }

                    if (Bottom > _fakeChatItemMgr.TopPointInView)
                    {
                        return 1;
                    }

                    return 0;
                }

                return 0;
            }
        }

        /// <summary>
        /// Same overlap test as VisibleInViewPort, but on bounds widened by Offset; the manager
        /// uses it to decide whether the row holds a widget.
        /// </summary>
        [ShowInInspector(AttributeColor.Orange)]
        public bool NeedVisible
        {
            get
            {
                if (TopOffset < _fakeChatItemMgr.BottomPointInView)
                {
                    return false;
                }

                if (BottomOffset > _fakeChatItemMgr.TopPointInView)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// True when the unpadded row overlaps the viewport even partly; a row touching an edge
        /// exactly still counts.
        /// </summary>
        [ShowInInspector(AttributeColor.Orange)]
        public bool VisibleInViewPort
        {
            get
            {
                if (Top < _fakeChatItemMgr.BottomPointInView)
                {
                    return false;
                }

                if (Bottom > _fakeChatItemMgr.TopPointInView)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// True only when the row lies strictly inside the viewport: with a viewport from -500 to
        /// 0, a row from -270 to -190 is full, but a row whose Top is exactly 0 is not.
        /// </summary>
        public bool FullVisibleInViewPort
        {
            get
            {
                if (Bottom > _fakeChatItemMgr.BottomPointInView && Top < _fakeChatItemMgr.TopPointInView)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Example: Position.y -230 and Height 80 give Top -190 and Bottom -270; with Offset 400,
        /// TopOffset becomes 210 and BottomOffset -670.
        /// </summary>
        [ShowInInspector(AttributeColor.Orange)]
        public float Top => Position.y + Height / 2;

        [ShowInInspector(AttributeColor.Orange)]
        public float Bottom => Position.y - Height / 2;

        [ShowInInspector(AttributeColor.Orange)]
        public float TopOffset => Top + Offset;

        [ShowInInspector(AttributeColor.Orange)]
        public float BottomOffset => Bottom - Offset;

        /// <summary>
        /// Mathf.Lerp(0, 1, t) clamps t to 0..1, so these return a point's fraction of the content
        /// height measured from the content's bottom edge; content from -1000 to 0 and y -230 gives
        /// 0.77.
        /// </summary>
        [ShowInInspector(AttributeColor.Orange)]
        public float VerticalNormalizedPos =>
            Mathf.Lerp(0, 1, (Position.y - _fakeChatItemMgr.BottomPointInContent) / _fakeChatItemMgr.OffsetInContent);

        [ShowInInspector(AttributeColor.Orange)]
        public float TopVerticalNormalizedPos =>
            Mathf.Lerp(0, 1, (Top - _fakeChatItemMgr.BottomPointInContent) / _fakeChatItemMgr.OffsetInContent);

        [ShowInInspector(AttributeColor.Orange)]
        public float BottomVerticalNormalizedPos =>
            Mathf.Lerp(0, 1, (Bottom - _fakeChatItemMgr.BottomPointInContent) / _fakeChatItemMgr.OffsetInContent);
    }
}
