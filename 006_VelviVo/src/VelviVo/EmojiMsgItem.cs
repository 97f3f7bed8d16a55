/*
 * Presents one emoji chat message. SetUp reads the sender and timestamp and turns the numeric text
 * content into an emoji config entry. Only when that entry's id changes does it rebuild the
 * visuals: a static emoji gets its path in Emoji, an animated one gets it in FrameAnimArgs, and
 * the other field is cleared. Update keeps a throttled relative-time tip. Click broadcasts a chat
 * bubble request for another player's message that lies within the visible range, the same way the
 * text item does.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.Realtime;

namespace VelviVo
{
    public class EmojiMsgItem : TextMsgItem
    {
        /// <summary>
        /// Raised by the Data setter when the emoji id changes, and cleared once SetUp has applied
        /// the new visuals.
        /// </summary>
        protected bool needRefresh;
        protected readonly Vector2 _oldPivot = new Vector2(0f, 0.5f);
        protected readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Property<string> _privateEmojiProperty = new UIBinding.Property<string>();
        protected readonly Vector3Property _privateBubblePositionProperty = new Vector3Property();
        protected readonly Vector2Property _privateItemSizeProperty = new Vector2Property();
        protected readonly UIBinding.Property<bool> _privateIsDynamicProperty = new UIBinding.Property<bool>();
        protected readonly UIBinding.Property<string> _privateFrameAnimArgsProperty = new UIBinding.Property<string>();
        
        public Vector2 bubblePosToLeftTop = new Vector2(215f, -37f);
        protected float _lastUpdateTime = 0;

        /// <summary>
        /// Serialized by Unity, so the value is kept and shown in the inspector.
        /// </summary>
        [SerializeField]
        protected long _sentTime = 0;

        protected EmojiData _data;
 
        protected int count;

        public int PlayerId;
        public int TeamId;

        public string Tip
        {
            get { return _privateTipProperty.GetValue(); }
            set { _privateTipProperty.SetValue(value); }
        }

        public string Emoji
        {
            get => _privateEmojiProperty.GetValue();
            set => _privateEmojiProperty.SetValue(value);
        }

        public Vector3 BubblePosition
        {
            get => _privateBubblePositionProperty.GetValue();
            set => _privateBubblePositionProperty.SetValue(value);
        }

        public Vector2 ItemSize
        {
            get => _privateItemSizeProperty.GetValue();
            set => _privateItemSizeProperty.SetValue(value);
        }

        public bool IsDynamic
        {
            get => _privateIsDynamicProperty.GetValue();
            set => _privateIsDynamicProperty.SetValue(value);
        }

        public string FrameAnimArgs
        {
            get => _privateFrameAnimArgsProperty.GetValue();
            set => _privateFrameAnimArgsProperty.SetValue(value);
        }

        public EmojiData Data
        {
            get { return _data; }
            set
            {
                // Assigning an entry with the same Id is ignored, so a reused item keeps its
                // current visuals. The first assignment, while _data is null, always flags a
                // refresh.
                if(_data != null && _data.Id == value.Id)
                    return;

                needRefresh = true;
                _data = value;
            }
        }

        public virtual void SetUp(IDictionary<string, object> msg, System.Func<string> getReportData = null)
        {
            Visible = true;
            PlayerId = ChatMessageExtensions.GetMessageContent<int>(msg, ChatMessageAttribute.SenderId);
            TeamId = ChatMessageExtensions.GetMessageContent<int>(msg, ChatMessageAttribute.SenderTeamId);
            IsMe = PlayerId == UserProfile.Inst.PlayerId;
            _sentTime = ChatMessageExtensions.GetMessageContent<long>(msg, ChatMessageAttribute.ServerTimestamp);
            Alias = IsMe ? LanguageManager.GetValue(Constant.YOU) : ChatMessageExtensions.GetMessageContent<string>(msg, ChatMessageAttribute.SenderAlias);
            var isAdmin = ChatMessageExtensions.GetMessageContent<bool>(msg, ChatMessageAttribute.SMT);
            // Uses the IsVip value already on the item; this method does not read it from the
            // message.
            AliasType = PageHepler.GetAliasType(IsVip, isAdmin);
            var textContent = ChatMessageExtensions.GetMessageContent<string>(msg, ChatMessageAttribute.TextContent);

            GetReportData = getReportData;
            // The text content holds the emoji id as a decimal string; for example, "12" selects
            // id 12. Non-numeric text makes Convert.ToInt32 throw.
            Data = CfgDataCollection.GetEmojiCfgData().GetEmojiDataById(System.Convert.ToInt32(textContent));

            if(needRefresh)
            {
                var prefix = CfgDataCollection.GetEmojiCfgData().GetEmojiPathPrefix(Data);
                // Both branches use the same prefix, so exactly one of Emoji and FrameAnimArgs
                // ends up non-empty.
                if(!Data.IsDynamic)
                {
                    FrameAnimArgs = string.Empty;
                    Emoji = prefix;
                }
                else
                {
                    Emoji = string.Empty;
                    FrameAnimArgs = prefix;
                }

                needRefresh = false;
            }
        }
        
        public virtual void Click()
        {
            //屏幕范围
            if (PlayerId != UserProfile.Inst.PlayerId && BubblePosition.y < FakeChatItemMgr.TopWorldPointInView && BubblePosition.y > FakeChatItemMgr.BottomWorldPointInView)
            {
                // Converts the item's position from the left-middle pivot to a centre pivot,
                // offset by bubblePosToLeftTop.
                var newAnchorPos = PageHepler.CalcNewAnchorPos(ItemSize, new Vector2(0.5f, 0.5f), _oldPivot, bubblePosToLeftTop);
                Messenger<Vector2, string, int, int, bool, string>.Broadcast("ShowChatBubble"
                    , newAnchorPos, Alias, PlayerId, TeamId, true, GetReportData?.Invoke(), MessengerMode.REQUIRE_LISTENER);
            }
        }

        public void Update()
        {
            if(Time.time - _lastUpdateTime <= 0.5f)
                return;

            _lastUpdateTime = Time.time;
            // 时间差（秒）
            var s = Mathf.RoundToInt((float)((TimeManager.Inst.ServerTimestamp_MS - _sentTime)/1000d));
            if(s < 60)
            {
                SetTip(LanguageManager.GetValue("JustNow"));
                return;
            }

            if(s < 3600)
            {
                SetTip(LanguageManager.GetValue("MinutesAgo", s/60));
                return;
            }

            if(s < 86400)
            {
                SetTip(LanguageManager.GetValue("HoursAgo", s/3600));
                return;
            }
            SetTip(LanguageManager.GetValue("DaysAgo", s / 86400));
        }

        protected virtual void SetTip(string time)
        {
            Tip = time;
        }
    }
}
