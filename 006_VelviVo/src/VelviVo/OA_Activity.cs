/*
 * Runs the activity hub page: a scrollable list of buttons for open activities, either the daily
 * set or the newbie set, where selecting a button opens that activity's page as a tab. OnRefresh
 * reads the page parameters, refreshes stale activity data, rebuilds the list and selects an
 * activity; CheckStale then repeats the stale check every three seconds while the page is shown.
 * Each button shows a count badge built from receivable rewards, new activities and, for the rank
 * competition, an unmarked battle stage. The rank competition's daily battle index is written
 * while badges are computed and handed to that activity's page when it is selected.
 */
using System;
using System.Collections.Generic;
using UIBinding;
using Dravinix;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace VelviVo
{
    public class ActivityBtnModel : ItemContext
    {
        public ActivityType actType;
        public ReturnActivityType rtType;
        public int actId;

        private readonly Property<string> _privateTitleProperty = new Property<string>();
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        private readonly Property<string> _privateThemeProperty = new Property<string>();
        public string Theme
        {
            get { return _privateThemeProperty.GetValue(); }
            set { _privateThemeProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateSelectedProperty = new BoolProperty();
        public bool Selected
        {
            get { return _privateSelectedProperty.GetValue(); }
            set { _privateSelectedProperty.SetValue(value); }
        }

        private readonly Property<string> _privateMarkCntProperty = new Property<string>();
        public string MarkCnt
        {
            get { return _privateMarkCntProperty.GetValue(); }
            set { _privateMarkCntProperty.SetValue(value); }
        }
    }

    public class OA_Activity : AbstractPage
    {
        public ScrollRect btnScrollRect;

        private readonly Collection<ActivityBtnModel> _privateBtnList = new Collection<ActivityBtnModel>();
        public Collection<ActivityBtnModel> BtnList
        {
            get { return _privateBtnList; }
        }

        /// <summary>
        /// Holds the highlighted button so its Selected flag can be cleared and so a blocked
        /// selection can be put back.
        /// </summary>
        private ActivityBtnModel _lastSelectedItem;
        private ActivityType _lastActType = ActivityType.Overview;
        /// <summary>
        /// Last seen day as yyyy-MM-dd from trusted client time; IsSwitchToNewDay compares the
        /// current day against it.
        /// </summary>
        private string _today;

        private OAType oaType = OAType.Daily;
        private int subIndex = 0;
        /// <summary>
        /// Button count after the last Refresh. It starts at 0, so the first non-empty list also
        /// requests a profile update.
        /// </summary>
        private int oldCnt;

        /// <summary>
        /// Filled by RefreshModelMark through an out parameter and copied to the rank competition
        /// page when that activity is selected.
        /// </summary>
        private int RankCompetitionActDailyBattleIndex;

        public override void OnCreate()
        {
            _today = TimeManager.Inst.ClientTrustyNowTime.ToString("yyyy-MM-dd");
        }

        public override void OnBringIn()
        {
            BtnList.OnItemSelect += BtnList_OnItemSelect;
            Messenger.AddListener("OAMarkUpdate", RefreshMark);
            OnRefresh();
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("OAMarkUpdate", RefreshMark);
            BtnList.OnItemSelect -= BtnList_OnItemSelect;
            StopAllCoroutines();
            CancelInvoke(nameof(CheckStale));
            base.OnDismiss(destroyed);
        }

        public override void OnRefresh()
        {
            // oaType keeps its current value when no parameter is given, subIndex falls back to 0,
            // and the activity to show falls back to the one shown last.
            oaType = Param.TryPopGet("oaType", oaType);
            subIndex = Param.TryPopGet("subIndex", 0);
            ActivityType actType = Param.TryPopGet("actType", _lastActType);
            TryRefreshStaleData();
            Refresh();
            ShowAct(actType);

            // Cancelling first keeps repeated OnRefresh calls from stacking several CheckStale
            // timers.
            CancelInvoke(nameof(CheckStale));
            InvokeRepeating(nameof(CheckStale), 3, 3);
        }

        private void ShowAct(ActivityType type, bool needMove = true)
        {
            // If no button matches the type, the first button is shown.
            int targetIndex = 0;
            for (int i = 0; i < BtnList.Count; ++i)
            {
                if (BtnList.GetItem(i).actType == type)
                {
                    targetIndex = i;
                    break;
                }
            }

            // The selection is cleared before the click; with an empty list the method returns
            // here, after clearing.
            BtnList.SelectedItem = null;
            if (BtnList.Count == 0)
                return;
            BtnList.GetItem(targetIndex).ClickItem();

            if (needMove)
                StartCoroutine(MoveBtnList(targetIndex));
        }

        IEnumerator MoveBtnList(int index)
        {
            yield return Yielders.EndOfFrame;
            btnScrollRect.MoveTo(index, 10, false);
        }

        private void CheckStale()
        {
            // After a data refresh the list is rebuilt and the last activity is selected again
            // without scrolling; badges are refreshed every three seconds either way.
            if (TryRefreshStaleData())
            {
                Refresh();
                ShowAct(_lastActType, false);
            }
            RefreshMark();
        }

        private bool TryRefreshStaleData()
        {
            //new day
            bool refreshed = false;
            // A day change forces a full reload and counts as refreshed; otherwise the manager
            // decides whether any data was stale.
            if (IsSwitchToNewDay())
            {
                ActivityManager.Inst.RefreshAllData();
                refreshed = true;
            }
            else
            {
                //just stale data
                refreshed = ActivityManager.Inst.TryRefreshStaleData();
            }
            return refreshed;
        }

        private bool IsSwitchToNewDay()
        {
            //new day
            string nowDay = TimeManager.Inst.ClientTrustyNowTime.ToString("yyyy-MM-dd");
            if (nowDay != _today)
            {
                // Storing the new day makes this return true only once per day change.
                _today = nowDay;
                return true;
            }
            return false;
        }


        void BtnList_OnItemSelect(ItemContext item)
        {
            Activity_NewPlaneLottery pNewPlaneLottery = PageMgr.GetExistedPage("Activity_NewPlaneLottery") as Activity_NewPlaneLottery;
            // While the lottery page exists and is animating, the previous selection is put back
            // and nothing else happens.
            if (pNewPlaneLottery?.IsInAnim ?? false)
            {
                BtnList.SelectedItem = _lastSelectedItem;
                return;
            }

            ActivityBtnModel _item = item as ActivityBtnModel;
            if (_item == null)
                return;
            if (_lastSelectedItem != null)
            {
                _lastSelectedItem.Selected = false;
            }

            _lastSelectedItem = _item;
            // Marking the activity as viewed changes its new state, so its badge is computed again
            // at once.
            ActivityManager.Inst.MarkNewActivityViewed(_item.actType, _item.actId);
            RefreshModelMark(_item);

            _item.Selected = true;
            switch (_item.actType)
            {
                case ActivityType.BattlePass1:
                case ActivityType.BattlePass2:
                case ActivityType.BattlePass3:
                    // The three battle pass types share one page and pass their enum value minus
                    // 309 as subIndex; every other type opens the page named Activity_ plus the
                    // enum name, with the subIndex from the parameters.
                    ShowTabPage("Activity_BattlePass", PageParam.Hash("subIndex", (int)_item.actType - 309));
                    break;
                default:
                    ShowTabPage("Activity_" + _item.actType.ToString(), PageParam.Hash("subIndex", subIndex));
                    break;
            }

            _lastActType = _item.actType;

            // 如果是对战赛活动记录当前活动对战赛阶段下的等级编号
            if(_item.actType == ActivityType.RankCompetition)
            {
                // The index comes from the most recent badge computation, which includes the one
                // run above for this button.
                Activity_RankCompetition pRankCompetitionPage = PageMgr.GetExistedPage("Activity_RankCompetition") as Activity_RankCompetition;
                if(pRankCompetitionPage != null)
                {
                    pRankCompetitionPage.RankCompetitionActDailyBattleIndex = RankCompetitionActDailyBattleIndex;
                }
            }
        }

        private void Refresh()
        {
            List<ActivityInfo> actList = oaType == OAType.Daily ? ActivityManager.Inst.GetAllOpenActivity() : ActivityManager.Inst.GetAllOpenNewbieActivity();

            int cnt = actList.Count;
            for (int i = 0; i < cnt; ++i)
            {
                ActivityBtnModel model = UIBindingHelper.GetItem<ActivityBtnModel>(i, BtnList);
                var curAct = actList[i];
                model.actType = curAct.type;
                model.actId = curAct.id;
                model.Title = curAct.Title;
                model.Theme = curAct.Theme;
                RefreshModelMark(model);
            }
            PageHepler.RemoveMoreoutItem(cnt, BtnList);

            // A change in the number of open activities requests a user profile update.
            if (oldCnt != BtnList.Count)
            {
                oldCnt = BtnList.Count;
                ProfileUtils.RequestUpdateUserProfile();
            }
        }

        private void RefreshMark()
        {
            for (int i = 0, iMax = BtnList.Count; i < iMax; ++i)
            {
                ActivityBtnModel model = BtnList.GetItem(i);
                RefreshModelMark(model);
            }
        }

        private void RefreshModelMark(ActivityBtnModel model)
        {
            int totalCnt = 0;
            int receiveCnt = ActivityManager.Inst.GetCanReceiveCount(model.actType);
            bool hasNew = ActivityManager.Inst.IsNewActivity(model.actType, model.actId);
            // Receivable rewards take precedence; a new activity with nothing to receive counts as
            // 1.
            totalCnt = receiveCnt > 0 ? receiveCnt : (hasNew ? 1 : 0);

            if (model.actType == ActivityType.RankCompetition)
            {
                RankCompetitionActCfgItem _cfg = CfgDataCollection.GetRankCompetitionActCfgData().GetActiveActivity();
                if (_cfg != null)
                {
                    int stageIndex;
                    // The call writes RankCompetitionActDailyBattleIndex before the other checks
                    // run. One is added only when a battle stage is active, nothing else is
                    // pending and the profile has no battle mark for that index.
                    if (_cfg.GetInBattleStageCfgItem(out stageIndex, out RankCompetitionActDailyBattleIndex) != null && totalCnt == 0 && !ProfileMgr.LocalUserProfile.GetRankCompetitionActInBattleMark(RankCompetitionActDailyBattleIndex))
                    {
                        totalCnt += 1;
                    }
                }
            }

            // Example: 0 gives an empty badge, 5 gives "5" and 12 gives "9+".
            string markCnt = totalCnt == 0 ? string.Empty : (totalCnt > 9 ? "9+" : totalCnt.ToString());
            if (model.MarkCnt != markCnt)
            {
                model.MarkCnt = markCnt;
                // The mark broadcast goes out only when the badge text changed and the mark
                // manager exists.
                if (MonoSingletonAC<UIMark.MarkMgr>.Exist())
                    Messenger<List<int>>.Broadcast("MSG_RefrehMarkItem", new List<int> { 105, 138 });
            }
        }
    }
}
