/*
 * Runs a short in-battle guide about switching controls: a dialog, then a bubble on the HUD pause
 * button, then a click pointer on the settings entry of the pause page. EnterStep starts each step
 * and CompleteStep moves on to the next. Dialog advances once the dialog is dismissed, while
 * PauseTip advances at once. The pointer's completion callback completes whatever _curStep holds,
 * which leads to Finished, a step EnterStep has no case for. Check reports whether the guide is
 * still due, based on tutorial stage ZeroC.
 */
using UnityEngine;
using VelviVo;

namespace Dravinix
{
    public class SwitchControlGuider : MonoBehaviour
    {
        /// <summary>
        /// True until stage ZeroC is marked complete.
        /// </summary>
        public static bool Check()
        {
            return !ProfileMgr.TutorialProfile.IsComplete(TutorialStage.ZeroC);
        }

        /// <summary>
        /// Separate Invoker groups let the pause-page wait, the click pointer and the bubble timer
        /// each be cancelled on their own.
        /// </summary>
        const int DelayInvokeGroup = 2101;
        const int DelayInvokeClickGuidePageGroup = 2102;
        const int BubbleInvokeGroup = 2103;

        /// <summary>
        /// The click callback reads this, so it must hold the step being shown when the pointer is
        /// clicked.
        /// </summary>
        private SwitchControlGuideStep _curStep = SwitchControlGuideStep.Dialog;

        private void Start()
        {
            EnterStep(SwitchControlGuideStep.Dialog);
        }

        /// <summary>
        /// Cancels the pending bubble hide and the pause-page wait when the object goes away.
        /// </summary>
        private void OnDestroy()
        {
            MonoSingletonAC<Invoker>.Inst.CancelInvokeEventByGroupId(DelayInvokeGroup);
            MonoSingletonAC<Invoker>.Inst.CancelInvokeEventByGroupId(BubbleInvokeGroup);
        }

        private void EnterStep(SwitchControlGuideStep step)
        {
            _curStep = step;
            switch (step)
            {
                case SwitchControlGuideStep.Dialog:
                    // The dialog's callback completes Dialog, which dismisses the dialog and only
                    // then enters PauseTip.
                    BattlefieldGuideDialog_UGUI.ShowDialog("tHint_ControlSwitch", () => { CompleteStep(step); });
                    break;
                case SwitchControlGuideStep.PauseTip:
                    {
                        const string pauseBtn = "Canvas/UIParent/BaseParent/HUDPage/TopRight/PosAdapter/Container/PauseBtn";
                        var targetObj = Tutorial_ClickItem.GetUiRectTransform(pauseBtn);

                        TutorialBubble.Show(targetObj, "tHint_ControlSwitchTip", false, BubbleDirection.Down);
                        // The bubble hides itself after 5 seconds through BubbleInvokeGroup, but
                        // the step completes right away, so SettingTip starts while the bubble is
                        // still up.
                        MonoSingletonAC<Invoker>.Inst.InvokeDelay(() =>
                        {
                            BubbleManager.Inst.HideCurrentBubble();
                        }, 5f, BubbleInvokeGroup);

                        CompleteStep(step);
                    }
                    break;
                case SwitchControlGuideStep.SettingTip:
                    const string settingPnl = "Canvas/UIParent/PopParent/PopPage_PausePage/Sprite_SettingBox/Sprite_Setting";

                    // The action goes to the Invoker together with a condition that
                    // PopPage_PausePage is active. The action hides the pause bubble and points at
                    // the settings entry after 0.2 s, with the mask hidden and not hung.
                    MonoSingletonAC<Invoker>.Inst.InvokeEventWhile(() =>
                    {
                        BubbleManager.Inst.HideCurrentBubble();

                        ShowClickGuidePageByUIPath(settingPnl, 135, 0.2f, true, false);
                    }, () => PageMgr.IsPageActive("PopPage_PausePage"), DelayInvokeGroup);
                    break;
            }
        }

        private void CompleteStep(SwitchControlGuideStep step)
        {
            switch (step)
            {
                case SwitchControlGuideStep.Dialog:
                    BattlefieldGuideDialog_UGUI.DismissDialog(() => { EnterStep(SwitchControlGuideStep.PauseTip); });
                    break;
                case SwitchControlGuideStep.PauseTip:
                    EnterStep(SwitchControlGuideStep.SettingTip);
                    break;
                case SwitchControlGuideStep.SettingTip:
                    EnterStep(SwitchControlGuideStep.Finished);
                    break;
            }
        }

        /// <summary>
        /// Same as the hangar controller's helper, but works on this guider's own click item.
        /// </summary>
        public void HideFingerTween(bool closeHotArea = true)
        {
            ClickGuiderPage.HideClickItem();
            if (closeHotArea)
            {
                PageMgr.Hide("PopPage_HotAreaMask");
            }
        }

        public void ShowClickGuidePageByUIPath(string targetUiPath, int angle, float delayTm, bool hideMask, bool hangHotAreaPage, string otherTriggerPath = null)
        {
            var page = ClickGuiderPage;
            if (page != null)
            {

                MonoSingletonAC<Invoker>.Inst.CancelInvokeEventByGroupId(DelayInvokeClickGuidePageGroup);
                page.gameObject.SetActive(false);
                // Uses the real-time delay variant. A newer call cancels one still waiting in
                // DelayInvokeClickGuidePageGroup.
                MonoSingletonAC<Invoker>.Inst.InvokeDelayRealTime(() =>
                {
                    if (hideMask)
                    {
                        PageMgr.Hide("PopPage_HotAreaMask");
                    }
                    // Ignores the step argument and completes whichever step is current when the
                    // click lands.
                    page.completeStep = _ =>
                    {
                        CompleteStep(_curStep);
                    };
                    // No TutorialStep applies here, so the enum's default value is passed.
                    var hotArea = page.RefreshHotArea(targetUiPath, angle, default(TutorialStep), hangHotAreaPage, otherTriggerPath);
                    if ((!hideMask && hotArea) || hangHotAreaPage)
                    {
                        var args = PageParam.Hash("targetRect", hotArea, "hideMask", hideMask);
                        PageMgr.ShowTipPage("PopPage_HotAreaMask", args);
                    }
                }, delayTm, DelayInvokeClickGuidePageGroup);
            }
        }

        public Tutorial_ClickItem guiderPage;

        /// <summary>
        /// Lazily instantiates its own Tutorial_ClickItem from the prefab, separate from the hangar
        /// controller's item.
        /// </summary>
        public Tutorial_ClickItem ClickGuiderPage
        {
            get
            {
                if (guiderPage == null)
                {
                    var clickItemPrefab = Loader.UIPrefabLoader("Tutorial_ClickItem");
                    guiderPage = Instantiate(clickItemPrefab).GetComponent<Tutorial_ClickItem>();
                }
                return guiderPage;
            }
        }
    }
}
