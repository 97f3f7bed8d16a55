/*
 * Shows a tabbed friends page whose five tabs map, by index, to the sub-pages listed in
 * subPageName. OnBringIn opens tab 0 and starts a once-per-second badge refresh, which OnDismiss
 * cancels. Switching tabs sets SelectIndex, and the refresh reads it to decide whether the
 * my-friends tab shows the unread chat count.
 */
using Dravinix;
using Dravinix.Realtime;

namespace VelviVo
{
    public class Social_Friend : AbstractPage
    {
        /// <summary>
        /// The order matters because SelectIndex and tab taps index into this array. An index
        /// outside 0..4 throws.
        /// </summary>
        string[] subPageName = new[]
        {
            PageKey.Friend_MyFriend,
            PageKey.Friend_Apply,
            PageKey.Friend_AddFriend,
            PageKey.Friend_Match,
            PageKey.Friend_BlackList,
        };

        private readonly UIBinding.Property<string> _privateFriendMyProperty = new UIBinding.Property<string>();

        public string FriendMy
        {
            get { return _privateFriendMyProperty.GetValue(); }
            set { _privateFriendMyProperty.SetValue(value); }
        }
        

        private readonly UIBinding.Property<string> _privateFriendApplyProperty = new UIBinding.Property<string>();

        public string FriendApply
        {
            get { return _privateFriendApplyProperty.GetValue(); }
            set { _privateFriendApplyProperty.SetValue(value); }
        }

        private readonly UIBinding.Property<string> _privateFriendChatProperty = new UIBinding.Property<string>();

        public string FriendChat
        {
            get { return _privateFriendChatProperty.GetValue(); }
            set { _privateFriendChatProperty.SetValue(value); }
        }
        
        private readonly UIBinding.IntProperty _privateSelectIndexProperty = new UIBinding.IntProperty();

        public int SelectIndex
        {
            get { return _privateSelectIndexProperty.GetValue(); }
            set { _privateSelectIndexProperty.SetValue(value); }
        }


        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            OnTapBtn(new object[]{0});
            InvokeRepeating(nameof(FreshRedPointPerSec), 0, 1);
        }

        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke(nameof(FreshRedPointPerSec));
        }

        public void OnTapBtn(object[] para)
        {
            // para[0] must be a boxed int, since unboxing anything else throws.
            var idx = (int) para[0];
            // Incoming share parameters are forwarded to tab 0 only once. They are copied into a
            // new PageParam, then Param is cleared, so a later tap on tab 0 opens it without them.
            if (idx == 0
                && Param.ContainsKey("shareType"))
            {
                var tempPageParam = new PageParam();
                tempPageParam.MergeStringKeys(Param);
                Param.Clear();
                OnTapBtnAddParam(idx, tempPageParam);
                return;
            }
            OnTapBtnAddParam(idx, null);
        }


        public void OnTapBtnAddParam(int idx, PageParam pageParam)
        {
            SelectIndex = idx;
            ShowTabPage(subPageName[idx], pageParam);
        }

        void FreshRedPointPerSec()
        {
            var unreadNum = IMMgr.Inst.GetUnreadMsgCount(ProfileMgr.FriendSysProfile.friendConvIds);
            // Counts collapse into a badge string: 12 gives "9+", 3 gives "3", and 0 gives an
            // empty string.
            FriendChat = unreadNum > 9 ? "9+" : unreadNum > 0 ? unreadNum.ToString() : string.Empty;
            // The my-friends tab shows no badge while it is the selected tab; on other tabs it
            // mirrors the chat count.
            FriendMy = SelectIndex == 0 ? string.Empty : FriendChat;

            var applyNum = ProfileMgr.FriendSysProfile.GetOthersApplyList().Count;
            // The same capping applies to pending applications from other players.
            FriendApply = applyNum > 9 ? "9+" : applyNum > 0 ? applyNum.ToString() : string.Empty;
        }
    }
}
