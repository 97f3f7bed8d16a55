/*
 * Lists the player's friends for a daily gold exchange and lets the player send or receive gold,
 * either per friend or for all at once. PopPage_FriendGold builds one MyFriendItem per friend-list
 * entry in InitPage, reusing items by index and trimming the extras, then shows today's received
 * gold against the cap. InitPage runs on bring-in, whenever the "FriendMyListUpdate" message
 * fires, and from a once-a-second check when an item's online status has changed. The listener and
 * the repeating call are removed on dismiss. The batch taps read CanSend and CanReceive from the
 * items, so those flags are only as fresh as the last InitPage.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using Dravinix;


namespace VelviVo
{
    /// <summary>
    /// One friend row. Its bound values are all computed in SetUpItem from a PlayerFriendInfo and
    /// the friend-system profile.
    /// </summary>
    public class MyFriendItem : ItemContext, IOnlineState
    {
        private readonly Property<int> _privateLevelProperty = new IntProperty();
        private readonly Property<string> _privateUserAliasProperty = new Property<string>();
        private readonly Property<int> _privateVSPointProperty = new IntProperty();
        private readonly Property<string> _privateSeasonIconProperty = new Property<string>();
        private readonly Property<int> _privateIsOnlineProperty = new IntProperty();
        private readonly Property<bool> _privateCanReceiveProperty = new BoolProperty();
        private readonly Property<bool> _privateCanSendProperty = new BoolProperty();
        private readonly Property<bool> _privateIsSingularProperty = new BoolProperty();
        private readonly Property<Vector2> _privateItemSizeProperty = new Vector2Property();
        private readonly Property<bool> _privateHasGiftGoldProperty = new BoolProperty();

        public int Level
        {
            get { return _privateLevelProperty.GetValue(); }
            set { _privateLevelProperty.SetValue(value, false); }
        }
        public string UserAlias
        {
            get { return _privateUserAliasProperty.GetValue(); }
            set { _privateUserAliasProperty.SetValue(value, false); }
        }
        public int VSPoint
        {
            get { return _privateVSPointProperty.GetValue(); }
            set { _privateVSPointProperty.SetValue(value, false); }
        }
        public string SeasonIcon
        {
            get { return _privateSeasonIconProperty.GetValue(); }
            set { _privateSeasonIconProperty.SetValue(value, false); }
        }
        public int IsOnline
        {
            get { return _privateIsOnlineProperty.GetValue(); }
            set { _privateIsOnlineProperty.SetValue(value, false); }
        }
        public bool CanReceive
        {
            get { return _privateCanReceiveProperty.GetValue(); }
            set { _privateCanReceiveProperty.SetValue(value, false); }
        }
        public bool CanSend
        {
            get { return _privateCanSendProperty.GetValue(); }
            set { _privateCanSendProperty.SetValue(value, false); }
        }
        public bool IsSingular
        {
            get { return _privateIsSingularProperty.GetValue(); }
            set { _privateIsSingularProperty.SetValue(value, false); }
        }
        public Vector2 ItemSize
        {
            get { return _privateItemSizeProperty.GetValue(); }
            set { _privateItemSizeProperty.SetValue(value, false); }
        }
        public bool HasGiftGold
        {
            get { return _privateHasGiftGoldProperty.GetValue(); }
            set { _privateHasGiftGoldProperty.SetValue(value, false); }
        }

        public int teamId;
        

        /// <summary>
        /// Reads CanReceive as set by the last SetUpItem. The success tip appears only from the
        /// AcceptGoldFromFriend callback, while the else branch shows the already-received tip
        /// without making a request.
        /// </summary>
        public void OnTapReceive()
        {
            if (CanReceive)
            {
                ProfileMgr.FriendSysProfile.AcceptGoldFromFriend(PlayerId, () =>
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("ReceiveGoldTip",UserAlias), Color.white);
                });
                
            }
            else
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("GoldReceived", Color.white);
            }
            
        }
        /// <summary>
        /// Sends only when CanSend was true at the last SetUpItem. The tip is shown from the
        /// OnRequestSuccess handler, so nothing appears here unless the request succeeds.
        /// </summary>
        public void OnTapSend()
        {
            if (CanSend)
            {
                ProfileMgr.FriendSysProfile.GiveGoldToFriend(PlayerId).OnRequestSuccess(t =>
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("SendGoldTip", UserAlias), Color.white);
                });
            }
            else
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("AlreadySendToFriendToday", Color.white);
            }

        }

        public int PlayerId { get; set; }

        public void SetUpItem(PlayerFriendInfo info)
        {
            PlayerId = info.id;
            teamId = info.TeamId;
            
            // Level comes from the experience config. Both the rank sprite and VSPoint come from
            // info.Medal through the rank config.
            Level = CfgDataCollection.GetExpCfgData().GetLevel(info.Exp);
            UserAlias = info.UserAlias;
            SeasonIcon = CfgDataCollection.GetRankEtcCfgData().GetRank(info.Medal).GetRankSprite();
            VSPoint = CfgDataCollection.GetRankEtcCfgData().GetMedal(info.Medal);
            IsOnline = Dravinix.Realtime.OnlineStateMgr.GetOnlineIntState(info.id);
            // Sending is allowed only when the give-gold state for this player is exactly 0.
            CanSend = ProfileMgr.FriendSysProfile.GetGiveGoldInfo(PlayerId) == 0; //1:已经赠送过或者没有收到(删除邮件)
            int acceptGoldState = ProfileMgr.FriendSysProfile.GetAcceptGoldInfo(PlayerId);
            CanReceive = acceptGoldState == 1;//0:没以收到， 1：已收到
            // Needs a nonzero accept state and today's accepted count below MaxAcceptNum. Once the
            // count reaches the cap, this is false even when gold is waiting.
            HasGiftGold = acceptGoldState > 0 && ProfileMgr.FriendSysProfile.GetAcceptGoldNum() < FriendSysProfile.MaxAcceptNum; //接受过礼物 且没到上限
        }

    }



    public class PopPage_FriendGold : AbstractPage
    {
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly Property<string> _privateTodayReceiveProperty = new Property<string>();
        private readonly Property<string> _privateReceiveNumProperty = new Property<string>();
        private readonly Collection<MyFriendItem> _privateItemList = new Collection<MyFriendItem>();
        private readonly Property<bool> _privateHasFriendProperty = new BoolProperty();

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }
        public string TodayReceive
        {
            get { return _privateTodayReceiveProperty.GetValue(); }
            set { _privateTodayReceiveProperty.SetValue(value, false); }
        }
        public string ReceiveNum
        {
            get { return _privateReceiveNumProperty.GetValue(); }
            set { _privateReceiveNumProperty.SetValue(value, false); }
        }
        public Collection<MyFriendItem> ItemList
        {
            get { return _privateItemList; }
        }
        public ScrollRect scrollRect;
        public bool HasFriend
        {
            get { return _privateHasFriendProperty.GetValue(); }
            set { _privateHasFriendProperty.SetValue(value, false); }
        }

        public override void OnCreate()
        {
        }
        public override void OnBringIn()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("SendGold"));
            InitPage();

            // InitPage is registered as a method group and removed the same way in OnDismiss, so
            // both calls refer to this instance's InitPage.
            Messenger.AddListener("FriendMyListUpdate", InitPage);
            // RefreshPerSec starts immediately and repeats every second until CancelInvoke runs in
            // OnDismiss.
            InvokeRepeating("RefreshPerSec", 0, 1);

            if (scrollRect != null)
            {
                // A normalized vertical position of 1 scrolls the list to its top on each
                // bring-in.
                scrollRect.verticalNormalizedPosition = 1f;
            }
                
        }
        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("FriendMyListUpdate", InitPage);
            // With no arguments, CancelInvoke stops every pending Invoke on this component,
            // including RefreshPerSec.
            CancelInvoke();
        }

        private void RefreshPerSec()
        {
            // The list is rebuilt only when ItemList reports an online-status change, not on every
            // tick.
            if (ItemList.HasAnyOnlineStatusChanged())
            {
                InitPage();
            }
        }

        private void InitPage()
        {


            var list = ProfileMgr.FriendSysProfile.GetFriendList();
            int count = list.Count;

            HasFriend = count > 0;

            if (HasFriend)
            {
                for (var i = 0; i < count; i++) //列表为0会有空引用，于是处理成组件隐藏
                {
                    var playerInfo = list[i];
                    var item = UIBindingHelper.GetItem(i, ItemList);
                    item.SetUpItem(playerInfo);
                    // Even indices (0, 2, 4, ...) are marked singular, which gives alternating
                    // rows.
                    item.IsSingular = i % 2 == 0;
                }
            }

            int goldAmount = FriendSysProfile.AcceptOnceGoldAmount;
            TodayReceive = LanguageManager.GetAddColonValue("TodayReceived", AppendPos.Back);
            // Both numbers are counts multiplied by AcceptOnceGoldAmount. For example, 3 accepts
            // with an amount of 100 and a cap of 10 show "300/1000".
            ReceiveNum = $"{ProfileMgr.FriendSysProfile.GetAcceptGoldNum() * goldAmount}" + "/" + $"{FriendSysProfile.MaxAcceptNum * goldAmount}";

            // Drops items beyond the current friend count, so an empty friend list leaves no stale
            // rows.
            PageHepler.RemoveMoreoutItem(count, ItemList);
        }

        /// <summary>
        /// Sends in one batch to every item whose CanSend is true. If there are none, a tip is
        /// shown and no request is made.
        /// </summary>
        public void OnTapSend()
        {
            List<int> list = GetCanSendPlayerIds();
            if (list.Count <= 0)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("NoFriendToSend", Color.white);
                return;
            }

            ProfileMgr.FriendSysProfile.GiveGoldToFriendBatch(list).OnRequestSuccess(t =>
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("GoldSentSuccessfully"), Color.white);
            });

        }

        /// <summary>
        /// After InitPage's trim, ItemList.Count equals the friend count, so each index maps to a
        /// current friend.
        /// </summary>
        List<int> GetCanSendPlayerIds()
        {
            var playerIds = new List<int>();

            int count = ItemList.Count;
            for (int i = 0; i < count; i++)
            {
                var item = UIBindingHelper.GetItem(i, ItemList);
                if (item.CanSend)
                {
                    playerIds.Add(item.PlayerId);
                }
            }


            return playerIds;
        }

        public void OnTapReceive()
        {
            List<int> list = GetCanAcceptPlayerIds();
            if (list.Count <= 0)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("NoGoldToReceive", Color.white);
                return;
            }

            // Unlike OnTapSend, no success tip is attached to this batch request.
            ProfileMgr.FriendSysProfile.AcceptGoldFromFriendBatch(list);

        }

        /// <summary>
        /// Collects receivable friends in list order but stops once today's count would reach
        /// MaxAcceptNum. With a cap of 10 and 8 already accepted, only the first two receivable
        /// friends are included.
        /// </summary>
        List<int> GetCanAcceptPlayerIds()
        {
            var playerIds = new List<int>();
            int max = FriendSysProfile.MaxAcceptNum;
            int cur = ProfileMgr.FriendSysProfile.GetAcceptGoldNum();
            int count = ItemList.Count;


            for (int i = 0; i < count; i++)
            {
                var item = UIBindingHelper.GetItem(i, ItemList);
                if (item.CanReceive && cur < max)
                {
                    playerIds.Add(item.PlayerId);
                    cur += 1;
                }
            }

            return playerIds;
        }
    }

}
