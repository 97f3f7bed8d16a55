/*
 * Equipment popup with Create, Install and Repository tabs, shown inside PopPage_Alteration when
 * that is its parent. On bring-in it picks the tab from the "subIndex" and "tabIndex" params,
 * refreshes the material rows and subscribes to two messages that refresh them again. OnDismiss
 * removes those listeners and broadcasts that the install tab is no longer active. The content
 * starts transparent and fades in after three frames, and this delay is re-armed on dismiss while
 * total display time stays under two seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PopPage_EquipmentPage : AbstractPage<PopPage_EquipmentPageModel>
    {
        private CanvasGroup _canvasGroup;
        /// <summary>
        /// Row i of PartsItemList always holds allParts[i], because RefreshOwnParts fills rows by
        /// position with GetOrAddItem(i).
        /// </summary>
        private readonly string[] allParts = new string[]
        {"A1", "A2", "A3", "B1", "B2", "B3", "C1", "C2", "C3", "D1", "D2", "D3", "AX"};

        private float enterPageTime;
        /// <summary>
        /// Display time is summed over all visits and never reset, so after two seconds in total
        /// the fade-in delay stops.
        /// </summary>
        private float pageTotalDisplayTime = 0;

        private PopPage_Alteration alterationPage;

        public override void OnBringIn()
        {
            if (ParentPage is PopPage_Alteration alteration)
            {
                alterationPage = alteration;
                alterationPage.StandardModel.CorrectSubPageBtnState(3);
            }
            TapPage();
            RefreshAct();
            // The same delegates are removed in OnDismiss, so each bring-in needs a matching
            // dismiss to keep the subscriptions paired.
            Messenger.AddListener(Messegers.ReclaimEquipmentSuccess, RefreshAct);
            Messenger.AddListener(Messegers.UserProfileUpdate, RefreshOwnParts);
            // Alpha is below 1 on the first show and after a visit that left the total display
            // time under two seconds.
            if (_canvasGroup.alpha < 1) {
                StartCoroutine(DisplayContentAfterFrameRateSmooth());
            }
            
            enterPageTime = Time.time;

            // 发奖励
            if (!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.GetEquipment) && ProfileMgr.EquipProfile.IsStorageFull(0))
            {
                ProfileMgr.TutorialProfile.SkipTutorialStage(TutorialStage.GetEquipment);
                List<RewardContentItem> reward = new List<RewardContentItem>();
                reward.Add(new RewardContentItem("LJ", "A1", 12, ""));
                PageHepler.Workflow_ShowRewardBalance(reward);
            }
        }

        public override void OnDismiss(bool destroyed) {
            Messenger.RemoveListener(Messegers.ReclaimEquipmentSuccess, RefreshAct);
            Messenger.RemoveListener(Messegers.UserProfileUpdate, RefreshOwnParts);
            Messenger<bool>.Broadcast(Messegers.MSG_InEquipInstallPage, false);
            // Example: visits of 0.8 s and then 1.5 s give totals of 0.8 and 2.3, so alpha is
            // reset to 0 after the first visit but stays at 1 after the second.
            pageTotalDisplayTime += Time.time - enterPageTime;
            if (pageTotalDisplayTime < 2)
            {
                _canvasGroup.alpha = 0;
            }
        }

        private void RefreshAct()
        {
            StandardModel.RecyclingBoxStatus = false;
            RefreshOwnParts();
        }

        /// <summary>
        /// The content stays hidden for three end-of-frame waits after bring-in before it becomes
        /// visible.
        /// </summary>
        private IEnumerator DisplayContentAfterFrameRateSmooth() {
            // 防止加载以及上一页面消失瞬间掉帧
            for (int i = 0; i < 3; i++)
                yield return Yielders.EndOfFrame;
            _canvasGroup.alpha = 1;
        }

        public override void OnRefresh()
        {
            // OnBringIn already calls TapPage, so a refresh only re-applies the tab after bring-in
            // has finished.
            if (IsFinishedBringIn) {
                TapPage();
            }
        }

        private void TapPage()
        {
            // Index defaults to 1, which maps to "Equipment_Create" in TapPageName; the install
            // flag is true only for Index 2.
            StandardModel.Index = Param.TryPopGet("subIndex", 1);
            Messenger<bool>.Broadcast(Messegers.MSG_InEquipInstallPage, StandardModel.Index == 2);
            if (alterationPage != null) 
                alterationPage.StandardModel.ControlCameraClose(StandardModel.Index);
            // ClickButton repeats the broadcast and the camera call and also refreshes the
            // material rows, so those steps run twice on this path.
            StandardModel.ClickButton(StandardModel.Index, Param.TryPopGet("tabIndex", 0));
        }

        public override void OnCreate()
        {
            // Alpha is zeroed at creation so the first bring-in always goes through the delayed
            // fade-in.
            _canvasGroup = GetComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;
            StandardModel.Title = LanguageManager.GetValue("Lab");
            StandardModel.Button1Text = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("Create"));
            StandardModel.Button2Text = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("Install"));
            StandardModel.Button3Text = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("Repository"));
        }

        /// <summary>
        /// Each row's count comes from RawMatProfile, and its colour flag is on only while the
        /// Install tab (Index 2) is selected.
        /// </summary>
        public void RefreshOwnParts() {
            UIBinding.Collection<PartsItem> col = StandardModel.PartsItemList;
            for (int i = 0; i < allParts.Length; i++) {
                int val = ProfileMgr.RawMatProfile.GetRawMatNum(allParts[i]);
                PartsItem item = col.GetOrAddItem(i);
                item.SetUp(allParts[i], val);
                item.ColorVisible = StandardModel.Index == 2;
            }
        }
    }
}
