/*
 * Lists achievements, with one row for each achievement tag that has an achievement in the
 * profile. Rows come from the model's collection and are reused by index. The list is rebuilt on
 * bring-in and on every profile update. After each build, the view scrolls to the first row
 * waiting for its reward to be received, but only while the page is active.
 */
using System.Collections;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class DailyTask_Achievement : AbstractPage<DailyTask_AchievementModel>
    {
        public ScrollRect scrollRect;

        #region Override Method

        public override void OnBringIn()
        {
            RefreshPage();
            Messenger.AddListener("UserProfileUpdate", OnUserProfileUpdate);
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            Messenger.RemoveListener("UserProfileUpdate", OnUserProfileUpdate);
        }

        private void OnUserProfileUpdate()
        {
            RefreshPage();
        }

        #endregion

        public override void OnCreate()
        {
        }

        void RefreshPage()
        {
            int firstCanRcv = -1;
            int index = 0;
            // The index only advances for tags with an achievement, so the rows stay contiguous
            // even when some tags are skipped.
            foreach (var item in CfgDataCollection.GetAchievementCfgData().GetAllAchievementTag())
            {
                Achievement achievement = ProfileMgr.AchievementProfile.GetAchievement(item);
                if (achievement != null)
                {
                    AchievenmentContext achievenmentContext =
                        StandardModel.AchievenmentItemList.GetOrAddItem(index);
                    int state = achievenmentContext.SetInfo(achievement);
                    if (state == (int) AchievementState.waitReceive && firstCanRcv < 0)
                    {
                        firstCanRcv = index;
                    }
                    ++index;
                }   
            }
        
            // Unity cannot start a coroutine on an inactive object, so the scroll is skipped while
            // the page is hidden.
            if (firstCanRcv >= 0 && gameObject.activeInHierarchy)
            {
                StartCoroutine(FocusTween(firstCanRcv));
            }
        }

        private IEnumerator FocusTween( int idx)
        {
            float time = 0.2f;
            yield return Yielders.GetWaitForSeconds(time);
            // The row index doubles as the child index inside the scroll content, and the scroll
            // takes one second.
            scrollRect.Move2TargetPosition(scrollRect.content.GetChild( idx ) as RectTransform, 1);
            yield return Yielders.EndOfFrame;
        }

    }

    /// <summary>
    /// Holds the page's achievement row collection, which the binding displays and RefreshPage
    /// fills by index.
    /// </summary>
    public class DailyTask_AchievementModel : AbstractModel
    {
        public DailyTask_AchievementModel(AbstractPage basePage) : base(basePage)
        {
        }
        public Collection<AchievenmentContext> AchievenmentItemList
        {
            get { return _privateAchievenmentItemList; }
        }

        private readonly Collection<AchievenmentContext> _privateAchievenmentItemList = new Collection<AchievenmentContext>();
    }
}
