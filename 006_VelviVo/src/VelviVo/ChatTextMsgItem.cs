/*
 * Presents one text chat message. SetUp fills sender, text and timestamp from the message
 * dictionary, sets the item's height, and skips all of this when the same message id is already
 * shown. Update keeps a throttled relative-time tip. Click broadcasts a request to show a chat
 * bubble for another player's message that lies within the visible range. OnTapTranslate sends the
 * text for translation into the device language and replaces Msg with the result.
 */
using System;
using System.Collections.Generic;
using CustomUI;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.Realtime;

namespace VelviVo
{
    public class ChatTextMsgItem : TextMsgItem
    {
        protected readonly Vector3Property _privateBubblePositionProperty = new Vector3Property();

        public Vector3 BubblePosition
        {
            get { return _privateBubblePositionProperty.GetValue(); }
            set { _privateBubblePositionProperty.SetValue(value); }
        }

        protected readonly Vector2Property _privateItemSizeProperty = new Vector2Property();

        public Vector2 ItemSize
        {
            get { return _privateItemSizeProperty.GetValue(); }
            set { _privateItemSizeProperty.SetValue(value); }
        }

        /// <summary>
        /// Passed as the old pivot to CalcNewAnchorPos, alongside a centre pivot, when converting
        /// the item position into a bubble anchor.
        /// </summary>
        readonly Vector2 _oldPivot = new Vector2(0f, 0.5f);
        public Vector2 bubblePosToLeftTop = new Vector2(215f, -37f);
        
        float _lastUpdateTime = 0;
        long _sentTime = 0;

        protected readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();

        public string Tip
        {
            get { return _privateTipProperty.GetValue(); }
            set { _privateTipProperty.SetValue(value); }
        }

        /// <summary>
        /// Scratch copy for sizeDelta, because Vector2 is a struct and its component cannot be
        /// assigned through the RectTransform property.
        /// </summary>
        Vector2 _sizeDelta;

        protected readonly UIBinding.BoolProperty _privateShowBtnTranslateProperty = new UIBinding.BoolProperty();

        public bool ShowBtnTranslate
        {
            get => _privateShowBtnTranslateProperty.GetValue();
            set => _privateShowBtnTranslateProperty.SetValue(value);
        }

        /// <summary>
        /// Acts only for other players' messages whose bubble y lies strictly between the view's
        /// top and bottom world bounds. The broadcast requires a listener and carries the anchor,
        /// alias, ids and the optional report data.
        /// </summary>
        public virtual void Click()
        {
            //屏幕范围
            if (PlayerId != UserProfile.Inst.PlayerId && BubblePosition.y < FakeChatItemMgr.TopWorldPointInView && BubblePosition.y > FakeChatItemMgr.BottomWorldPointInView)
            {
                var newAnchorPos = PageHepler.CalcNewAnchorPos(ItemSize, new Vector2(0.5f, 0.5f), _oldPivot, bubblePosToLeftTop);
                Messenger<Vector2, string, int, int, bool, string>.Broadcast("ShowChatBubble"
                    , newAnchorPos, Alias, PlayerId, TeamId, true, GetReportData?.Invoke(), MessengerMode.REQUIRE_LISTENER);
            }
        }

        public int PlayerId;
        public int TeamId;
        /// <summary>
        /// Filled from the message in SetUp; when true, OnTapTranslate refuses to translate.
        /// </summary>
        bool ContainFilterWord = false;

        /// <summary>
        /// A null msg still makes the item visible but keeps whatever content it had.
        /// </summary>
        public virtual void SetUp(IDictionary<string, object> msg, float height, Func<string> getReportData = null)
        {
            Visible = true;
            if(msg == null)
                return;

            long msgId = (long)msg["msgId"];
            // A repeated id returns before Init, so a Msg already replaced by a translation stays
            // in place.
            if (MsgId == msgId) // 注意：如果消息已经显示过了，就不重新赋值了。
                return;
            Init();
            PlayerId = ChatMessageExtensions.GetMessageContent<int>(msg, ChatMessageAttribute.SenderId);
            TeamId = ChatMessageExtensions.GetMessageContent<int>(msg, ChatMessageAttribute.SenderTeamId);
            MsgId = (long)msgId;
            Msg = ChatMessageExtensions.GetMessageContent<string>(msg, ChatMessageAttribute.TextContent);
            ContainFilterWord = ChatMessageExtensions.GetMessageContent<bool>(msg, ChatMessageAttribute.ContainFilterWord);
            // Clears any translation left over from the message this item showed before.
            TranslateMsg = string.Empty;
            IsMe = PlayerId == UserProfile.Inst.PlayerId;
            // The translate button shows only outside the China version, and only for other
            // players' messages.
            ShowBtnTranslate = GameConfigExtensions.IsChinaVersion() == false && IsMe == false;
            Alias = IsMe ? LanguageManager.GetValue(Constant.YOU) : ChatMessageExtensions.GetMessageContent<string>(msg, ChatMessageAttribute.SenderAlias);
            IsVip = ChatMessageExtensions.GetMessageContent<bool>(msg, ChatMessageAttribute.IsVip);
            var isAdmin = ChatMessageExtensions.GetMessageContent<bool>(msg, ChatMessageAttribute.SMT);
            _sentTime = ChatMessageExtensions.GetMessageContent<long>(msg, ChatMessageAttribute.ServerTimestamp);
            AliasType = PageHepler.GetAliasType(IsVip, isAdmin);

            // Keeps the current width and applies the caller's height, then writes the whole
            // vector back.
            _sizeDelta.x = RectTransform.sizeDelta.x;
            _sizeDelta.y = height;
            RectTransform.sizeDelta = _sizeDelta;
            
            // Stored so Click can fetch report data only when a bubble is actually requested.
            GetReportData = getReportData;
        }
 
        /// <summary>
        /// Uses the same half-second throttle and minute, hour and day tiers as the other message
        /// items. For example, 5400 s reads as 1 hour.
        /// </summary>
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

        /// <summary>
        /// An empty message hides the button without sending any request.
        /// </summary>
        public void OnTapTranslate()
        {
            if (string.IsNullOrEmpty(Msg))
            {
                ShowBtnTranslate = false;
                return;
            }
            
            // Filtered messages are never sent for translation; a tip is shown instead and the
            // button stays visible.
            if (ContainFilterWord)
            {
                TipsMgr.Inst.Create("SensitiveWordNotTranslatedTip");
            }
            else if (LinkImageText.CanTranslate(Msg))
            {
                // The target language is the SystemLanguage enum name, such as "English". Only a
                // reply containing "#translatedText" replaces Msg and hides the button. Any other
                // reply changes nothing, and text that CanTranslate rejects is ignored.
                Client.BlockedRequest("TranslateText", Msg, Application.systemLanguage.ToString())
                    .OnRequestSuccess(result =>
                    {
                        if (result.ContainsKey("#translatedText"))
                        {
                            Msg = result["#translatedText"].ToString();
                            ShowBtnTranslate = false;
                        }
                    });
            }
        }
    }
}
