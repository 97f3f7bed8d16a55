/*
 * Base page for chat tabs. It takes submitted input text, applies a per-channel send cooldown
 * chosen by which chat tab page is active, strips extra newlines and blocked words, and passes the
 * result to the subclass's SendMsg. UpdateMsg rebuilds the visible list: FakeChatItemMgr is reset
 * with Init, the subclass appends rows through UpdateRealyMsg with a shared running index, and
 * rows past that index are dropped. The view then scrolls to the bottom only on first show or when
 * the newest row was already visible. CachedMsgHeight is static, so every chat page shares one
 * height cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using Button = UnityEngine.UI.Button;
using Object = System.Object;

namespace VelviVo
{
    public abstract class Social_Chat : AbstractPage
    {
        /// <summary>
        /// Keys are chosen by subclasses (for example a channel prefix plus the message text);
        /// nothing here ever removes entries, so a height measured once is reused for the life of
        /// the app.
        /// </summary>
        protected static readonly Dictionary<string, float> CachedMsgHeight = new Dictionary<string, float>();
        
        [UnityEngine.Serialization.FormerlySerializedAs("inputField")]
        public InputField InputField;

        [UnityEngine.Serialization.FormerlySerializedAs("invisibleText")]
        public Text InvisibleText;

        public ScrollRectRef ScrollRect;

        public FakeChatItemMgr FakeChatItemMgr;
        
        public Text MsgTextComponent;
        
        /// <summary>
        /// Extra height that subclasses add to each measured text height when sizing a row.
        /// </summary>
        public float OffsetY = 120;

        protected float _lastSendTime; //世界聊天消息cd
        protected float _lastFriendSendTime; //好友聊天消息cd
        protected float _lastTeamSendTime; //组队聊天消息cd

        /// <summary>
        /// Makes the very first UpdateMsg scroll to the bottom even though the list was never
        /// viewed yet.
        /// </summary>
        private bool _isFirstShown = true;
        
        /// <summary>
        /// Recomputed every frame in Update; true while the newest row is out of view, so a
        /// jump-to-latest control can be shown.
        /// </summary>
        protected readonly UIBinding.BoolProperty _privateOneClickDirectVisibleProperty = new ();
        public bool  OneClickDirectVisible
        {
            get
            {
                return _privateOneClickDirectVisibleProperty.GetValue();
            }
            set
            {
                _privateOneClickDirectVisibleProperty.SetValue(value);
            }
        }

        private SocialPage _socialPage;

        protected override void Awake()
        {
            base.Awake();
            if (ScrollRect != null)
            {
                ScrollRect.OnRefresh += OnScrollRefresh;
            }
        }
      
        public override void OnCreate()
        {
            // Null when the parent page is not a SocialPage.
            _socialPage = ParentPage as SocialPage;
            InvisibleText.enabled = false;
            if (InputField != null)
            {
                // The same config limit is passed again to InputFilter.Filter below.
                InputField.characterLimit = CfgDataCollection.GetMiscCfgData().ChatTextLimit;
                InputField.onEndEdit.AddListener(text =>
                {
                    // Empty text sends nothing and leaves all cooldown timestamps untouched.
                    if (string.IsNullOrEmpty(text)) return;
                    //检查消息CD
                    var isWordChat = PageMgr.IsPageActive(nameof(Social_Global));
                    var isFriendsChat = PageMgr.IsPageActive(nameof(Social_Friend));
                    var isTeamChat = PageMgr.IsPageActive(nameof(Social_Team));
                    
                    // The channel is taken from the first active page in the order global, friend,
                    // team. If none is active, both CD and lastTime are 0, so the check passes.
                    // Example: interval 3, last send at 10.0, now 12.5 gives 2.5, which is not
                    // greater than 3, so the send is refused.
                    var CD = isWordChat ? CfgDataCollection.GetAppCfgData().GlobalChatInterval : 
                        isFriendsChat ? CfgDataCollection.GetAppCfgData().FriendChatInterval:
                        isTeamChat ? CfgDataCollection.GetAppCfgData().TeamChatInterval : 0;
                    
                    var lastTime = isWordChat ? _lastSendTime : 
                        isFriendsChat ? _lastFriendSendTime:
                        isTeamChat ? _lastTeamSendTime : 0;

                    if (Time.realtimeSinceStartup - lastTime > CD)
                    {
                        // The timestamp is set before sending and whatever SendMsg later returns,
                        // because its UniTask is not awaited here; the field is cleared at once as
                        // well.
                        if (isWordChat) _lastSendTime = Time.realtimeSinceStartup;
                        if (isFriendsChat) _lastFriendSendTime = Time.realtimeSinceStartup;
                        if (isTeamChat) _lastTeamSendTime = Time.realtimeSinceStartup;
                        //处理换行和屏蔽字
                        string filterText = InputFilter.Filter(InputFilter.SplitNewline(text, CfgDataCollection.GetMiscCfgData().ChatTextLineLimit), out var isContainFilterWorld, CfgDataCollection.GetMiscCfgData().ChatTextLimit);
                        //发送
                        SendMsg(filterText, isContainFilterWorld);
                        InputField.text = string.Empty;
                    }
                    else if (isWordChat && GameFuncMgr.IsWorldChatUnlock || isFriendsChat || isTeamChat)
                    {
                        TipsMgr.Inst.Create(LanguageManager.GetValue("messageTooOften"), Color.red);
                    }
                });
            }
            
            UpdateMsg();
        }

        public virtual void Update()
        {
            OneClickDirectVisible = !FakeChatItemMgr.LastItemVisibleInView;
        }

        public override void OnBringIn()
        {
            FakeChatItemMgr.ResetItems();
        }

        public override void OnDestroy()
        {
            if (InputField != null)
            {
                // Removes every listener on these events, not only the one added in OnCreate.
                InputField.onEndEdit.RemoveAllListeners();
                InputField.onValueChanged.RemoveAllListeners();
            }
            

            if (ScrollRect != null)
            {
                ScrollRect.OnRefresh -= OnScrollRefresh;
                ScrollRect.onValueChanged.RemoveAllListeners();
            }
            
            base.OnDestroy();
        }
        
        public void UpdateMsg()
        {     
            // Read before Init rebuilds the items, since rebuilding can change what counts as the
            // last visible row.
            var isOnLastItemVisibleInView = _isFirstShown || FakeChatItemMgr.LastItemVisibleInView;
            _isFirstShown = false;
            FakeChatItemMgr.Init();

            var index = 0;
            // The subclass adds rows from index 0 upward and leaves index equal to the number of
            // rows added; RemoveRedundantItem then discards leftovers from the previous build.
            UpdateRealyMsg(ref index);
            FakeChatItemMgr.RemoveRedundantItem(index);
         
            
            // StartCoroutine cannot run on an inactive GameObject, so the scroll is skipped while
            // hidden.
            if (gameObject.activeInHierarchy && isOnLastItemVisibleInView)
            {
                StartCoroutine(UpdateMsg_Coroutine());
            }
        }

        private IEnumerator UpdateMsg_Coroutine()
        {
            // Waits until the end of the frame so the rebuilt rows have been laid out before the
            // scroll target is computed.
            yield return Yielders.EndOfFrame;
            // Normalized position 0 is the bottom of the list, reached over half a second.
            ScrollRect.DOVerticalNormalizedPos(0f, 0.5f);
        }

        public void OneClickDirect()
        {
            if (ScrollRect != null)
            {
                ScrollRect.DOVerticalNormalizedPos(0f, 0.5f);
            }
        }

        public abstract UniTask<bool> SendMsg(string text, bool containFilterWorld);
        public abstract void OnScrollRefresh();
        protected abstract void UpdateRealyMsg(ref int index);
    }
}
