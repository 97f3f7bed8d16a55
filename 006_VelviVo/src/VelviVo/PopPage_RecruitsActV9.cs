using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class RecruitsActLeftBtn : ItemContext
    {
        private readonly Property<string> _privateBtnNameProperty = new Property<string>();
        public string BtnName 
        { 
            get { return _privateBtnNameProperty.GetValue(); } 
            set { _privateBtnNameProperty.SetValue(value, false); } 
        }

        private readonly Property<string> _privateSubNameProperty = new Property<string>();
        public string SubName 
        { 
            get { return _privateSubNameProperty.GetValue(); } 
            set { _privateSubNameProperty.SetValue(value, false); } 
        }

        private readonly Property<bool> _privateLockVisibleProperty = new Property<bool>();
        public bool LockVisible 
        { 
            get { return _privateLockVisibleProperty.GetValue(); } 
            set { _privateLockVisibleProperty.SetValue(value, false); } 
        }

        private readonly Property<string> _privateBtnIconProperty = new Property<string>();
        public string BtnIcon 
        { 
            get { return _privateBtnIconProperty.GetValue(); } 
            set { _privateBtnIconProperty.SetValue(value, false); } 
        }

        private readonly Property<int> _privateMarkKeyProperty = new Property<int>();
        public int MarkKey 
        { 
            get { return _privateMarkKeyProperty.GetValue(); } 
            set { _privateMarkKeyProperty.SetValue(value, false); } 
        }
    }

    public class RecruitsActRankInfoItem : ItemContext
    {
        private readonly Property<string> _privateRankStrProperty = new Property<string>();
        public string RankStr 
        { 
            get { return _privateRankStrProperty.GetValue(); } 
            set { _privateRankStrProperty.SetValue(value, false); } 
        }

        private readonly Property<string> _privateRankSpriteProperty = new Property<string>();
        public string RankSprite 
        { 
            get { return _privateRankSpriteProperty.GetValue(); } 
            set { _privateRankSpriteProperty.SetValue(value, false); } 
        }

        private readonly BoolProperty _privateIsMyRankProperty = new BoolProperty();
        public bool IsMyRank { get => _privateIsMyRankProperty.GetValue(); set => _privateIsMyRankProperty.SetValue(value, false); }

        private readonly Collection<RecruitsActRankSubReward> _privateRwdList = new Collection<RecruitsActRankSubReward>();
        public Collection<RecruitsActRankSubReward> RwdList => _privateRwdList;
    }

    public class RecruitsActRankSubReward : ActivityRewardModel
    {
        private readonly Property<bool> _privateIsAvatarProperty = new Property<bool>();
        public bool IsAvatar 
        { 
            get { return _privateIsAvatarProperty.GetValue(); } 
            set { _privateIsAvatarProperty.SetValue(value, false); } 
        }

        private readonly Property<Vector3> _privateIconScaleProperty = new Property<Vector3>();
        public Vector3 IconScale 
        { 
            get { return _privateIconScaleProperty.GetValue(); } 
            set { _privateIconScaleProperty.SetValue(value, false); } 
        }
    }

    public class PopPage_RecruitsAct : AbstractPage
    {
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        public string Title 
        { 
            get { return _privateTitleProperty.GetValue(); } 
            set { _privateTitleProperty.SetValue(value, false); } 
        }

        private readonly Property<string> _privateTitleIconProperty = new Property<string>();
        public string TitleIcon 
        { 
            get { return _privateTitleIconProperty.GetValue(); } 
            set { _privateTitleIconProperty.SetValue(value, false); } 
        }

        private readonly Property<bool> _privateIsChineseProperty = new Property<bool>();
        public bool IsChinese 
        { 
            get { return _privateIsChineseProperty.GetValue(); } 
            set { _privateIsChineseProperty.SetValue(value, false); } 
        }

        private readonly Property<string> _privateLeftTimeProperty = new Property<string>();
        public string LeftTime 
        { 
            get { return _privateLeftTimeProperty.GetValue(); } 
            set { _privateLeftTimeProperty.SetValue(value, false); } 
        }

        private readonly Property<int> _privateTopBtnIdxProperty = new Property<int>();
        public int TopBtnIdx 
        { 
            get { return _privateTopBtnIdxProperty.GetValue(); } 
            set { _privateTopBtnIdxProperty.SetValue(value, false); } 
        }

        private readonly Property<string> _privateMyRankProperty = new Property<string>();
        public string MyRank 
        { 
            get { return _privateMyRankProperty.GetValue(); } 
            set { _privateMyRankProperty.SetValue(value, false); } 
        }

        private readonly BoolProperty _privateRankChangedRemindProperty = new BoolProperty();
        public bool RankChangedRemind { get => _privateRankChangedRemindProperty.GetValue(); set => _privateRankChangedRemindProperty.SetValue(value, false); }

        private readonly Property<string> _privateRankInfoProperty = new Property<string>();
        public string RankInfo 
        { 
            get { return _privateRankInfoProperty.GetValue(); } 
            set { _privateRankInfoProperty.SetValue(value, false); } 
        }

        private readonly Property<string> _privateSettleTimeProperty = new Property<string>();
        public string SettleTime 
        { 
            get { return _privateSettleTimeProperty.GetValue(); } 
            set { _privateSettleTimeProperty.SetValue(value, false); } 
        }

        private readonly Property<bool> _privateIsCurOpenProperty = new Property<bool>();
        public bool IsCurOpen 
        { 
            get { return _privateIsCurOpenProperty.GetValue(); } 
            set { _privateIsCurOpenProperty.SetValue(value, false); } 
        }

        private readonly Property<int> _privateMarkKeyProperty = new Property<int>();
        public int MarkKey 
        { 
            get { return _privateMarkKeyProperty.GetValue(); } 
            set { _privateMarkKeyProperty.SetValue(value, false); } 
        }

        private readonly Property<string> _privateSubTitleProperty = new Property<string>();
        public string SubTitle 
        { 
            get { return _privateSubTitleProperty.GetValue(); } 
            set { _privateSubTitleProperty.SetValue(value, false); } 
        }

        private readonly Collection<RecruitsActRankInfoItem> _privateRankInfoList = new Collection<RecruitsActRankInfoItem>();
        public Collection<RecruitsActRankInfoItem> RankInfoList => _privateRankInfoList;

        private readonly Collection<PilotAcademyItem> _privateItemList = new Collection<PilotAcademyItem>();
        public Collection<PilotAcademyItem> ItemList => _privateItemList;

        private readonly Collection<RecruitsActLeftBtn> _privateLeftBtnList = new Collection<RecruitsActLeftBtn>();
        public Collection<RecruitsActLeftBtn> LeftBtnList => _privateLeftBtnList;

        public ScrollRect RankRect;
        public ScrollRect TaskRect;
        public static List<int> myRankList = new List<int>();
        public static Dictionary<string, object> myInfoDic = new Dictionary<string, object>();

        RecruitsActCfgData bean;
        RecruitsActLeftBtn lastSelectBtn;
        public static string[] subTitleKeys = new string[]{ "LevelRanking", "BestPlaneRanking", "BattleKingRanking", "DrGhostRanking", "AceHangarRanking"};
        int actIdx;
        int curIdx;

        float _lastMyInfoFetchTime = -10000f;
        private bool _myDataIsFetching = false;
        private const float LeaderboardFetchInterval = 20.0f;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            Title = LocalizeUtils.ToTitleUpper($"{LanguageManager.GetValue("RookieRivalry")}");
            IsChinese = LanguageManager.IsChineseSimplified();
            TitleIcon = $"RookieRivalry_Title_{(IsChinese ? "CH" : "EN")}";
            bean = CfgDataCollection.GetRecruitsActCfgData();
            actIdx = bean.GetActivePeriodId(ProfileMgr.RecruitsActProfile.CreateAt);
            actIdx = actIdx == 0 ? 6 : actIdx;
            InitMyInfo();
            InitLeftBtn();
            LeftBtnList.OnItemSelect += ClickLeftBtn;
            ItemList.OnItemSelect += ClickTaskItem;
            Messenger.AddListener("UserProfileUpdate", RefreshInfo);
            if (Param.ContainsKey("subIndex"))
            {
                ClickLeftBtn(LeftBtnList.GetItem(Param.TryPopGet<int>("subIndex")));
            }
            else
            {
                ClickLeftBtn(LeftBtnList.GetItem(curIdx > 0 ? curIdx - 1 : Mathf.Clamp(actIdx - 1, 0, 4)));
            }
            UpdateMarkCnt();
            InvokeRepeating("LeftTimeTip", 0, 1);
            UGUIMapController.IgnoreFinger(true);
        }

        void LeftTimeTip()
        {
            double leftTime = bean.GetPeriodLeftTime(4, true, ProfileMgr.RecruitsActProfile.CreateAt);
            if (leftTime < 0)
            {
                LeftTime = LanguageManager.GetValue("ActivityEnds");
                CancelInvoke("LeftTimeTip");
                return;
            }
            LeftTime = LanguageManager.GetValue("RookieRivalryEndsIn", TimeFormatter.FormatTime(leftTime));
            CombineInfo();
        }

        void RefreshInfo()
        {
            UpdateMarkCnt();
            RefreshPage();
        }

        void CombineInfo()
        {
            bool isCompleted = curIdx == actIdx;
            double leftTime = bean.GetPeriodLeftTime(curIdx - 1, isCompleted, ProfileMgr.RecruitsActProfile.CreateAt);
            SettleTime = leftTime > 0 ? LanguageManager.GetValue("SettleTime", $"{TimeFormatter.FormatTimeByColor(leftTime, color:"#FFCD66")}") : LanguageManager.GetValue("RankingEventOver");
        }
        void InitMyInfo()
        {
            if (!CanFetch()) return;
            _myDataIsFetching = true;
            Client.Request("OALogic:GetMyRank").OnRequestSuccess(t =>
            {
                if (t.ContainsKey("myInfo"))
                {
                    var ls = t["myInfo"] as List<object>;
                    if (ls != null)
                    {
                        myRankList.Clear();
                        for (int i = 0; i < ls.Count; i++)
                        {
                            var cur = ls[i] as Dictionary<string, object>;
                            if (cur != null) myRankList.Add(cur.TryGetInt("sRank"));
                            else myRankList.Add(0);
                        }
                    }
                }
                if (t.ContainsKey("recruits"))
                {
                    myInfoDic = t.TryGetDictionary("recruits");
                    SetMyInfo();
                }
                _myDataIsFetching = false;
                SetMyRankHighlight();
            });
        }
        void SetMyRankHighlight()
        {
            if (_myDataIsFetching) return;
            var myRank = GetMyRank();
            for (int i = 0; i < RankInfoList.Count; i++)
            {
                if (i < 3) RankInfoList.GetItem(i).IsMyRank = i == myRank - 1;
                else RankInfoList.GetItem(i).IsMyRank = myRank > bean.rankList[i - 1] && myRank <= bean.rankList[i];
            }
            CheckRankChanged(myRank);
        }
        int GetMyRank()
        {
            var myRank = 0;
            if (curIdx > 0 && curIdx <= myRankList.Count) myRank = myRankList[curIdx - 1];
            return myRank;
        }
        void SetMyInfo()
        {
            if (curIdx > 0 && curIdx <= myRankList.Count)
            {
                MyRank = LanguageManager.GetAddColonValue("MyRanking", AppendPos.InsteadOfValue) 
                    + $"<color=#FFCD66>" + (myRankList[curIdx - 1] == 0 ? LanguageManager.GetValue("NotListed") : LanguageManager.GetValue("RankNumber", myRankList[curIdx - 1])) + "</color>";
                switch (curIdx)
                {
                    case 1:
                        RankInfo = LanguageManager.GetValue("LevelNumber", $"<color=#FFCD66>" + CfgDataCollection.GetExpCfgData().GetLevel(myInfoDic.TryGetInt("Exp", 0)) + "</color>");
                        break;
                    case 2:
                        RankInfo = LanguageManager.GetValue("BestPlaneRatingNumber", $"<color=#FFCD66>" + myInfoDic.TryGetInt("PlaneScore", 0) + "</color>");
                        break;
                    case 3:
                        RankInfo = LanguageManager.GetValue("MedalNumber", $"<color=#FFCD66>" + myInfoDic.TryGetInt("Medal", 0) + "</color>");
                        break;
                    case 4:
                        RankInfo = LanguageManager.GetValue("DrGhostWavesNumber",
                            $"<color=#FFCD66>" + myInfoDic.TryGetInt("Wave", 0) + "</color>",
                            $"<color=#FFCD66>" + TimeFormatter.FormatTime(myInfoDic.TryGetInt("CostTime", 0)) + "</color>");
                        break;
                    case 5:
                        RankInfo = LanguageManager.GetValue("AceHangerRatingNumber", $"<color=#FFCD66>" + myInfoDic.TryGetInt("TopScore", 0) + "</color>");
                        break;
                }
                CombineInfo();
            }
        }

        bool CanFetch()
        {
            var curTime = Time.realtimeSinceStartup;
            if (curTime - _lastMyInfoFetchTime < LeaderboardFetchInterval) return false;
            _lastMyInfoFetchTime = curTime;
            return true;
        }
        public override void OnDismiss(bool destroyed)
        {
            UGUIMapController.IgnoreFinger(false);
            LeftBtnList.OnItemSelect -= ClickLeftBtn;
            ItemList.OnItemSelect -= ClickTaskItem;
            Messenger.RemoveListener("UserProfileUpdate", RefreshInfo);
            CancelInvoke("LeftTimeTip");
        }


        void InitLeftBtn()
        {
            for (int i = 0; i < LocalizeUtils.recruitsKeys.Length; i++)
            {
                var cur = UIBindingHelper.GetItem<RecruitsActLeftBtn>(i, LeftBtnList);
                cur.BtnName = LanguageManager.GetValue("OneDay", i * 2 + 1);
                cur.SubName = LanguageManager.GetValue($"RRMisson_{LocalizeUtils.recruitsKeys[i]}");
                cur.LockVisible = (i + 1) > actIdx;
                cur.BtnIcon = "DeActive_Button_Left_Pop";
            }
        }

        void UpdateMarkCnt()
        {
            for (int i = 0; i < LocalizeUtils.recruitsKeys.Length; i++)
            {
                var cur = LeftBtnList.GetItem(i);
                cur.MarkKey = cur.LockVisible ? 0 : ProfileMgr.RecruitsActProfile.GetCanReceiveRwdNum(i + 1);
            }
            MarkKey = lastSelectBtn?.MarkKey ?? 0;
        }
        public void ClickLeftBtn(ItemContext context)
        {
            if (context is RecruitsActLeftBtn btn)
            {
                if (lastSelectBtn != null) lastSelectBtn.BtnIcon = "DeActive_Button_Left_Pop";
                lastSelectBtn = btn;
                curIdx = lastSelectBtn.PositionIndex + 1;
                lastSelectBtn.BtnIcon = "Active_Button_Left_Pop";
                IsCurOpen = !lastSelectBtn.LockVisible;
                MarkKey = lastSelectBtn.MarkKey;
                SubTitle = LanguageManager.GetValue(subTitleKeys[btn.PositionIndex]);
                OnTapTopBtn(new object[] { Param.TryPopGet<int>("tabIndex") });
                SetMyInfo();
            }
            LeftBtnList.SelectedItem = null;
        }

        public void OnTapTopBtn(object[] param)
        {
            if (param.Length > 0)
            {
                TopBtnIdx = (int)param[0];
                NewbieTaskUtils.HideRecruitActGuide();
            }
            RefreshPage();
        }

        void RefreshPage()
        {
            if (TopBtnIdx == 0) InitRankRewardInfo();
            else InitTaskInfo();
        }

        public void OnTapRankBtn()
        {
            ProfileMgr.LocalUserProfile.SetRookieRivalryRank(curIdx, GetMyRank(), false);
            Hide();
            PageMgr.ShowPopPage("PopPage_RecruitsRank", PageParam.Hash("id", curIdx));
        }

        private void InitRankRewardInfo()
        {
            int myRank = GetMyRank();
            var rankBean = bean.rankList;
            for (int i = 0; i < rankBean.Count; i++)
            {
                var cur = UIBindingHelper.GetItem<RecruitsActRankInfoItem>(i, RankInfoList);
                cur.RankStr = string.Empty;
                if (i < 3)
                {
                    cur.RankSprite = UIDataUtils.GetRankIcon(i + 1);
                    cur.IsMyRank = i == myRank - 1;
                }
                else
                {
                    cur.RankStr = $"{rankBean[i - 1] + 1} - {rankBean[i]}";
                    cur.IsMyRank = myRank > rankBean[i - 1] && myRank <= rankBean[i];
                }

                var rwdList = bean.GetRankRwdList(curIdx - 1, rankBean[i]);
                for (int j = 0; j < rwdList.Count; j++)
                {
                    var subItem = UIBindingHelper.GetItem<RecruitsActRankSubReward>(j, cur.RwdList);
                    subItem.rewardItem = rwdList[j];
                    subItem.Icon = UIDataUtils.GetRewardIcon(rwdList[j]);
                    subItem.IsAvatar = subItem.rewardItem.k1.StartsWith("AV");
                    subItem.Amount = $"x{rwdList[j].amount}";
                    subItem.IconScale = Vector3.one * (subItem.rewardItem.k1.StartsWith("BQ") ? 2 : 1);
                }
                PageHepler.RemoveMoreoutItem(rwdList.Count, cur.RwdList);
            }
            PageHepler.RemoveMoreoutItem(rankBean.Count, RankInfoList);
            if (RankRect != null) RankRect.verticalNormalizedPosition = 1;
            SetMyRankHighlight();
        }

        void CheckRankChanged(int myRank)
        {
            myRank = myRank <= 0 ? -1 : myRank;
            RankChangedRemind = ProfileMgr.LocalUserProfile.GetRookieRivalryRank(curIdx, false) != myRank;
            var oldRank = ProfileMgr.LocalUserProfile.GetRookieRivalryRank(curIdx, true);
            if (oldRank != myRank)
            {
                PageMgr.ShowTipPage("PopPage_RecruitActRankChanged", PageParam.Hash("oldRank", oldRank, "newRank", myRank));
                ProfileMgr.LocalUserProfile.SetRookieRivalryRank(curIdx, myRank, true);
            }
        }

        private void InitTaskInfo()
        {
            var sdd = bean.GetTaskInfo(curIdx);
            int firstUnReceivedIndex = -1;

            for (int i = 0; i < sdd.Count; i++)
            {
                var cur = sdd[i];
                var target = cur.Item1;
                var rwdlist = cur.Item2;
                var item = UIBindingHelper.GetItem<PilotAcademyItem>(i, ItemList);
                item.Des = LanguageManager.GetValue($"RRMisson_{curIdx}", target);
                var curValue = ProfileMgr.RecruitsActProfile.GetTaskCompleteAmt(curIdx);
                curValue = Mathf.Min(curValue, target);
                item.TextColor = Color.white;
                item.ProgressNum = curValue * 1f / target;
                item.ProgressStr = $"{curValue}/{target}";
                item.SetUpRwdList(rwdlist);
                item.state = curIdx > actIdx ? RewardTaskState.NotReached :
                            ProfileMgr.RecruitsActProfile.CheckTaskReceived(curIdx, i) ? RewardTaskState.Received :
                            curValue >= target ? RewardTaskState.CanGet : curIdx < actIdx ? RewardTaskState.Expired : RewardTaskState.Uncomplete;
                switch (item.state)
                {
                    case RewardTaskState.CanGet:
                        item.BtnText = LanguageManager.GetValue("Receive");
                        item.BtnIcon = "H_BTN_Orange_S";
                        if (firstUnReceivedIndex == -1)
                        {
                            firstUnReceivedIndex = i;
                        }
                        break;
                    case RewardTaskState.Received:
                        item.BtnText = LanguageManager.GetValue("Received");
                        item.BtnIcon = "Icon_Box_2";
                        break;
                    case RewardTaskState.Uncomplete:
                        item.BtnText = LanguageManager.GetValue("Uncompleted");
                        item.BtnIcon = "H_BTN_Blue_S";
                        break;
                    case RewardTaskState.NotReached:
                        item.BtnText = LanguageManager.GetValue("NotOpen");
                        item.BtnIcon = "H_BTN_Gray_S";
                        break;
                    default:
                        item.BtnText = LanguageManager.GetValue("Unfinished");
                        item.BtnIcon = "H_BTN_Gray_S";
                        break;
                }
            }
            PageHepler.RemoveMoreoutItem(sdd.Count, ItemList);

            if (TaskRect != null)
            {
                StartCoroutine(ScrollMove(Mathf.Max(0, firstUnReceivedIndex)));
            }
        }

        IEnumerator ScrollMove(int index)
        {
            yield return Yielders.EndOfFrame;
            TaskRect.Move2TargetPosition(TaskRect.content.GetChild(index).GetComponent<RectTransform>(), 0.5f);
        }

        public void ClickTaskItem(ItemContext context)
        {
            if (context is PilotAcademyItem item)
            {
                if (item.state == RewardTaskState.CanGet)
                {
                    ProfileMgr.RecruitsActProfile.ReceiveTask(curIdx, item.PositionIndex).OnRequestSuccess(t =>
                    {
                        PageHepler.Workflow_ShowRewardBalance(CfgDataCollection.GetRecruitsActCfgData().GetTaskInfo(curIdx)[item.PositionIndex].Item2);
                        GA.GameAnalysis.GA_RecruitsAct(curIdx, bean.GetTaskInfo(curIdx)[item.PositionIndex].Item1, true);
                    });
                }
                else if (item.state == RewardTaskState.Uncomplete)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("GoalNotAcheived");
                }
                else if (item.state == RewardTaskState.NotReached)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("NotOpenedYet");
                }
                else if (item.state == RewardTaskState.Expired)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("TaskExpired");
                }
            }
            ItemList.SelectedItem = null;
        }


        protected override void OnTapClose()
        {
            curIdx = 0;
            Hide();
        }
    }
}
