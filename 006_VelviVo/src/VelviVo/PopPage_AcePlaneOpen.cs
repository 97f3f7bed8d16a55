/*
 * Pop-up page for a plane's open reward, claimable after five PvP wins with that plane. OnBringIn
 * subscribes RefreshData to "UserProfileUpdate" and, when the page is opened fresh rather than
 * returned to, reads the plane code from the parameters; OnDismiss unsubscribes. RefreshData
 * derives the images, the claim flag, the win progress and the reward from the profiles and
 * config, and OnTapBar then either sends the claim request or shows a hint bubble.
 */
using System;
using UnityEngine;
using GA;
using UIBinding;

namespace VelviVo
{
    public class PopPage_AcePlaneOpen : AbstractPage
    {
        private readonly Property<string> _privateIconPlaneProperty = new Property<string>();
        public string IconPlane
        {
            get { return _privateIconPlaneProperty.GetValue(); }
            set { _privateIconPlaneProperty.SetValue(value, false); }
        }
        private readonly Property<string> _privateIconCategoryProperty = new Property<string>();
        public string IconCategory
        {
            get { return _privateIconCategoryProperty.GetValue(); }
            set { _privateIconCategoryProperty.SetValue(value, false); }
        }

        private readonly BoolProperty _privateCanReceiveProperty = new BoolProperty();
        public bool CanReceive
        {
            get { return _privateCanReceiveProperty.GetValue(); }
            set { _privateCanReceiveProperty.SetValue(value, false); }
        }
        private readonly FloatProperty _privateProgressProperty = new FloatProperty();
        public float Progress
        {
            get { return _privateProgressProperty.GetValue(); }
            set { _privateProgressProperty.SetValue(value, false); }
        }
        private readonly Property<string> _privateProgressDescProperty = new Property<string>();
        public string ProgressDesc
        {
            get { return _privateProgressDescProperty.GetValue(); }
            set { _privateProgressDescProperty.SetValue(value, false); }
        }

        private readonly Property<string> _privateIconRewardProperty = new Property<string>();
        public string IconReward
        {
            get { return _privateIconRewardProperty.GetValue(); }
            set { _privateIconRewardProperty.SetValue(value, false); }
        }
        private readonly IntProperty _privateRewardValProperty = new IntProperty();
        public int RewardVal
        {
            get { return _privateRewardValProperty.GetValue(); }
            set { _privateRewardValProperty.SetValue(value, false); }
        }

        private readonly Property<string> _privateTitleProperty = new Property<string>();
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }
        /// <summary>
        /// Plane code kept across returns to the page; it becomes an empty string when the
        /// parameter is absent.
        /// </summary>
        private string _planeCode;
        /// <summary>
        /// Reward parsed in RefreshData and read by OnTapBar and OnTapReward, so RefreshData has to
        /// run before either tap.
        /// </summary>
        private Dravinix.RewardContentItem _rewardItem;

        public override void OnCreate()
        {
            // The title does not depend on the plane, so it is set once at creation rather than on
            // every bring-in.
            Title = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("AcePlane"));
        }

        public override void OnBringIn()
        {
            // Each bring-in adds this listener and each dismissal removes it, so the two calls
            // must stay paired.
            Messenger.AddListener("UserProfileUpdate", RefreshData);
            // On a return the stored plane code and shown values are kept; only a profile update
            // event refreshes them then.
            if(!IsReturning)
            {
                _planeCode = Param.TryPopGet("planeCode", "");
                RefreshData();
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            Messenger.RemoveListener("UserProfileUpdate", RefreshData);
        }

        private void RefreshData()
        {
            IconPlane = Dravinix.UIDataUtils.GetBlueprintPlaneTexturePath(_planeCode);
            Dravinix.PlaneCategory pc = Dravinix.CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(_planeCode);
            IconCategory = Dravinix.UIDataUtils.GetBlueprintCategoryIcon(pc);

            // Claimable only when the open reward has not been received yet and the plane has at
            // least five PvP wins.
            CanReceive = !Dravinix.ProfileMgr.AcePlaneProfile.IsReceiveOpenReward(_planeCode) && 
                Dravinix.ProfileMgr.BattleRecordProfile.GetPvpPlaneWinCnt(_planeCode) >= 5;

            long planeCount = Dravinix.ProfileMgr.BattleRecordProfile.GetPvpPlaneWinCnt(_planeCode);
            // Progress is capped at 1 while the text shows the raw count: 3 wins gives 0.6 and
            // "3/5", 7 wins gives 1 and "7/5".
            Progress = Mathf.Clamp01((float)planeCount / 5);
            ProgressDesc = $"{planeCount}/5";
            

            // The open reward is a config string that RewardContentItem parses into the item that
            // is both displayed and claimed.
            string itemCode = Dravinix.CfgDataCollection.GetAcePlaneCfgData().GetConfig(_planeCode).OpenReward;
            _rewardItem = new Dravinix.RewardContentItem(itemCode);
            IconReward = Dravinix.UIDataUtils.GetCostSprite(_rewardItem.k2);
            RewardVal = _rewardItem.amount;
        }

        public void OnTapBar()
        {
            if (CanReceive)
            {
                // The reward's id and amount go through CheckExceedBeforeAdd first; the server
                // request runs only from its callback.
                PageHepler.CheckExceedBeforeAdd(_rewardItem.resId, _rewardItem.amount, () =>
                {
                    // BlockedRequest names the server method and passes the plane code; the
                    // analytics call and closing the page run only on success.
                    Client.BlockedRequest("PlaneLogic:ReceiveAcePlaneOpenReward", _planeCode).OnRequestSuccess((Dravinix.JsonRPCResult result) =>
                    {
                        GA.GameAnalysis.GA_AcePlane(_planeCode, 101);
                        OnTapClose();
                    });
                }, Dravinix.ResAddType.Receive);
            }
            else
            {
                // When the reward cannot be claimed, a general bubble shows the task text filled
                // with the same win target of 5.
                Dravinix.MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Top,
                    PageParam.Hash("msg", LanguageManager.GetValue("AcePlaneTaskDes_101", 5)));
            }
        }

        public void OnTapReward()
        {
            Dravinix.MonoSingletonAC<Dravinix.ActivityManager>.Inst.ShowOARewardBubble(_rewardItem, BubbleDirection.Top);
        }
    }
}
