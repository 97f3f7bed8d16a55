/*
 * World chat tab built on the chat base page. SendMsg checks, in order, a channel ban, the unlock
 * rules (with a tip for the level or registration-time gate), and its own WorldChatTimeLimit
 * cooldown. It then sends either directly or, when no free message is left and the price tip is
 * enabled, only after a paid confirmation page. The message list comes from ChatRoomMsgMgr,
 * skipping blacklisted or blocked senders and caching row heights under a "Global:" key. While the
 * tab is brought in, RefreshPerSec updates the cooldown label every second and profile updates
 * refresh the free-message count; an "UpdateWorldMsg" event rebuilds the list.
 */
using Cysharp.Threading.Tasks;
using Dravinix;
using Dravinix.MiniJSON;
using Dravinix.Realtime;
using UnityEngine;
namespace VelviVo
{
    public class Social_Global : Social_Message 
    {
        /// <summary>
        /// Time of the last world send, shared by SendMsg's cooldown check and RefreshPerSec's
        /// countdown; 0 before any send.
        /// </summary>
        private float _lastMsgTime;

        private readonly UIBinding.BoolProperty _privateWorldChatUnlockProperty = new ();
        public bool WorldChatUnlock
        {
            get
            {
                return _privateWorldChatUnlockProperty.GetValue();
            }
            set
            {
                _privateWorldChatUnlockProperty.SetValue(value);
            }
        }
        
        private readonly UIBinding.Property<string> _privateCooldownProperty = new ();
        public string Cooldown
        {
            get
            {
                return _privateCooldownProperty.GetValue();
            }
            set
            {
                _privateCooldownProperty.SetValue(value);
            }
        }

        private readonly UIBinding.Property<string> _privateFreeCntProperty = new ();
        public string FreeCnt
        {
            get
            {
                return _privateFreeCntProperty.GetValue();
            }
            set
            {
                _privateFreeCntProperty.SetValue(value);
            }
        }

        public override void OnCreate()
        {
            base.OnCreate();
            Messenger<bool>.AddListener("UpdateWorldMsg", UpdateWorldMsg);
        }

        public override async UniTask<bool> SendMsg(string text, bool containFilterWorld)
        {
            if (ProfileMgr.ChatProfile.IsForbidden((int)EChatChannel.World)) 
                return false;
            
            if (!GameFuncMgr.IsWorldChatUnlock)
            {
                if (!GameFuncMgr.IsWorldChatLevelUnlock)
                {
                    TipsMgr.Inst.Create("GlobalChatUnlockTip");
                }
                else if (!GameFuncMgr.IsWorldChatRegisterTimeUnlock)
                {
                    TipsMgr.Inst.Create("SpeakingTimeTip");
                }
                return false;
            }
            
            // This is a second gate on top of the base class check with GlobalChatInterval, and
            // both must pass. Example: limit 10, last send at 100, now 105 gives 5 < 10, so the
            // send is refused.
            if (Time.realtimeSinceStartup - _lastMsgTime < CfgDataCollection.GetMiscCfgData().WorldChatTimeLimit)
            {
                TipsMgr.Inst.Create("messageTooOften", Color.red);
                return false;
            }
            
            // Captured now because SendWorldMsg may run later from the confirmation callback.
            var isEmoji = IsEmoji;

            async UniTask SendWorldMsg()
            {
                // Both timestamps are set before the request, so the countdown starts even if the
                // server rejects the message.
                _lastMsgTime = _lastSendTime = Time.realtimeSinceStartup;
                var rpcReply = await Client.BlockedRequest("ChatLogic:SendWorldMsg", Json.Serialize(MessageUtils.GetChatMsg(text, containFilterWorld, isEmoji)));
                if (rpcReply.Success)
                {
                    if(isEmoji)
                        GA.GameAnalysis.GA_Emoji(CfgDataCollection.GetEmojiCfgData().GetEmojiDataById(int.Parse(text)).Type,text);
                    ProfileMgr.NewbieTaskProfile.HandleNewbieTaskCount((int)ENewbieTaskCondType.SendManyChat);
                    OneClickDirect();
                }
                else if (rpcReply.Code == (int)ERetCode.WorldChatSpamForbid)
                {
                    TipsMgr.Inst.Create(LanguageManager.GetValue("SpeakingViolationTip", CfgDataCollection.GetMiscCfgData().WorldChatSpamForbidMinute));
                }
            }
            
            // When no free message is left and the price tip is on, the confirmation page is shown
            // and false is returned at once, with the real send done in its callback. With the tip
            // turned off, the send goes ahead directly.
            if (!ProfileMgr.ChatEtcProfile.CanSendFreeWorldMsg)
            {
                var resCost = new ResCost(CfgDataCollection.GetMiscCfgData().WorldChatCost);
                if (!ProfileMgr.LocalUserProfile.DontTipSocialGlobalPrice)
                {
                    // The callback discards the UniTask from SendWorldMsg, so its result is not
                    // observed here.
                    SocialGlobalConfirmPage.ShowPayPage("Tip", LanguageManager.GetValue("SpendDiamondSendChatConfirmMsg", resCost.CostValue), () => SendWorldMsg(), resCost);
                    return false;
                }
            }
            
            await SendWorldMsg();

            return true;
        }

        /// <summary>
        /// Uses the same ban and unlock gates as SendMsg but skips the cooldown, the cost and the
        /// timestamp update.
        /// </summary>
        protected override async UniTask<bool> SendBattleDetailMsg(string text)
        {
            if (ProfileMgr.ChatProfile.IsForbidden((int)EChatChannel.World)) 
                return false;
            
            if (!GameFuncMgr.IsWorldChatUnlock)
            {
                if (!GameFuncMgr.IsWorldChatLevelUnlock)
                {
                    TipsMgr.Inst.Create("GlobalChatUnlockTip");
                }
                else if (!GameFuncMgr.IsWorldChatRegisterTimeUnlock)
                {
                    TipsMgr.Inst.Create("SpeakingTimeTip");
                }
                return false;
            }
            var rpcReply = await Client.BlockedRequest("ChatLogic:SendWorldMsg", Json.Serialize(MessageUtils.GetBattleDetailMsg(text)));
            return rpcReply.Success;
        }
        /// <summary>
        /// Same gates as SendBattleDetailMsg; the payload is built with no arguments from
        /// MessageUtils.GetPlaneShareMsg.
        /// </summary>
        protected override async UniTask<bool> SendSharePlaneMsg()
        {
            if (ProfileMgr.ChatProfile.IsForbidden((int)EChatChannel.World)) 
                return false;

            if (!GameFuncMgr.IsWorldChatUnlock)
            {
                if (!GameFuncMgr.IsWorldChatLevelUnlock)
                {
                    TipsMgr.Inst.Create("GlobalChatUnlockTip");
                }
                else if (!GameFuncMgr.IsWorldChatRegisterTimeUnlock)
                {
                    TipsMgr.Inst.Create("SpeakingTimeTip");
                }
                return false;
            }
            
            var rpcReply = await Client.BlockedRequest("ChatLogic:SendWorldMsg", Json.Serialize(MessageUtils.GetPlaneShareMsg()));
            return rpcReply.Success;
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            Messenger<bool>.RemoveListener("UpdateWorldMsg", UpdateWorldMsg);
        }

        public override void OnBringIn()
        {
            base.OnBringIn();
            OnUserProfileUpdate();
            // Fires immediately and then every second until CancelInvoke in OnDismiss; that call
            // cancels every Invoke on this component.
            InvokeRepeating(nameof(RefreshPerSec), 0f, 1f);
            Messenger.AddListener("UserProfileUpdate",OnUserProfileUpdate);
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            CancelInvoke();
            Messenger.RemoveListener("UserProfileUpdate",OnUserProfileUpdate);
        }

        /// <summary>
        /// The flag is ignored; every update rebuilds the whole list.
        /// </summary>
        private void UpdateWorldMsg(bool isMewMsg)
        {
            UpdateMsg();
        }

        protected override void UpdateRealyMsg(ref int index)
        {
            foreach(var dataContent in MonoSingletonAC<ChatRoomMsgMgr>.Inst.Msgs)
            {
                var senderId = dataContent.GetMessageContent("SenderId", 0);
                if (ProfileMgr.FriendSysProfile.IsInBlackList(senderId)
                    || !ProfileMgr.LocalUserProfile.CanReceiveMsgFromPlayer(senderId)) continue;
                
                // A custom item takes a slot in the index but needs no measured height.
                if (FakeChatItemMgr.TryAddCustomItem(index, dataContent, SocialPage.SocialSubPageTyp.GlobalChatPage))
                {
                    ++index;
                    continue;
                }
                
                // A missing TextContent gives null, and "Global:" + null is just "Global:", so all
                // such messages share one cache entry.
                var content = dataContent.GetMessageContent("TextContent", (string)null);
                var key = "Global:" + content;
                // On a cache miss, the text is measured at the component's current width, and
                // OffsetY is added before caching. Example: a measured height of 80 with OffsetY
                // 120 stores 200. The width used is the one at first measurement, even if the
                // width changes later.
                if (!CachedMsgHeight.ContainsKey(key))
                {
                    MsgTextComponent.text = content;
                    TextInterceptionMgr.Init();
                    var nextMsgHeight = MonoSingleton<TextInterceptionMgr>.Inst.GetTextPreferredRectSize(
                        MsgTextComponent.text
                        , MsgTextComponent.rectTransform.rect.size.x, 34).y;
                    nextMsgHeight += OffsetY;
                    CachedMsgHeight.Add(key, nextMsgHeight);
                    
                    
                    FakeChatItemMgr.AddFakeItem(index, CachedMsgHeight[key], dataContent);
                    ++index;
                }
                else
                {
                    FakeChatItemMgr.AddFakeItem(index, CachedMsgHeight[key], dataContent);
                    ++index;
                }
            }
        }

        private void OnUserProfileUpdate()
        {
            // Sending is shown as available only when world chat is unlocked and no cooldown text
            // is shown.
            WorldChatUnlock = GameFuncMgr.IsWorldChatUnlock && string.IsNullOrEmpty(Cooldown);
            
            var totalFree = CfgDataCollection.GetMiscCfgData().WorldChatFreeCount;
            // Example: 5 free per day with 2 used gives the localized label followed by "3/5".
            FreeCnt = LanguageManager.GetAddColonValue("FreeAmount") + $"{totalFree - ProfileMgr.ChatEtcProfile.FreeChatCountToday}/{totalFree}";
        }

        public override void OnScrollRefresh()
        {
            
        }
      

        private void RefreshPerSec()
        {
            // Example: a 10 s limit, last send at 100, now 107.7 gives rest 2.3, shown as "3S". A
            // negative rest clears the label; exactly 0 shows "0S".
            var rest = _lastMsgTime + CfgDataCollection.GetMiscCfgData().WorldChatTimeLimit - Time.realtimeSinceStartup;
            Cooldown = rest < 0 ? "" : $"{Mathf.CeilToInt(rest)}S";
            WorldChatUnlock = GameFuncMgr.IsWorldChatUnlock && string.IsNullOrEmpty(Cooldown);
        }
    }
}
