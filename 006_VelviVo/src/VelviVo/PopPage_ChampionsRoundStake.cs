using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using DG.Tweening;
using Dravinix.Realtime;
#if UNITY_EDITOR
using UnityEditor;
#endif
using Object = UnityEngine.Object;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Random = UnityEngine.Random;

namespace VelviVo
{
  public class PopPage_ChampionsRoundStake : AbstractPage
  {
        private Dravinix.ChampionsLeagueCfgItem cfgItem = null;
        private const string ChampionsCup_QuestionMark = "ChampionsCup_QuestionMark";

        public ContentSizeFitter ContentSizeFitter;
        public ScrollRect ScrollRect;

        public UIBinding.Collection<ChampionsRoundStakeItem> Eight2FourList { get { return _privateEight2FourList; } }
        private readonly UIBinding.Collection<ChampionsRoundStakeItem> _privateEight2FourList = new UIBinding.Collection<ChampionsRoundStakeItem>();

        public UIBinding.Collection<ChampionsRoundStakeItem> Four2TwoList { get { return _privateFour2TwoList; } }
        private readonly UIBinding.Collection<ChampionsRoundStakeItem> _privateFour2TwoList = new UIBinding.Collection<ChampionsRoundStakeItem>();

        public UIBinding.Collection<ChampionsRoundStakeItem> RankOneList { get { return _privateRankOneList; } }
        private readonly UIBinding.Collection<ChampionsRoundStakeItem> _privateRankOneList = new UIBinding.Collection<ChampionsRoundStakeItem>();

        public UIBinding.Collection<ChampionsRoundStakeItem> RankThirdList { get { return _privateRankThirdList; } }
        private readonly UIBinding.Collection<ChampionsRoundStakeItem> _privateRankThirdList = new UIBinding.Collection<ChampionsRoundStakeItem>();

        public string StakeTitle { get { return _privateStakeTitleProperty.GetValue(); } set { _privateStakeTitleProperty.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateStakeTitleProperty = new UIBinding.Property<string>();

        public string LeftTime { get { return _privateLeftTimeProperty.GetValue(); } set { _privateLeftTimeProperty.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();

        public int GroupIndex { get { return _privateGroupIndexProperty.GetValue(); } set { _privateGroupIndexProperty.SetValue(value); } }
        private readonly UIBinding.Property<int> _privateGroupIndexProperty = new UIBinding.Property<int>();

        public string Eight2FourLable { get { return _privateEight2FourLableProperty.GetValue(); } set { _privateEight2FourLableProperty.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateEight2FourLableProperty = new UIBinding.Property<string>();

        public string Four2TwoLabel { get { return _privateFour2TwoLabelProperty.GetValue(); } set { _privateFour2TwoLabelProperty.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateFour2TwoLabelProperty = new UIBinding.Property<string>();

        public bool TimeEnd { get { return _privateTimeEndProperty.GetValue(); } set { _privateTimeEndProperty.SetValue(value); } }
        private readonly UIBinding.Property<bool> _privateTimeEndProperty = new UIBinding.Property<bool>();

        public string TimeEndTips { get { return _privateTimeEndTipsProperty.GetValue(); } set { _privateTimeEndTipsProperty.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateTimeEndTipsProperty = new UIBinding.Property<string>();

        public string NoItemTips { get { return _privateNoItemTipsProperty.GetValue(); } set { _privateNoItemTipsProperty.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateNoItemTipsProperty = new UIBinding.Property<string>();

        public string StakeStage { get { return _privateStakeStageProperty.GetValue(); } set { _privateStakeStageProperty.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateStakeStageProperty = new UIBinding.Property<string>();
        public override void OnCreate()
        {
            StakeStage = LanguageManager.GetValue("CurrentMatchGuessTime");
        }

      public override void OnBringIn()
      {
          TimeEnd = false;
          cfgItem = Param.Get("cfgItem", (Dravinix.ChampionsLeagueCfgItem)null);
          InvokeRepeating("RefershPerSecond", 0, 1);

          Messenger.AddListener("UserProfileUpdate", Refresh);
          CLGroupMgr.OnGroupUpdateEvent += Refresh;

            if (cfgItem.IsInFinalsCompetition())
            {
                ClickButton(new object[] { 4 });
            }
            else
            {
                ClickButton(new object[] { 0 });
            }

            ProfileMgr.ChampionsLeagueProfile.SyncStakeInfos(null);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            CLGroupMgr.OnGroupUpdateEvent -= Refresh;
            CancelInvoke("RefershPerSecond");
            base.OnDismiss(destroyed);
        }

      void RefershPerSecond()
      {
          if (cfgItem.IsInFinalization())
          {
              LeftTime = LanguageManager.GetValue("NotOpen");
              return;
          }
          if (InFinalsItem())
          {
              if (cfgItem.IsInGroupCompetition() || cfgItem.IsInGroupCompetition())
              {
                  TimeEnd = false;
                  LeftTime = LanguageManager.GetValue("NotOpen");
                  return;
              }
              if (cfgItem.NowTime >= cfgItem.GetFinalsCompetitionEndBattleTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex))
              {
                  LeftTime = LanguageManager.GetValue("EventEnd");
                  if (!TimeEnd)
                      TimeEnd = true;
                  return;
              }
              DateTime now = cfgItem.NowTime;
              DateTime beginTime = cfgItem.GetFinalsCompetitionFirstBattleTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex);
              DateTime finalBeginTime = cfgItem.GetFinalsCompetitionFour2TwoBattleTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex);
              if (now < beginTime)
              {
                  LeftTime = Dravinix.TimeFormatter.FormatTimeByColor((beginTime - now).TotalSeconds, TimeFormatter.TimeUnitType.None, "#EFE7A1");
                  if (TimeEnd)
                      TimeEnd = false;
                  StakeStage = LanguageManager.GetValue("GroupAndFinalMatchGuessTime", 8, 4);
              }
              else if (now < finalBeginTime)
              {
                  LeftTime = Dravinix.TimeFormatter.FormatTimeByColor((finalBeginTime - now).TotalSeconds, TimeFormatter.TimeUnitType.None, "#EFE7A1");
                  if (TimeEnd)
                      TimeEnd = false;
                  StakeStage = LanguageManager.GetValue("GroupAndFinalMatchGuessTime", 4, 2);
              }
              else
              {
                  StakeStage = LanguageManager.GetValue("CurrentMatchGuessTime");
                  beginTime = cfgItem.GetFinalsCompetitionEndBattleTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex);
                  if (now < beginTime)
                  {
                      LeftTime = Dravinix.TimeFormatter.FormatTimeByColor((beginTime - now).TotalSeconds, TimeFormatter.TimeUnitType.None, "#EFE7A1");
                      if (TimeEnd)
                          TimeEnd = false;
                  }
                  else
                  {
                      LeftTime = LanguageManager.GetValue("EventEnd");
                      if (!TimeEnd)
                          TimeEnd = true;
                  }
              }
          }
          else
          {
              if (!cfgItem.IsInGroupCompetition())
              {
                  LeftTime = LanguageManager.GetValue("EventEnd");
                  if (!TimeEnd)
                      TimeEnd = true;
              }
              else
              {
                  DateTime now = cfgItem.NowTime;
                  DateTime beginTime = cfgItem.GetGroupCompetitionFirstBattleTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex);
                  if (now < beginTime)
                  {
                      StakeStage = LanguageManager.GetValue("GroupAndFinalMatchGuessTime", 8, 4);
                      LeftTime = Dravinix.TimeFormatter.FormatTimeByColor((beginTime - now).TotalSeconds, TimeFormatter.TimeUnitType.None, "#EFE7A1");
                      if (TimeEnd)
                          TimeEnd = false;
                  }
                  else
                  {
                      beginTime = cfgItem.GetGroupCompetitionFour2TwoBattleTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex);
                      if (now < beginTime)
                      {
                          StakeStage = LanguageManager.GetValue("GroupAndFinalMatchGuessTime", 4, 2);
                          LeftTime = Dravinix.TimeFormatter.FormatTimeByColor((beginTime - now).TotalSeconds, TimeFormatter.TimeUnitType.None, "#EFE7A1");
                          if (TimeEnd)
                              TimeEnd = false;
                      }
                      else
                      {
                          StakeStage = LanguageManager.GetValue("CurrentMatchGuessTime");
                          LeftTime = LanguageManager.GetValue("EventEnd");
                          if (!TimeEnd)
                              TimeEnd = true;
                      }
                  }
              }
          }
      }

        /// <summary>
        /// 根据当前配置刷新数据
        /// </summary>
        void Refresh()
        {
            List<CLGroup> eight2FourGroupList = null;
            List<CLGroup> four2TwoGroupList = null;
            if (GroupIndex >= 0 && GroupIndex <= 3)
            {
                eight2FourGroupList = ProfileMgr.ChampionsLeagueProfile.GetCanStakeGroups(ChampionsLeague_StageType.GroupCompetition824, (ChampionsLeague_GroupType)GroupIndex);
                four2TwoGroupList = ProfileMgr.ChampionsLeagueProfile.GetCanStakeGroups(ChampionsLeague_StageType.GroupCompetition422, (ChampionsLeague_GroupType)GroupIndex);
                TimeEndTips = LanguageManager.GetValue("GroupMatchGuessIsOver");
            }
            else
            {
                eight2FourGroupList = ProfileMgr.ChampionsLeagueProfile.GetCanStakeGroups(ChampionsLeague_StageType.Null, ChampionsLeague_GroupType.FinalsCompetition_824);
                four2TwoGroupList = ProfileMgr.ChampionsLeagueProfile.GetCanStakeGroups(ChampionsLeague_StageType.Null, ChampionsLeague_GroupType.FinalsCompetition_422);
                TimeEndTips = LanguageManager.GetValue("FinalMatchGuessIsOver");
            }
            PageHepler.RemoveMoreoutItem(0, Eight2FourList);
            PageHepler.RemoveMoreoutItem(0, Four2TwoList);
            PageHepler.RemoveMoreoutItem(0, RankOneList);
            PageHepler.RemoveMoreoutItem(0, RankThirdList);
            if (eight2FourGroupList == null || eight2FourGroupList.Count == 0)
            {
                Eight2FourLable = "";
                Four2TwoLabel = "";
                if (InFinalsItem())
                {
                    NoItemTips = LanguageManager.GetValue("FinalMatchGuessTip");
                }
                else
                {
                    NoItemTips = string.Empty;
                }
                return;
            }
            NoItemTips = "";
            bool canStake = false;
            for (int i = 0; i < eight2FourGroupList.Count; i++)
            {
                CLGroup group = eight2FourGroupList[i];
                CLGroup round01Group = group.GetGroupBattleRound01Gid();
                CLGroup round02Group = group.GetGroupBattleRound02Gid();
                ChampionsRoundStakeItem item = UIBinding.UIBindingHelper.GetItem<ChampionsRoundStakeItem>(i, Eight2FourList);

                item.Group = group;
                ChampionsLeagueStake stake = ProfileMgr.ChampionsLeagueProfile.GetChampionsLeagueStake(group.BattleId, ChampionsLeagueStakeType.Basic, 0);
                item.AttackerAvatar = group.Attacker > 0 ? UIDataUtils.GetAvatarSprite(group.AttackerAvatar) : ChampionsCup_QuestionMark;
                item.AttackerName = group.Attacker > 0 ? group.AttackerName : "";
                item.DefenderAvatar = group.Defender > 0 ? UIDataUtils.GetAvatarSprite(group.DefenderAvatar) : ChampionsCup_QuestionMark;
                item.DefenderName = group.Defender > 0 ? group.DefenderName : "";
                item.SetWinInfoAndCanStake(stake, round01Group, round02Group);
                item.SetStakeCoin(stake);
                item.SetStakeCnt();

                if (item.CanStake)
                    canStake = item.CanStake;
            }

            CLGroup championshipGroup = null;
            CLGroup thirdGroup = null;
            if (InFinalsItem())
            {
                // 冠军组
                championshipGroup = CLGroupMgr.Inst.GetChampionshipsGroup();
                if (championshipGroup != null)
                    four2TwoGroupList.Add(championshipGroup);
            }
            if (InFinalsItem())
            {
                // 季军组
                thirdGroup = CLGroupMgr.Inst.GetThirdWinnerChampionshipsGroup();
                if (thirdGroup != null)
                    four2TwoGroupList.Add(thirdGroup);
            }

            bool other = false;
            bool rankOne = false;
            bool rankThird = false;

            for (int i = 0; i < four2TwoGroupList.Count; i++)
            {
                CLGroup group = four2TwoGroupList[i];
                CLGroup round01Group = group.GetGroupBattleRound01Gid();
                CLGroup round02Group = group.GetGroupBattleRound02Gid();
                ChampionsRoundStakeItem item = null;
                if (group != championshipGroup && group != thirdGroup)
                {
                    item = UIBinding.UIBindingHelper.GetItem<ChampionsRoundStakeItem>(i, Four2TwoList);
                }
                else if (group.GroupId == ChampionsLeague_GroupType.FinalsCompetition_Championships)
                {
                    item = UIBinding.UIBindingHelper.GetItem<ChampionsRoundStakeItem>(0, RankOneList);
                }
                else if (group.GroupId == ChampionsLeague_GroupType.FinalsCompetition_ThirdMatch)
                {
                    item = UIBinding.UIBindingHelper.GetItem<ChampionsRoundStakeItem>(0, RankThirdList);
                }

                item.Group = group;
                ChampionsLeagueStake stake = ProfileMgr.ChampionsLeagueProfile.GetChampionsLeagueStake(group.BattleId, ChampionsLeagueStakeType.Basic, 0);
                if (group.Attacker > 0)
                {
                    item.AttackerName = group.AttackerName;
                    item.AttackerAvatar = UIDataUtils.GetAvatarSprite(group.AttackerAvatar);
                }
                else if (round01Group.GroupState != ChampionsLeague_GroupState.Indeterminacy)
                {
                    item.AttackerName = "";
                    item.AttackerAvatar = ChampionsCup_QuestionMark;
                }
                else
                {
                    item.AttackerName = LanguageManager.GetValue("Vacancy");
                    item.AttackerAvatar = ChampionsCup_QuestionMark;
                }
                if (group.Defender > 0)
                {
                    item.DefenderName = group.DefenderName;
                    item.DefenderAvatar = UIDataUtils.GetAvatarSprite(group.DefenderAvatar);
                }
                else if (round01Group.GroupState != ChampionsLeague_GroupState.Indeterminacy)
                {
                    item.DefenderName = "";
                    item.DefenderAvatar = ChampionsCup_QuestionMark;
                }
                else
                {
                    item.DefenderName = LanguageManager.GetValue("Vacancy");
                    item.DefenderAvatar = ChampionsCup_QuestionMark;
                }
                item.SetWinInfoAndCanStake(stake, round01Group, round02Group);
                item.SetStakeCoin(stake);
                item.SetStakeCnt();
                switch (group.GroupId)
                {
                    case ChampionsLeague_GroupType.FinalsCompetition_Championships:
                        {
                            rankOne = item.CanStake;
                            break;
                        }
                    case ChampionsLeague_GroupType.FinalsCompetition_ThirdMatch:
                        {
                            rankThird = item.CanStake;
                            break;
                        }
                    default:
                        {
                            if (item.CanStake)
                                other = item.CanStake;
                            break;
                        }
                }
            }
            if (rankOne)
            {
                StartCoroutine(MoveTo(4));
            }
            else if (rankThird)
            {
                StartCoroutine(MoveTo(6));
            }
            else if (!canStake || (!canStake && !other))
            {
                if (InFinalsItem())
                {
                    StartCoroutine(MoveTo(7));
                }
                else
                {
                    StartCoroutine(MoveTo(3));
                }
            }
            else
            {
                StartCoroutine(MoveTo(0));
            }
        }

        #region Coroutine 
        IEnumerator MoveTo(int moveTo)
        {
            yield return new WaitForEndOfFrame();
            ContentSizeFitter.enabled = false;
            yield return new WaitForEndOfFrame();
            if (ContentSizeFitter != null)
                ContentSizeFitter.enabled = true;
            yield return new WaitForEndOfFrame();
            ScrollRect.MoveTo(moveTo, 10, false);
        }
        #endregion

        public void OnTapHelp()
        {
            var dataArr = new string[] {
                "GuessRulesTitle",
                "VictoryGuessRulesIntro",
                "GuessRewardsTitle",
                "VictoryGuessRewardsIntro"
            };
            PageMgr.ShowPopPage("PopPage_Info", PageParam.Hash("dataArr", dataArr, "title", LanguageManager.GetValue("VictoryGuess")));
        }

        public void ClickButton(object[] param)
        {
            GroupIndex = (int)param[0];
            if (InFinalsItem())
            {
                StakeTitle = LanguageManager.GetValue("FinalMatchVictoryGuess");
                Eight2FourLable = LanguageManager.GetValue("FinalMatchEntranceTitle", 8, 4);
                Four2TwoLabel = LanguageManager.GetValue("FinalMatchEntranceTitle", 4, 2);
            }
            else
            {
                StakeTitle = LanguageManager.GetValue("GroupMatchVictoryGuess", titles[GroupIndex]);
                Eight2FourLable = LanguageManager.GetValue("GroupMatchEntranceTitle", titles[GroupIndex], 8, 4);
                Four2TwoLabel = LanguageManager.GetValue("GroupMatchEntranceTitle", titles[GroupIndex], 4, 2);
            }
            Refresh();
        }

        List<string> titles = new List<string>() { "A", "B", "C", "D" };

        bool InFinalsItem()
        {
            return GroupIndex == 4;
        }
    }
}
