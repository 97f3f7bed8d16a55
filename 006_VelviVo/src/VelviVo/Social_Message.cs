/*
 * Runs the emoji panel and the throttled sending shared by the chat pages derived from this
 * abstract class. The emoji list is built on create from the basic emojis merged with the player's
 * active ones. It is rebuilt on each bring-in and on MSG_RefreshEmoji while the page is shown.
 * Picking an emoji checks its expiry and sends its ID as text through SendMsgInterval, which also
 * sends battle-detail and plane shares taken from page parameters on bring-in.
 */
using Cysharp.Threading.Tasks;
using Photon.Pun;
using System.Collections.Generic;
using System.Linq;
using UIBinding;
using Dravinix;
using Dravinix.Effect;

namespace VelviVo
{
    public abstract class Social_Message : Social_Chat
    {
        protected readonly Property<bool> _privateEmojiVisibleProperty = new Property<bool>();
        public Collection<EmojiItem> EmojiList { get; } = new Collection<EmojiItem>();

        public bool EmojiVisible
        {
            get => _privateEmojiVisibleProperty.GetValue();
            set => _privateEmojiVisibleProperty.SetValue(value);
        }
        protected readonly Property<bool> _privateEmojiBtnVisibleProperty = new Property<bool>();
        public bool EmojiBtnVisible
        {
            get => _privateEmojiBtnVisibleProperty.GetValue();
            set => _privateEmojiBtnVisibleProperty.SetValue(value);
        }
        protected bool IsEmoji;
        private void InitEmojiList()
        {
            // LINQ Union drops duplicates by default equality, so an emoji that is both basic and
            // active is listed once, with basic emojis first.
            var activeArr = ProfileMgr.EmojiProfile.GetActiveEmojiIDArr();
            var emojiList = CfgDataCollection.GetEmojiCfgData().GetBasicEmoji().Union(CfgDataCollection.GetEmojiCfgData()
                .GetEmojiByIDList(activeArr)).ToList();
            for (int i = 0; i < emojiList.Count; i++)
            {
                var item = UIBinding.UIBindingHelper.GetItem<EmojiItem>(i, EmojiList);
                item.SetUp(emojiList[i]);
            }
        }
        private void RefreshEmoji()
        {
            // Same merge as InitEmojiList, then the number of filled entries is handed to
            // RemoveMoreoutItem for the entries past the new end.
            var activeArr = ProfileMgr.EmojiProfile.GetActiveEmojiIDArr();
            var emojiList = CfgDataCollection.GetEmojiCfgData().GetBasicEmoji().Union(CfgDataCollection.GetEmojiCfgData()
                .GetEmojiByIDList(activeArr)).ToList();

            int i = 0;
            foreach (var data in emojiList)
            {
                var emojiItem = UIBinding.UIBindingHelper.GetItem<EmojiItem>(i++, EmojiList);
                emojiItem.SetUp(data);
            }
            PageHepler.RemoveMoreoutItem(i, EmojiList);
        }
        /// <summary>
        /// A Period of zero or less means the emoji never expires, so the profile is not asked; an
        /// expired timed emoji is removed from EmojiList here, leaving the caller only to react to
        /// false.
        /// </summary>
        private bool RefreshEmojiByID(EmojiItem item)
        {
            EmojiData emojiData = item.data;
            if (emojiData.Period <= 0)
            {
                return true;
            }
            var isValidity = ProfileMgr.EmojiProfile.IsValidityByID(emojiData.Id);

            if (!isValidity)
            {
                EmojiList.Remove(item);
            }
            return isValidity;

        }
        private void EmojiListOnItemSelect(ItemContext itemContext)
        {
            // A context that is not an EmojiItem also ends in the expired tip.
            if (itemContext is EmojiItem item && RefreshEmojiByID(item))
            {
                // The send is not awaited, so IsEmoji is true only while SendMsgInterval runs
                // synchronously up to its first await before the reset below.
                IsEmoji = true;
                var text = item.data.Id.ToString();
                SendMsgInterval(text, SocialShareType.None).Forget();
            }
            else
            {
                TipsMgr.Inst.Create("EmojiExpiredTip");
            }
            // Runs on every path, whether or not anything was sent.
            EmojiList.SelectedItem = null;
            IsEmoji = false;
            EmojiVisible = false;
        }

        /// <summary>
        /// Each derived page supplies this; a true result means the message went out and lets
        /// SendMsgInterval record the send time.
        /// </summary>
        [InspectorButton(InspectorDiplayMode.AlwaysEnabled, "")]
        protected abstract UniTask<bool> SendSharePlaneMsg();

        protected abstract UniTask<bool> SendBattleDetailMsg(string text);

        /// <summary>
        /// The active page is checked in the order Global, Friend, Team; with none active the
        /// interval and last time are both 0. Example: with a 5-second global interval and the last
        /// send at 100, a tap at 103 is refused (3 &gt; 5 is false), and so is one at exactly 105,
        /// since the comparison is strict.
        /// </summary>
        private async UniTask SendMsgInterval(string text, SocialShareType type = SocialShareType.None)
        {
            var isGlobalPage = PageMgr.IsPageActive(nameof(Social_Global));
            var isFriendPage = PageMgr.IsPageActive(nameof(Social_Friend));
            var isTeamPage = PageMgr.IsPageActive(nameof(Social_Team));
            var chatInterval = (isGlobalPage
                ? CfgDataCollection.GetAppCfgData().GlobalChatInterval
                : isFriendPage
                    ? CfgDataCollection.GetAppCfgData().FriendChatInterval
                    : isTeamPage
                        ? CfgDataCollection.GetAppCfgData().TeamChatInterval
                        : 0);
            var lastChatTime = (isGlobalPage
                ? _lastSendTime
                : isFriendPage
                    ? _lastFriendSendTime
                    : isTeamPage
                        ? _lastTeamSendTime
                        : 0);
            if (UnityEngine.Time.realtimeSinceStartup - lastChatTime > chatInterval)
            {
                bool isSend = false;
                // Emoji and plain text share SendMsg; any other type leaves isSend false, so no
                // time is recorded.
                switch (type)
                {
                    case SocialShareType.None:
                    case SocialShareType.Emoji:
                        {
                            isSend = await SendMsg(text, false);
                            break;
                        }
                    case SocialShareType.BattleDetail:
                        {
                            isSend = await SendBattleDetailMsg(text);
                            break;
                        }
                    case SocialShareType.Plane:
                        {
                            isSend = await SendSharePlaneMsg();
                            break;
                        }
                }
                if (isSend)
                {
                    // The three checks are independent, so every active chat page gets its time
                    // updated.
                    if (isGlobalPage)
                    {
                        _lastSendTime = UnityEngine.Time.realtimeSinceStartup;
                    }
                    if (isFriendPage)
                    {
                        _lastFriendSendTime = UnityEngine.Time.realtimeSinceStartup;
                    }
                    if (isTeamPage)
                    {
                        _lastTeamSendTime = UnityEngine.Time.realtimeSinceStartup;
                    }
                    Messenger.Broadcast("MSG_ShareInfoSuccess");
                }
            }
            else if (isGlobalPage && Dravinix.GameFuncMgr.IsWorldChatUnlock || isFriendPage || isTeamPage)
            {
                // The condition reads as (global and world chat unlocked) or friend or team, so a
                // throttled send on a locked global page shows no tip.
                TipsMgr.Inst.Create(LanguageManager.GetValue("messageTooOften"), UnityEngine.Color.red);
            }
        }

        public virtual void OnTapEmojiBtn()
        {
            // On a locked global page the panel never opens; the level lock is reported before the
            // registration-time lock, and if neither flag is false no tip appears.
            if (PageMgr.IsPageActive(nameof(Social_Global)) && !Dravinix.GameFuncMgr.IsWorldChatUnlock)
            {
                if (!Dravinix.GameFuncMgr.IsWorldChatLevelUnlock)
                {
                    TipsMgr.Inst.Create("GlobalChatUnlockTip", UnityEngine.Color.white);
                }
                else if (!Dravinix.GameFuncMgr.IsWorldChatRegisterTimeUnlock)
                {
                    TipsMgr.Inst.Create("SpeakingTimeTip", UnityEngine.Color.white);
                }
            }
            else
            {
                EmojiVisible = !EmojiVisible;
            }
        }

        public override void OnCreate()
        {
            base.OnCreate();
            InitEmojiList();
            // Subscribed once here and removed in OnDestroy.
            EmojiList.OnItemSelect += EmojiListOnItemSelect;
        }

        public override void OnBringIn()
        {
            base.OnBringIn();
            // Paired with RemoveListener in OnDismiss, so refresh broadcasts reach the page only
            // while it is shown.
            Messenger.AddListener("MSG_RefreshEmoji", RefreshEmoji);
            RefreshEmoji();
            // Battle detail sends the data parameter; the plane branch ignores the text; other
            // types send nothing.
            SocialShareType shareType = Param.TryPopGet("shareType", SocialShareType.None);
            if (shareType == SocialShareType.BattleDetail)
            {
                string text = Param.TryPopGet<string>("data");
                SendMsgInterval(text, shareType).Forget();
            }
            else if (shareType == SocialShareType.Plane)
            {
                SendMsgInterval(string.Empty, shareType).Forget();
            }
            // The emoji button shows only when NewChatFeatureOpen is exactly 1.
            EmojiBtnVisible = CfgDataCollection.GetMiscCfgData().NewChatFeatureOpen == 1;
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            Messenger.RemoveListener("MSG_RefreshEmoji", RefreshEmoji);
            EmojiVisible = false;
        }

        public override void OnDestroy()
        {
            EmojiList.OnItemSelect -= EmojiListOnItemSelect;
            base.OnDestroy();
        }
    }

    /// <summary>
    /// List entry bound to one EmojiData; SetUp sends the resolved path to Dynamic for dynamic
    /// emojis and to TexturePath for the rest.
    /// </summary>
    public class EmojiItem : ItemContext
    {
        readonly Property<string> _privateTexturePathProperty = new Property<string>();
        readonly Property<string> _privateDynamicProperty = new Property<string>();
        public string TexturePath
        {
            get => _privateTexturePathProperty.GetValue();
            set => _privateTexturePathProperty.SetValue(value);
        }
        public string Dynamic
        {
            get => _privateDynamicProperty.GetValue();
            set => _privateDynamicProperty.SetValue(value);
        }

        public EmojiData data;
        public void SetUp(EmojiData info)
        {
            data = info;
            var path = CfgDataCollection.GetEmojiCfgData().GetEmojiPathPrefix(info);
            // Only one of the two properties is set; the other keeps whatever value it held
            // before.
            if (data.IsDynamic)
            {
                Dynamic = path;
            }
            else
            {
                TexturePath = path;
            }
        }
    }
}
