/*
 * Runs a virtualized chat list on the content RectTransform of a scroll view. Each row is a
 * FakeChatItem layout record, and a row gets a widget from a per-kind stack, or a new one
 * instantiated from a prefab, only while it lies near the viewport. Rows are added in index order
 * through AddFakeItem or TryAddCustomItem. These stack rows downward with Space between them,
 * resize the content, and attach and place a widget at once. When the content transform moves,
 * Update converts the viewport and content corners into content-local space and reruns UpdateMsg
 * over the first Length rows; every frame it also snaps attached widgets to their rows. Init sets
 * Length back to zero and keeps the row objects for reuse.
 */
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using Dravinix.Realtime;

namespace VelviVo
{
    public class FakeChatItemMgr : MonoBehaviour
    {
        /// <summary>
        /// Pools of detached widgets, one per kind; every push in this class first clears the row's
        /// reference and sets the widget's Visible to false.
        /// </summary>
        public Stack<TeamDonationRequestItem> DonationRequestItems = new Stack<TeamDonationRequestItem>();
        public Stack<GroupMsgItem> GroupMsgItems = new Stack<GroupMsgItem>();
        public Stack<ChatTextMsgItem> MsgItems = new Stack<ChatTextMsgItem>();
        public Stack<BattleDetailMsgItem> BattleDetailMsgItems = new Stack<BattleDetailMsgItem>();
        public Stack<SharePlaneMsgItem> SharePlaneMsgItems = new Stack<SharePlaneMsgItem>();
        public Stack<EmojiMsgItem> EmojiMsgItems = new Stack<EmojiMsgItem>();

        /// <summary>
        /// Templates instantiated as children of this object when the matching pool is empty.
        /// </summary>
        public TeamDonationRequestItem DonationRequestItemPrefab;
        public GroupMsgItem GroupMsgItemPrefab;
        public ChatTextMsgItem MsgItemPrefab;
        public BattleDetailMsgItem BattleDetailMsgItemPrefab;
        public SharePlaneMsgItem sharePlaneMsgItemPrefab;
        public EmojiMsgItem EmojiMsgItemPrefab;

        /// <summary>
        /// Vertical gap added after each earlier row when AddFakeItem computes a new row's top.
        /// </summary>
        public float Space = 15;

        /// <summary>
        /// Filled by UpdateCorners. Unity's GetWorldCorners writes bottom-left, top-left,
        /// top-right, bottom-right, so index 0 supplies the bottom y and index 1 the top y read by
        /// the properties below.
        /// </summary>
        private readonly Vector3[] _viewWorldCorners = new Vector3[4];

        /// <summary>
        /// Viewport and content corners converted into this transform's local space, the same space
        /// that FakeChatItem.Position uses.
        /// </summary>
        private readonly Vector3[] _viewCornersInContent = new Vector3[4];
        private readonly Vector3[] _contnetWorldCorners = new Vector3[4];
        private readonly Vector3[] _cornersInContent = new Vector3[4];

        private RectTransform _rect;

        /// <summary>
        /// Reuses a pooled widget, or instantiates one under this transform when the pool is empty,
        /// then parks it 5000 units to the left until a caller or Update sets its real position.
        /// </summary>
        private T GetMsgItem<T>(Stack<T> collection, T prefab) where T : MonoBehaviour
        {
            // A popped widget keeps whatever state it had when pushed; the callers' SetUp calls
            // refresh its content.
            var item = collection.Count == 0 ? Instantiate(prefab, transform) : collection.Pop();
            item.transform.localPosition = Vector3.left * 5000f;
            return item;
        }

        /// <summary>
        /// Looked up once and cached; the content is this component's own RectTransform.
        /// </summary>
        public RectTransform ContentRect
        {
            get
            {
                if (_rect == null)
                {
                    _rect = GetComponent<RectTransform>();
                }
                return _rect;
            }
        }

        /// <summary>
        /// These counts are pool sizes, meaning widgets waiting for reuse, not rows.
        /// </summary>
        [ShowInInspector(AttributeColor.Orange)]
        public int DonationItemCount => DonationRequestItems.Count;

        [ShowInInspector(AttributeColor.Orange)]
        public int MsgItemCount => MsgItems.Count;

        /// <summary>
        /// Content's top and bottom edges in its own local space.
        /// </summary>
        [ShowInInspector(AttributeColor.Orange)]
        public float TopPointInContent => _cornersInContent[1].y;

        [ShowInInspector(AttributeColor.Orange)]
        public float BottomPointInContent => _cornersInContent[0].y;

        /// <summary>
        /// Viewport's top and bottom edges in content-local space, which rows compare their Top and
        /// Bottom against.
        /// </summary>
        [ShowInInspector(AttributeColor.Orange)]
        public float TopPointInView => _viewCornersInContent[1].y;

        [ShowInInspector(AttributeColor.Orange)]
        public float BottomPointInView => _viewCornersInContent[0].y;

        /// <summary>
        /// Content height in local units, the divisor of FakeChatItem's normalized-position
        /// properties.
        /// </summary>
        public float OffsetInContent => _cornersInContent[1].y - _cornersInContent[0].y;

        /// <summary>
        /// Viewport edges in world space, before conversion.
        /// </summary>
        [ShowInInspector(AttributeColor.Orange)]
        public float TopWorldPointInView => _viewWorldCorners[1].y;

        [ShowInInspector(AttributeColor.Orange)]
        public float BottomWorldPointInView => _viewWorldCorners[0].y;

        /// <summary>
        /// Corners must hold real values before the first visibility checks, and Update refreshes
        /// them only after the transform changes.
        /// </summary>
        void Start()
        {
            UpdateCorners();
        }

        /// <summary>
        /// Attaches, refreshes or releases the widget for one row. If the row is in padded range,
        /// the first kind matched in the order donation, group, battle detail, share, emoji takes a
        /// widget from its pool when it has none, and sets it up from the row's data. Any other
        /// row, plain chat included, gets a chat text widget. Every branch except group then
        /// returns to its pool each widget whose kind flag is not set on the row.
        /// </summary>
        private void UpdateMsg(FakeChatItem item)
        {
            if (item.NeedVisible)
            {
                if (item.IsDonationMsg)
                {
                    if (item.TeamDonationRequestItem == null)
                    {
                        item.TeamDonationRequestItem = GetMsgItem(DonationRequestItems, DonationRequestItemPrefab);
                    }

                    // The widget is set up again every time the row is checked in range, not only
                    // when first attached.
                    item.TeamDonationRequestItem.SetUp(item.TextMessage);
                    // Copies the widget's result back so the row's VisibleIndex uses it.
                    item.CanDonation = item.TeamDonationRequestItem.CanDonation;
                    // Release pass: a widget is hidden and pushed back when the row is out of
                    // range or not of that widget's kind; the same five checks follow each setup
                    // below.
                    if (!item.NeedVisible || !item.IsDonationMsg)
                    {
                        if (item.TeamDonationRequestItem != null)
                        {
                            DonationRequestItems.Push(item.TeamDonationRequestItem);
                            item.TeamDonationRequestItem.Visible = false;
                            item.TeamDonationRequestItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsChatMsg)
                    {
                        if (item.ChatTextMsgItem != null)
                        {
                            MsgItems.Push(item.ChatTextMsgItem);
                            item.ChatTextMsgItem.Visible = false;
                            item.ChatTextMsgItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsBattleDetailMsg)
                    {
                        if (item.BattleDetailMsgItem != null)
                        {
                            BattleDetailMsgItems.Push(item.BattleDetailMsgItem);
                            item.BattleDetailMsgItem.Visible = false;
                            item.BattleDetailMsgItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsShareMsg)
                    {
                        if (item.SharePlaneMsgItem != null)
                        {
                            SharePlaneMsgItems.Push(item.SharePlaneMsgItem);
                            item.SharePlaneMsgItem.Visible = false;
                            item.SharePlaneMsgItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsEmojiMsg)
                    {
                        if (item.EmojiMsgItem != null)
                        {
                            EmojiMsgItems.Push(item.EmojiMsgItem);
                            item.EmojiMsgItem.Visible = false;
                            item.EmojiMsgItem = null;
                        }
                    }
                }
                else if (item.IsGroupMsg)
                {
                    if (item.GroupMsgItem == null)
                    {
                        item.GroupMsgItem = GetMsgItem(GroupMsgItems, GroupMsgItemPrefab);
                    }

                    // Group rows are set up from their DisplayGroup, not from TextMessage, and no
                    // release pass follows.
                    item.GroupMsgItem.SetUp(item.DisplayGroup);
                }
                else if (item.IsBattleDetailMsg)
                {
                    if (item.BattleDetailMsgItem == null)
                    {
                        item.BattleDetailMsgItem = GetMsgItem(BattleDetailMsgItems, BattleDetailMsgItemPrefab);
                    }

                    item.BattleDetailMsgItem.SetUp(item.TextMessage);
                    if (!item.NeedVisible || !item.IsDonationMsg)
                    {
                        if (item.TeamDonationRequestItem != null)
                        {
                            DonationRequestItems.Push(item.TeamDonationRequestItem);
                            item.TeamDonationRequestItem.Visible = false;
                            item.TeamDonationRequestItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsChatMsg)
                    {
                        if (item.ChatTextMsgItem != null)
                        {
                            MsgItems.Push(item.ChatTextMsgItem);
                            item.ChatTextMsgItem.Visible = false;
                            item.ChatTextMsgItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsBattleDetailMsg)
                    {
                        if (item.BattleDetailMsgItem != null)
                        {
                            BattleDetailMsgItems.Push(item.BattleDetailMsgItem);
                            item.BattleDetailMsgItem.Visible = false;
                            item.BattleDetailMsgItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsShareMsg)
                    {
                        if (item.SharePlaneMsgItem != null)
                        {
                            SharePlaneMsgItems.Push(item.SharePlaneMsgItem);
                            item.SharePlaneMsgItem.Visible = false;
                            item.SharePlaneMsgItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsEmojiMsg)
                    {
                        if (item.EmojiMsgItem != null)
                        {
                            EmojiMsgItems.Push(item.EmojiMsgItem);
                            item.EmojiMsgItem.Visible = false;
                            item.EmojiMsgItem = null;
                        }
                    }
                }
                else if (item.IsShareMsg)
                {
                    if (item.SharePlaneMsgItem == null)
                    {
                        item.SharePlaneMsgItem = GetMsgItem(SharePlaneMsgItems, sharePlaneMsgItemPrefab);
                    }
                    
                    item.SharePlaneMsgItem.SetUp(item.TextMessage);
                    if (!item.NeedVisible || !item.IsDonationMsg)
                    {
                        if (item.TeamDonationRequestItem != null)
                        {
                            DonationRequestItems.Push(item.TeamDonationRequestItem);
                            item.TeamDonationRequestItem.Visible = false;
                            item.TeamDonationRequestItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsChatMsg)
                    {
                        if (item.ChatTextMsgItem != null)
                        {
                            MsgItems.Push(item.ChatTextMsgItem);
                            item.ChatTextMsgItem.Visible = false;
                            item.ChatTextMsgItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsBattleDetailMsg)
                    {
                        if (item.BattleDetailMsgItem != null)
                        {
                            BattleDetailMsgItems.Push(item.BattleDetailMsgItem);
                            item.BattleDetailMsgItem.Visible = false;
                            item.BattleDetailMsgItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsShareMsg)
                    {
                        if (item.SharePlaneMsgItem != null)
                        {
                            SharePlaneMsgItems.Push(item.SharePlaneMsgItem);
                            item.SharePlaneMsgItem.Visible = false;
                            item.SharePlaneMsgItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsEmojiMsg)
                    {
                        if (item.EmojiMsgItem != null)
                        {
                            EmojiMsgItems.Push(item.EmojiMsgItem);
                            item.EmojiMsgItem.Visible = false;
                            item.EmojiMsgItem = null;
                        }
                    }
                }
                else if (item.IsEmojiMsg)
                {
                    if (item.EmojiMsgItem == null)
                    {
                        item.EmojiMsgItem = GetMsgItem(EmojiMsgItems, EmojiMsgItemPrefab);
                    }
                    
                    // The callback builds this row's PrepareLogInfoForDebugItems text whenever the
                    // widget invokes it.
                    item.EmojiMsgItem.SetUp(item.TextMessage, () => PrepareLogInfoForDebugItems(item));

                    if (!item.NeedVisible || !item.IsDonationMsg)
                    {
                        if (item.TeamDonationRequestItem != null)
                        {
                            DonationRequestItems.Push(item.TeamDonationRequestItem);
                            item.TeamDonationRequestItem.Visible = false;
                            item.TeamDonationRequestItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsChatMsg)
                    {
                        if (item.ChatTextMsgItem != null)
                        {
                            MsgItems.Push(item.ChatTextMsgItem);
                            item.ChatTextMsgItem.Visible = false;
                            item.ChatTextMsgItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsBattleDetailMsg)
                    {
                        if (item.BattleDetailMsgItem != null)
                        {
                            BattleDetailMsgItems.Push(item.BattleDetailMsgItem);
                            item.BattleDetailMsgItem.Visible = false;
                            item.BattleDetailMsgItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsShareMsg)
                    {
                        if (item.SharePlaneMsgItem != null)
                        {
                            SharePlaneMsgItems.Push(item.SharePlaneMsgItem);
                            item.SharePlaneMsgItem.Visible = false;
                            item.SharePlaneMsgItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsEmojiMsg)
                    {
                        if (item.EmojiMsgItem != null)
                        {
                            EmojiMsgItems.Push(item.EmojiMsgItem);
                            item.EmojiMsgItem.Visible = false;
                            item.EmojiMsgItem = null;
                        }
                    }
                }
                else
                {
                    if (item.ChatTextMsgItem == null)
                    {
                        item.ChatTextMsgItem = GetMsgItem(MsgItems, MsgItemPrefab);
                    }

                    // The chat widget also receives the row height and the same log callback.
                    item.ChatTextMsgItem.SetUp(item.TextMessage, item.Height, () => PrepareLogInfoForDebugItems(item));
                    if (!item.NeedVisible || !item.IsDonationMsg)
                    {
                        if (item.TeamDonationRequestItem != null)
                        {
                            DonationRequestItems.Push(item.TeamDonationRequestItem);
                            item.TeamDonationRequestItem.Visible = false;
                            item.TeamDonationRequestItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsChatMsg)
                    {
                        if (item.ChatTextMsgItem != null)
                        {
                            MsgItems.Push(item.ChatTextMsgItem);
                            item.ChatTextMsgItem.Visible = false;
                            item.ChatTextMsgItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsBattleDetailMsg)
                    {
                        if (item.BattleDetailMsgItem != null)
                        {
                            BattleDetailMsgItems.Push(item.BattleDetailMsgItem);
                            item.BattleDetailMsgItem.Visible = false;
                            item.BattleDetailMsgItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsShareMsg)
                    {
                        if (item.SharePlaneMsgItem != null)
                        {
                            SharePlaneMsgItems.Push(item.SharePlaneMsgItem);
                            item.SharePlaneMsgItem.Visible = false;
                            item.SharePlaneMsgItem = null;
                        }
                    }

                    if (!item.NeedVisible || !item.IsEmojiMsg)
                    {
                        if (item.EmojiMsgItem != null)
                        {
                            EmojiMsgItems.Push(item.EmojiMsgItem);
                            item.EmojiMsgItem.Visible = false;
                            item.EmojiMsgItem = null;
                        }
                    }
                }
            }
            else
            {
                // Row is outside the padded range: its donation, chat, battle detail, share and
                // emoji widgets go back to their pools hidden, and the row keeps none of them.
                if (item.TeamDonationRequestItem != null)
                {
                    DonationRequestItems.Push(item.TeamDonationRequestItem);
                    item.TeamDonationRequestItem.Visible = false;
                    item.TeamDonationRequestItem = null;
                }

                if (item.ChatTextMsgItem != null)
                {
                    MsgItems.Push(item.ChatTextMsgItem);
                    item.ChatTextMsgItem.Visible = false;
                    item.ChatTextMsgItem = null;
                }

                if (item.BattleDetailMsgItem != null)
                {
                    BattleDetailMsgItems.Push(item.BattleDetailMsgItem);
                    item.BattleDetailMsgItem.Visible = false;
                    item.BattleDetailMsgItem = null;
                }

                if (item.SharePlaneMsgItem != null)
                {
                    SharePlaneMsgItems.Push(item.SharePlaneMsgItem);
                    item.SharePlaneMsgItem.Visible = false;
                    item.SharePlaneMsgItem = null;
                }

                if (item.EmojiMsgItem != null)
                {
                    EmojiMsgItems.Push(item.EmojiMsgItem);
                    item.EmojiMsgItem.Visible = false;
                    item.EmojiMsgItem = null;
                }
            }
        }

        /// <summary>
        /// Walks only the active rows, the first Length entries of FakeChatItems.
        /// </summary>
        private void UpdateMsgs()
        {
            for (var i = 0; i < Length; i++)
            {
                var item = FakeChatItems[i];
                UpdateMsg(item);
            }
        }

        /// <summary>
        /// Builds one log line for each row from up to 10 before to 10 after the given one, bounded
        /// by the list's size; Index 3 in a list of 40 covers rows 0 through 13.
        /// </summary>
        private string PrepareLogInfoForDebugItems(FakeChatItem item)
        {
            var sb = new StringBuilder();
            var start = Mathf.Max(0, item.Index - 10);
            var end = Mathf.Min(FakeChatItems.Count, item.Index + 11);

            for (var i = start; i < end; i++)
            {
                var fakeChatItem = FakeChatItems[i];
                if (fakeChatItem != null)
                {
                    var textMessage = fakeChatItem.TextMessage;
                    var nickName = textMessage.GetMessageContent("SenderAlias", (string)null);
                    // ServerTimestamp is divided by 1000 to give seconds before the time-zone
                    // conversion.
                    var dateTime = fakeChatItem.TextMessage.GetMessageContent("ServerTimestamp", 0L) / 1000d;
                    var dateTimeAtZone = TimeUtil.GetDateTimeAtZone(dateTime, TimeManager.PRCZoneOffsetSeconds);
                    var dateTimeStr = TimeUtil.ToStringExt(dateTimeAtZone);
                    var userId = textMessage.GetMessageContent("SenderId", 0);
                    var content = textMessage.GetMessageContent<string>("TextContent");
                    // Emoji rows get "Emoji" prefixed to their text content.
                    if(fakeChatItem.IsEmojiMsg) content = $"Emoji{content}";
                    sb.AppendLine($"{dateTimeStr} {nickName}({userId}): {content}");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Zeroes the MsgId of each active row's chat widget, then reruns UpdateMsg over the active
        /// rows.
        /// </summary>
        public void ResetItems()
        {
            for (var index = 0; index < Length; index++)
            {
                var item = FakeChatItems[index];
                if (item.ChatTextMsgItem != null) item.ChatTextMsgItem.MsgId = 0;
            }

            UpdateMsgs();
        }

        /// <summary>
        /// Sets Visible to false on every widget currently in the chat and donation pools.
        /// </summary>
        private void OnEnable()
        {
            foreach (var item in MsgItems)
            {
                item.Visible = false;
            }

            foreach (var item in DonationRequestItems)
            {
                item.Visible = false;
            }
        }

        /// <summary>
        /// Both corner sets pass through transform.InverseTransformPoint, so viewport and content
        /// bounds share the rows' coordinate space. A null ViewPortRectTrans leaves the viewport
        /// corners as last computed.
        /// </summary>
        private void UpdateCorners()
        {
            if (ViewPortRectTrans != null)
            {
                ViewPortRectTrans.GetWorldCorners(_viewWorldCorners);

                for (var i = 0; i < _viewWorldCorners.Length; i++)
                {
                    _viewCornersInContent[i] = transform.InverseTransformPoint(_viewWorldCorners[i]);
                }
            }

            if (ContentRect != null)
            {
                ContentRect.GetWorldCorners(_contnetWorldCorners);
                for (var i = 0; i < _contnetWorldCorners.Length; i++)
                {
                    _cornersInContent[i] = transform.InverseTransformPoint(_contnetWorldCorners[i]);
                }
            }
        }

        /// <summary>
        /// Unity sets hasChanged when the transform moves, such as when the content scrolls.
        /// Clearing it afterwards stops the corner and widget pass from running again until the
        /// next move.
        /// </summary>
        void Update()
        {
            if (transform.hasChanged)
            {
                UpdateCorners();
                UpdateMsgs();
                transform.hasChanged = false;
            }

            // Widgets are placed every frame, so any widget still parked at the left is moved onto
            // its row here.
            for (var i = 0; i < Length; i++)
            {
                var item = FakeChatItems[i];
                if (item.AttachedTrans != null)
                {
                    item.AttachedTrans.localPosition = item.Position;
                }
            }
        }

        /// <summary>
        /// Viewport whose corners bound the visibility checks; UpdateCorners skips it when null.
        /// </summary>
        public RectTransform ViewPortRectTrans;

        [ShowInInspector(AttributeColor.Orange)]
        public bool LastItemVisibleInView
        {
            // True for an empty list, otherwise whether the last active row overlaps the viewport.
            get { return Length == 0 || FakeChatItems[Length - 1].VisibleInViewPort; }
        }

        /// <summary>
        /// Row records kept across Init and reused by index; only the first Length count as active.
        /// </summary>
        public List<FakeChatItem> FakeChatItems = new List<FakeChatItem>();
        /// <summary>
        /// Its top and bottom pad the content above the first row and below the last.
        /// </summary>
        public RectOffset RectOffset;
        public int Length;

        /// <summary>
        /// Starts a new layout: later AddFakeItem calls place rows from the top again, reusing the
        /// existing FakeChatItem objects.
        /// </summary>
        public void Init()
        {
            Length = 0;
        }

        /// <summary>
        /// Returns the existing row at i, or appends a new row when i is at or past the list's end.
        /// </summary>
        FakeChatItem GetFakeItem(int i)
        {
            if (FakeChatItems.Count > i)
            {
                return FakeChatItems[i];
            }

            var fakeChatItem = new FakeChatItem(this);
            FakeChatItems.Add(fakeChatItem);
            return fakeChatItem;
        }

        /// <summary>
        /// The new row's top is RectOffset.top plus each active row's height and Space. Example:
        /// top padding 10, Space 15 and rows of 100 and 50 give 190, so a new 80-high row is
        /// centered at y -230. With bottom padding 10, the content becomes 280 high. Length becomes
        /// i + 1, and only rows below that count in the next call's sum.
        /// </summary>
        public void AddFakeItem(int i, float height, IDictionary<string, object> textMessage, bool isFriendMsg = false)
        {
            var fakeChatItem = GetFakeItem(i);
            float top = RectOffset.top;

            for (var i1 = 0; i1 < Length; i1++)
            {
                top += FakeChatItems[i1].Height;
                top += Space;
            }

            fakeChatItem.SetUp(new Vector2(0, -(top + height / 2)), height, i, textMessage, isFriendMsg);
            top += height + RectOffset.bottom;
            Length = i + 1;

            // Content height is set to the running total, so the scroll range covers every active
            // row plus the padding.
            ContentRect.sizeDelta = new Vector2(ContentRect.sizeDelta.x, top);
            // The widget is placed now rather than left parked 5000 units to the left until the
            // next Update.
            UpdateMsg(fakeChatItem);
            if (fakeChatItem.AttachedTrans != null)
            {
                fakeChatItem.AttachedTrans.localPosition = fakeChatItem.Position;
            }
        }

        /// <summary>
        /// Same layout steps as the message overload, for a group entry built from a DisplayGroup.
        /// </summary>
        public void AddFakeItem(int i, float height, DisplayGroup displayGroup)
        {
            var fakeChatItem = GetFakeItem(i);
            float top = RectOffset.top;

            for (var i1 = 0; i1 < Length; i1++)
            {
                top += FakeChatItems[i1].Height;
                top += Space;
            }

            fakeChatItem.SetUp(new Vector2(0, -(top + height / 2)), height, i, displayGroup);
            top += height + RectOffset.bottom;
            Length = i + 1;

            ContentRect.sizeDelta = new Vector2(ContentRect.sizeDelta.x, top);
            UpdateMsg(fakeChatItem);
            if (fakeChatItem.AttachedTrans != null)
            {
                fakeChatItem.AttachedTrans.localPosition = fakeChatItem.Position;
            }
        }


        /// <summary>
        /// Adds a row with a fixed height for each known "_type" value and returns true; a missing
        /// "_type" or an unlisted value adds nothing and returns false. Types 1 and 2 pass
        /// isFriendMsg as true only on the friend page.
        /// </summary>
        public bool TryAddCustomItem(int index, IDictionary<string, object> msg, SocialPage.SocialSubPageTyp socialType)
        {
            if (!msg.ContainsKey("_type"))
                return false;
            switch (DataUtil.TryGetInt(msg, "_type", 0))
            {
                case 0:
                case 4:
                    AddFakeItem(index, 280, msg);
                    break;
                case 1:
                    AddFakeItem(index, 180, msg, socialType == SocialPage.SocialSubPageTyp.FriendPage);
                    break;
                case 2:
                    AddFakeItem(index, 200, msg, socialType == SocialPage.SocialSubPageTyp.FriendPage);
                    break;
                case 3:
                    AddFakeItem(index, 222, msg);
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Hides and returns every widget of each row from index to the end of FakeChatItems, group
        /// widgets included. The row objects and Length are left as they are.
        /// </summary>
        public void RemoveRedundantItem(int index)
        {
            for (; index < FakeChatItems.Count; index++)
            {
                var fakeChatItem = FakeChatItems[index];
                if (fakeChatItem.ChatTextMsgItem != null)
                {
                    MsgItems.Push(fakeChatItem.ChatTextMsgItem);
                    fakeChatItem.ChatTextMsgItem.Visible = false;
                    fakeChatItem.ChatTextMsgItem = null;
                }

                if (fakeChatItem.TeamDonationRequestItem != null)
                {
                    DonationRequestItems.Push(fakeChatItem.TeamDonationRequestItem);
                    fakeChatItem.TeamDonationRequestItem.Visible = false;
                    fakeChatItem.TeamDonationRequestItem = null;
                }

                if (fakeChatItem.GroupMsgItem != null)
                {
                    GroupMsgItems.Push(fakeChatItem.GroupMsgItem);
                    fakeChatItem.GroupMsgItem.Visible = false;
                    fakeChatItem.GroupMsgItem = null;
                }

                if (fakeChatItem.BattleDetailMsgItem != null)
                {
                    BattleDetailMsgItems.Push(fakeChatItem.BattleDetailMsgItem);
                    fakeChatItem.BattleDetailMsgItem.Visible = false;
                    fakeChatItem.BattleDetailMsgItem = null;
                }

                if (fakeChatItem.SharePlaneMsgItem != null)
                {
                    SharePlaneMsgItems.Push(fakeChatItem.SharePlaneMsgItem);
                    fakeChatItem.SharePlaneMsgItem.Visible = false;
                    fakeChatItem.SharePlaneMsgItem = null;
                }

                if (fakeChatItem.EmojiMsgItem != null)
                {
                    EmojiMsgItems.Push(fakeChatItem.EmojiMsgItem);
                    fakeChatItem.EmojiMsgItem.Visible = false;
                    fakeChatItem.EmojiMsgItem = null;
                }
            }
        }
    }
}
