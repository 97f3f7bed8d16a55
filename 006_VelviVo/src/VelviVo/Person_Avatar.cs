/*
 * Avatar picker page with six bound lists: free, recommended, VIP, flag, season manual and
 * activity avatars. OnCreate reads the avatar config and starts CreateList, which fills the lists
 * over several frames, each sorted by ord. Each bring-in subscribes to "UserProfileUpdate" and
 * refreshes owned and selected flags on the items already built. Once the lists exist, the scroll
 * view jumps to a newly obtained avatar's section. Time-limited activity avatars are rechecked
 * once a second while any of them is still owned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using YooAsset;

namespace VelviVo
{
    public class Person_Avatar : AbstractPage
    {
        private readonly UIBinding.Collection<AvatarModel> _privateFreeList = new UIBinding.Collection<AvatarModel>();
        
        public UIBinding.Collection<AvatarModel> FreeList => _privateFreeList;
        
        private readonly UIBinding.Collection<AvatarModel> _privateRecommendList = new UIBinding.Collection<AvatarModel>();
        
        public UIBinding.Collection<AvatarModel> RecommendList => _privateRecommendList;
        
        private readonly UIBinding.Collection<AvatarModel> _privateVipList = new UIBinding.Collection<AvatarModel>();
        
        public UIBinding.Collection<AvatarModel> VipList => _privateVipList;
        
        private readonly UIBinding.Collection<AvatarModel> _privateFlagList = new UIBinding.Collection<AvatarModel>();
        
        public UIBinding.Collection<AvatarModel> FlagList => _privateFlagList;
        
        public UIBinding.Collection<AvatarModel> ActList { get; } = new UIBinding.Collection<AvatarModel>();
        
        private readonly UIBinding.Collection<SeasonManualAvatarModel> _privateSMList = new UIBinding.Collection<SeasonManualAvatarModel>();

        public UIBinding.Collection<SeasonManualAvatarModel> SMList => _privateSMList;

        public ScrollRect scroll;

        /// <summary>
        /// Set only at the end of CreateList. Before that, OnBringIn skips DirectToNewAvatar,
        /// because CreateList calls it itself once the lists are filled.
        /// </summary>
        private bool isCreated = false;
        
        private Dravinix.AvatarCfgData avatarCfg;

        public override void OnCreate()
        {
            // avatarCfg must be assigned before the coroutine starts, because CreateList reads it.
            avatarCfg = Dravinix.CfgDataCollection.GetAvatarCfgData();
            StartCoroutine(CreateList());
        }

        public override void OnBringIn()
        {
            if(isCreated)
                DirectToNewAvatar();

            if (ParentPage != null)
                ((PopPage_Profile)ParentPage).BackButtonVisible = true;
            // OnDismiss removes this listener, so each show and hide adds and removes it once.
            Messenger.AddListener("UserProfileUpdate", RefreshSelect);
            RefreshSelect();
        }

        void DirectToNewAvatar()
        {
            // When there is a new avatar, OwnAvatar is copied from the UserProfile singleton into
            // the local profile. A mark refresh is then broadcast for Avatar_new and
            // PlayBtnBubble, and it does not require a listener.
            Dravinix.ProfileMgr.AvatarProfile.GetNewAvatarCnt(out string NewAvatarId, out Boolean IsNewAvatar);
            if (IsNewAvatar)
            {
                Dravinix.ProfileMgr.LocalUserProfile.OwnAvatar = Dravinix.Singleton<Dravinix.UserProfile>.Inst.OwnAvatar;
                Messenger<List<int>>.Broadcast("MSG_RefrehMarkItem", new List<int>(1) { (int)Dravinix.MenuType.Avatar_new, (int)Dravinix.MenuType.PlayBtnBubble }, MessengerMode.DONT_REQUIRE_LISTENER);
            }
            
            // With no new avatar id, the view goes to the top; in a ScrollRect a vertical
            // normalized position of 1 is the top edge.
            if (string.IsNullOrEmpty(NewAvatarId))
            {
                scroll.verticalNormalizedPosition = 1;
                return;
            }

            Dravinix.AvatarInfo avatarInfo = Dravinix.CfgDataCollection.GetAvatarCfgData().GetAvatarInfo(Convert.ToString(NewAvatarId));
            // The index passed is the avatar's type cast to int, so the target is the category
            // section and not the avatar's place in a list.
            StartCoroutine(MoveTo((int)avatarInfo.type));
        }

        /// <summary>
        /// Waits until end of frame so the scroll content has been laid out before moving.
        /// </summary>
        IEnumerator MoveTo(int index)
        {
            yield return Yielders.EndOfFrame;
            scroll.MoveTo(index, 10);
        }


        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", RefreshSelect);
            base.OnDismiss(destroyed);
        }

        /// <summary>
        /// Fills slot i of the collection from avatarList[i]. A time-limited avatar counts as owned
        /// while its remaining seconds are above 0, and only then shows the clock; other avatars
        /// use IsOwn. Selected marks the current user avatar. Only the activity list passes
        /// borderIndex 1; the rest use 0. RemoveMoreoutItem then receives cnt, the number of filled
        /// slots.
        /// </summary>
        void RefreshModel(List<Dravinix.AvatarInfo> avatarList, UIBinding.Collection<AvatarModel> collection, int borderIndex = 0)
        {
            int cnt = avatarList.Count;
            for (int i = 0;i < cnt;i++)
            {
                AvatarModel model = UIBinding.UIBindingHelper.GetItem<AvatarModel>(i, collection);
                Dravinix.AvatarInfo avatarInfo = avatarList[i];
                model.Icon = Dravinix.UIDataUtils.GetAvatarSprite(avatarInfo.id);
                model.avatarId = avatarInfo.id;
                if (Dravinix.CfgDataCollection.GetAvatarCfgData().GetAvatarInfo(model.avatarId).isTimeLimited)
                {
                    double remainSeconds = Dravinix.ProfileMgr.AvatarProfile.GetRemainSeconds(model.avatarId);
                    model.Own = remainSeconds > 0;
                    model.ShowClock = model.Own;
                }
                else
                {
                    model.Own = Dravinix.ProfileMgr.AvatarProfile.IsOwn(avatarInfo.id);
                    model.ShowClock = false;
                }
                model.Selected = model.avatarId == Dravinix.Singleton<Dravinix.UserProfile>.Inst.UserAvatar;
                model.BorderIndex = borderIndex;
            }
            PageHepler.RemoveMoreoutItem<UIBinding.Collection<AvatarModel>>(cnt, collection);
        }

        void RefreshSznMnlModel(List<Dravinix.AvatarInfo> avatarList, UIBinding.Collection<SeasonManualAvatarModel> collection)
        {
            int cnt = avatarList.Count;
            for (int i = 0; i < cnt; i++)
            {
                SeasonManualAvatarModel model = UIBinding.UIBindingHelper.GetItem<SeasonManualAvatarModel>(i, collection);
                Dravinix.AvatarInfo avatarInfo = avatarList[i];
                model.Icon = Dravinix.UIDataUtils.GetAvatarSprite(avatarInfo.id);
                model.avatarId = avatarInfo.id;
                model.Own = Dravinix.ProfileMgr.AvatarProfile.IsOwn(avatarInfo.id);
                model.Selected = model.avatarId == Dravinix.Singleton<Dravinix.UserProfile>.Inst.UserAvatar;
                // Opened compares SeasonId minus 100 with the current season id. For example,
                // SeasonId 103 is open when the current season is 3 or later.
                model.Opened = model.SeasonId - 100 <= Dravinix.ProfileMgr.SeasonManualProfile.GetSeasonId();
            }
            PageHepler.RemoveMoreoutItem<UIBinding.Collection<SeasonManualAvatarModel>>(cnt, collection);
        }


        /// <summary>
        /// Only updates items already in the collections and never rebuilds them. ActList goes last
        /// because its result decides whether the per-second timer starts. The IsInvoking check
        /// stops repeated profile updates from stacking timers.
        /// </summary>
        void RefreshSelect()
        {
            RefreshOwnState(FreeList);
            RefreshOwnState(RecommendList);
            RefreshOwnState(FlagList);
            RefreshOwnState(VipList);
            RefreshOwnSznMnlAvatar(SMList);
            bool isSeasonActivity = RefreshOwnState(ActList);
            if(isSeasonActivity && !IsInvoking("RefreshPerSec"))
            {
                InvokeRepeating("RefreshPerSec", 1, 1);
            }
        }

        /// <summary>
        /// Cancels itself once no activity avatar has time left. For example, when the last one
        /// expires, RefreshOwnState returns false.
        /// </summary>
        void RefreshPerSec()
        {
            if(false == RefreshOwnState(ActList))
            {
                CancelInvoke("RefreshPerSec");
            }
        }

        /// <summary>
        /// Returns true only if at least one time-limited avatar in the collection is still owned.
        /// It walks the items already present, so before CreateList has filled a collection it
        /// returns false.
        /// </summary>
        bool RefreshOwnState(UIBinding.Collection<AvatarModel> collection)
        {
            int cnt = collection.Count;
            bool hasTimeLimit = false;
            for (int i = 0; i < cnt; i++)
            {
                AvatarModel model = UIBinding.UIBindingHelper.GetItem<AvatarModel>(i, collection);
                if (Dravinix.CfgDataCollection.GetAvatarCfgData().GetAvatarInfo(model.avatarId).isTimeLimited)
                {
                    double remainSeconds = Dravinix.ProfileMgr.AvatarProfile.GetRemainSeconds(model.avatarId);
                    model.Own = remainSeconds > 0;

                    model.ShowClock = model.Own;
                    if (model.Own)
                        hasTimeLimit = true;
                }
                else
                {
                    model.Own = Dravinix.ProfileMgr.AvatarProfile.IsOwn(model.avatarId);
                    model.ShowClock = false;
                }
                model.Selected = model.avatarId == Dravinix.Singleton<Dravinix.UserProfile>.Inst.UserAvatar;
            }
            return hasTimeLimit;
        }

        void RefreshOwnSznMnlAvatar(UIBinding.Collection<SeasonManualAvatarModel> collection)
        {
            int cnt = collection.Count;
            for (int i = 0; i < cnt; i++)
            {
                SeasonManualAvatarModel model = UIBinding.UIBindingHelper.GetItem<SeasonManualAvatarModel>(i, collection);
                model.Own = Dravinix.ProfileMgr.AvatarProfile.IsOwn(model.avatarId);
                model.Selected = model.avatarId == Dravinix.Singleton<Dravinix.UserProfile>.Inst.UserAvatar;
                model.Opened = model.SeasonId - 100 <= Dravinix.ProfileMgr.SeasonManualProfile.GetSeasonId();
            }
        }

        /// <summary>
        /// Each yield return null spreads the work across frames, one or two lists per frame. The
        /// activity list comes last with border 1. DirectToNewAvatar and isCreated run only after
        /// every list is filled.
        /// </summary>
        IEnumerator CreateList()
        {
            List<Dravinix.AvatarInfo> freeList = avatarCfg.GetAllAvatarInfo(Dravinix.AvatarType.Free);
            List<Dravinix.AvatarInfo> recommenList = avatarCfg.GetAllAvatarInfo(Dravinix.AvatarType.Recomend);
            SortByOrd(freeList);
            SortByOrd(recommenList);
            RefreshModel(freeList, FreeList);
            RefreshModel(recommenList, RecommendList);
            yield return null;

            List<Dravinix.AvatarInfo> vipList = avatarCfg.GetAllAvatarInfo(Dravinix.AvatarType.Vip);
            SortByOrd(vipList);
            RefreshModel(vipList, VipList);
            yield return null;

            List<Dravinix.AvatarInfo> flagList = avatarCfg.GetAllAvatarInfo(Dravinix.AvatarType.Flag);
            SortByOrd(flagList);
            RefreshModel(flagList, FlagList);
            yield return null;

            List<Dravinix.AvatarInfo> sznMnlList = avatarCfg.GetAllAvatarInfo(Dravinix.AvatarType.SeasonManual);
            SortByOrd(sznMnlList);
            RefreshSznMnlModel(sznMnlList, SMList);
            yield return null;

            List<Dravinix.AvatarInfo> activityList = avatarCfg.GetAllAvatarInfo(Dravinix.AvatarType.Activity);
            SortByOrd(activityList);
            RefreshModel(activityList, ActList, 1);
            yield return null;

            DirectToNewAvatar();
            isCreated = true;
        }

        /// <summary>
        /// Sorts ascending by ord; for example, ords 5, 2, 9 become 2, 5, 9. An empty list is left
        /// untouched.
        /// </summary>
        void SortByOrd(List<Dravinix.AvatarInfo> list)
        {
            if (list.Count > 0)
            {
                list.Sort((x, y) => x.ord - y.ord);
            }
        }

        /// <summary>
        /// Hides this tab and asks the parent page to show the "Profile_Person" tab.
        /// </summary>
        public void ClickReturn()
        {
            Hide();
            ParentPage.ShowTabPage("Profile_Person");
        }
    }
}
