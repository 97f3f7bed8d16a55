/*
 * Drives the daily task page: a score chest, a free chest, a PVP chest and a row of common tasks.
 * Refresh runs on bring-in and on every profile update. It refreshes each widget and picks one to
 * scroll to, in priority order: the free chest when it reports something new, then the PVP chest
 * when its bonus waits to be received, then the first common task waiting to be received. A
 * one-second timer ticks the countdowns of the same widgets. The tutorial methods reuse the same
 * delayed scroll coroutine, and its completion sets IsMoveEnd.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class DailyTask_TaskCollection : AbstractPage
    {
        public Transform TutorialSteptrans1;
        public Transform TutorialSteptrans2;
        public Transform TutorialSteptrans3;
        public ScrollRect scroll;
        public UGUITask_ScoreChest scoreChest;
        public UGUITask_FreeChest freeChest;
        public UGUITask_PvpChest pvpChest;
        public UGUITask_Common[] commonTasks;

        private readonly Property<string> _privateTitleProperty = new Property<string>();

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        /// <summary>
        /// Set to true by the scroll tween's completion callback; MoveToFreeChest resets it to
        /// false before starting a new scroll.
        /// </summary>
        public bool IsMoveEnd { get; private set; } = false;

        #region Override Method

        public override void OnCreate()
        {
            Title =LanguageManager.GetValue("DailyTaskTitle");
        }

        /// <summary>
        /// The most recent focus coroutine; only MoveToFreeChest stops it before replacing it.
        /// </summary>
        private Coroutine _co = null;
        

        public override void OnBringIn()
        {
            MonoSingleton<StatusManager>.Inst.DailyTaskDelayChangeState = false;
            Refresh();
            InvokeRepeating("RefreshPerSec", 0, 1);
            Messenger.AddListener("UserProfileUpdate", Refresh);
        }

        public override void OnDismiss(bool destroyed)
        {
            // Cancels every Invoke on this component, which includes the RefreshPerSec timer.
            CancelInvoke();
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            base.OnDismiss(destroyed);
        }

        #endregion

        #region Private Method

        void Refresh() 
        {
            bool hasNewForFreeChest = false;
            bool hasItemNeedFocus = false;
            RectTransform rect = new RectTransform();
            if (scoreChest != null)
            {
                scoreChest.RefreshUIScoreChest();
            }

            if (freeChest != null)
            {
                // The free chest reports through the ref flag whether it has something new, which
                // makes it the first choice for focus.
                freeChest.RefreshUIFreeChestItemGroup(ref hasNewForFreeChest);
                if (hasNewForFreeChest)
                {
                    hasItemNeedFocus = true;
                    rect = freeChest.GetComponent<RectTransform>();
                }
            }

            if (pvpChest != null)
            {
                // When PVP is not opened, the chest is hidden and skipped for both refreshing and
                // focusing.
                if (GameFuncMgr.IsPvp1Opened())
                {
                    pvpChest.Refresh();
                    if (!hasItemNeedFocus && ProfileMgr.PvpBonusPkgProfile.GetCurrentBonusState ==
                        PvpBonusPkgState.WaitReceive)
                    {
                        hasItemNeedFocus = true;
                        rect = pvpChest.GetComponent<RectTransform>();
                    }
                }
                else
                {
                    pvpChest.gameObject.SetActive(false);
                }
            }

            // The loop is 1-based to build the keys "s1", "s2" and so on; element i-1 gets key "s"
            // + i.
            for (int i = 1; i <= commonTasks.Length; i++)
            {
                commonTasks[i - 1].Refresh("s" + i);
                if (!hasItemNeedFocus && commonTasks[i - 1].taskState == CommonTaskState.WaitReceive)
                {
                    hasItemNeedFocus = true;
                    rect = commonTasks[i - 1].GetComponent<RectTransform>();
                }
            }

            if (Param.ContainsKey("FocusIndex"))
            {
                int index = Param.TryPopGet("FocusIndex", 0);
                RectTransform rt = commonTasks[index].GetComponent<RectTransform>();
                
            }
            if (scroll != null)
            {
                if (hasItemNeedFocus)
                {
                    _co = StartCoroutine(FocusTween(rect));
                }
                else
                {
                    // With nothing to focus, the list snaps to the top (a normalized position of
                    // 1).
                    scroll.verticalNormalizedPosition = 1;
                }
            }
        }
        
        /// <summary>
        /// Waits 0.2 seconds before scrolling to ts over 0.5 seconds; IsMoveEnd becomes true when
        /// the tween completes.
        /// </summary>
        private IEnumerator FocusTween(RectTransform ts)
        {
            float time = 0.2f;
            yield return Yielders.GetWaitForSeconds(time);
            scroll.Move2TargetPosition(ts,0.5f,Vector2.zero,Ease.Linear,() => { IsMoveEnd = true; });
        }

        /// <summary>
        /// Must run only for widgets that Refresh also handles; the PVP chest ticks only while PVP
        /// is opened.
        /// </summary>
        void RefreshPerSec()
        {
            if (freeChest != null)
            {
                freeChest.RefreshPerSec();
            }

            if (pvpChest != null && GameFuncMgr.IsPvp1Opened())
            {
                pvpChest.RefreshPvpBonus();
            }
            
            for (int i = 1; i <= commonTasks.Length; i++)
            {
                commonTasks[i - 1].DoTiming();
            }
        }

        #endregion

       

        #region Tutorial Method

        /// <summary>
        /// Returns the transform for the tutorial to highlight. For the ClickPVPChest step it
        /// instead scrolls to the third common task and returns null, which requires at least three
        /// common tasks.
        /// </summary>
        public Transform PrepareForTutorial(int step)
        {
            switch (step)
            {
                case (int) TutorialTaskStage.ClickFreeChest:
                    return TutorialSteptrans1;
                case (int) TutorialTaskStage.ClickScoreChest:
                    return TutorialSteptrans2;
                case (int) TutorialTaskStage.ClickPVPChest:
                    _co = StartCoroutine(FocusTween(commonTasks[2].GetComponent<RectTransform>()));
                    return null;
                default:
                    return null;
            }
        }


        /// <summary>
        /// Stops any running focus coroutine first, so two scrolls never compete, and clears
        /// IsMoveEnd so a caller can wait for the new scroll to finish.
        /// </summary>
        public void MoveToFreeChest()
        {
            if (_co != null)
            {
                StopCoroutine(_co);
                _co = null;
            }
            IsMoveEnd = false;
            _co = StartCoroutine(FocusTween(freeChest.GetComponent<RectTransform>()));
        }

        #endregion

    }
}
