/*
 * Drives a two-tab challenge page. The personal tab shows the score, a progress bar split into 0.2
 * stages, reward boxes and task rows. The team tab shows reward brackets, the top three teams and
 * the player's own team. OnBringIn looks up the activity that is active at server time and stops
 * if there is none; otherwise it builds the config-only lists once, registers Messenger listeners,
 * requests the top teams and calls Refresh for the personal data. Team data arrives later through
 * messages into RefreshTeam and RefreshMyTeamData. ChallengeMissionCfgItem is the config that
 * every handler reads, so several handlers return early when it is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using VelviVo;
using UIBinding;

namespace VelviVo
{
public class Activity_ChallengeMission : AbstractPage
{
	public UIBinding.Collection<ChallengeRewardItem> RewardBoxList { get; } = new UIBinding.Collection<ChallengeRewardItem>();
	public UIBinding.Collection<PilotAcademyItem> TaskList { get; } = new UIBinding.Collection<PilotAcademyItem>();
    public UIBinding.Collection<ChallengeTeamRewardItem> TeamRewardList { get; } = new UIBinding.Collection<ChallengeTeamRewardItem>();
    public UIBinding.Collection<PilotAcademyTopBtn> TabList { get; } = new UIBinding.Collection<PilotAcademyTopBtn>();
    /// <summary>
    /// FocusTween scrolls this view to the first rewardable task row.
    /// </summary>
    public ScrollRect scrollRect;
    /// <summary>
    /// Localization keys for the two tab labels, in TabList order; InitBasicList reads exactly two.
    /// </summary>
    private string[] _tabNames = { "IndividualChallenge", "TeamRanking" };
    /// <summary>
    /// The active activity config found in OnBringIn. It is null when no activity is running, and
    /// the handlers that check it do nothing then.
    /// </summary>
    private Dravinix.ChallengeMissionCfgItem ChallengeMissionCfgItem = default;



    [UIBindingName("teamRankFirstName")]
	private readonly UIBinding.Property<string> _privateTeamRankFirstNameProperty = new UIBinding.Property<string>();
	public string TeamRankFirstName
	{
		get
		{
			return _privateTeamRankFirstNameProperty.GetValue();
		}
		set
		{
			_privateTeamRankFirstNameProperty.SetValue(value);
		}
	}
	[UIBindingName("teamRankFirstScore")]
	private readonly UIBinding.Property<string> _privateTeamRankFirstScoreProperty = new UIBinding.Property<string>();
	public string TeamRankFirstScore
	{
		get
		{
			return _privateTeamRankFirstScoreProperty.GetValue();
		}
		set
		{
			_privateTeamRankFirstScoreProperty.SetValue(value);
		}
	}
	[UIBindingName("teamRankSecondName")]
	private readonly UIBinding.Property<string> _privateTeamRankSecondNameProperty = new UIBinding.Property<string>();
	public string TeamRankSecondName
	{
		get
		{
			return _privateTeamRankSecondNameProperty.GetValue();
		}
		set
		{
			_privateTeamRankSecondNameProperty.SetValue(value);
		}
	}
	[UIBindingName("teamRankSecondScore")]
	private readonly UIBinding.Property<string> _privateTeamRankSecondScoreProperty = new UIBinding.Property<string>();
	public string TeamRankSecondScore
	{
		get
		{
			return _privateTeamRankSecondScoreProperty.GetValue();
		}
		set
		{
			_privateTeamRankSecondScoreProperty.SetValue(value);
		}
	}
	[UIBindingName("teamRankThirdName")]
	private readonly UIBinding.Property<string> _privateTeamRankThirdNameProperty = new UIBinding.Property<string>();
	public string TeamRankThirdName
	{
		get
		{
			return _privateTeamRankThirdNameProperty.GetValue();
		}
		set
		{
			_privateTeamRankThirdNameProperty.SetValue(value);
		}
	}
	[UIBindingName("teamRankThirdScore")]
	private readonly UIBinding.Property<string> _privateTeamRankThirdScoreProperty = new UIBinding.Property<string>();
	public string TeamRankThirdScore
	{
		get
		{
			return _privateTeamRankThirdScoreProperty.GetValue();
		}
		set
		{
			_privateTeamRankThirdScoreProperty.SetValue(value);
		}
	}
	[UIBindingName("time")]
	private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
	public string Time
	{
		get
		{
			return _privateTimeProperty.GetValue();
		}
		set
		{
			_privateTimeProperty.SetValue(value);
		}
	}
	/// <summary>
	/// The index of the visible tab. OnBringIn resets it to 0 only when IsReturning is false, so it
	/// survives a return to the page.
	/// </summary>
	[UIBindingName("tabIndex")]
	private readonly UIBinding.Property<int> _privateTabIndexProperty = new UIBinding.Property<int>();
	public int TabIndex
	{
		get
		{
			return _privateTabIndexProperty.GetValue();
		}
		set
		{
			_privateTabIndexProperty.SetValue(value);
		}
	}
	[UIBindingName("personScore")]
	private readonly UIBinding.Property<int> _privatePersonScoreProperty = new UIBinding.Property<int>();
	public int PersonScore
	{
		get
		{
			return _privatePersonScoreProperty.GetValue();
		}
		set
		{
			_privatePersonScoreProperty.SetValue(value);
		}
	}
	/// <summary>
	/// The fill fraction of the score bar, computed in RefreshPerson so that each reward point
	/// reached is worth 0.2.
	/// </summary>
	[UIBindingName("progress")]
	private readonly UIBinding.Property<float> _privateProgressProperty = new UIBinding.Property<float>();
	public float Progress
	{
		get
		{
			return _privateProgressProperty.GetValue();
		}
		set
		{
			_privateProgressProperty.SetValue(value);
		}
	}
	[UIBindingName("myTeamRank")]
	private readonly UIBinding.Property<string> _privateMyTeamRankProperty = new UIBinding.Property<string>();
	public string MyTeamRank
	{
		get
		{
			return _privateMyTeamRankProperty.GetValue();
		}
		set
		{
			_privateMyTeamRankProperty.SetValue(value);
		}
	}
	[UIBindingName("myTeamScore")]
	private readonly UIBinding.Property<string> _privateMyTeamScoreProperty = new UIBinding.Property<string>();
	public string MyTeamScore
	{
		get
		{
			return _privateMyTeamScoreProperty.GetValue();
		}
		set
		{
			_privateMyTeamScoreProperty.SetValue(value);
		}
	}
	[UIBindingName("noTeam")]
	private readonly UIBinding.Property<bool> _privateNoTeamProperty = new UIBinding.Property<bool>();
	public bool NoTeam
	{
		get
		{
			return _privateNoTeamProperty.GetValue();
		}
		set
		{
			_privateNoTeamProperty.SetValue(value);
		}
	}
	public override void OnCreate()
	{
		
	}
    
	public override void OnBringIn()
	{
        //活动未开启不进入
        ChallengeMissionCfgItem = Dravinix.CfgDataCollection.GetChallengeMissionCfgData().GetActiveActivity(Dravinix.MonoSingleton<Dravinix.TimeManager>.Inst.ServerNowTime);
        if (ChallengeMissionCfgItem == null)
        {
            return;
        }
		// Reward boxes, team reward brackets and tab labels depend only on config, so they are
		// built once here, before any refresh touches them.
		InitBasicList();
        
        // The listeners are added before the top-teams request below so that a leaderboard message
        // sent in reply can reach RefreshTeam. Each one is removed again in OnDismiss.
        Messenger<int, int, bool>.AddListener("MSG_UpdateChallengeMissionTeamLeaderboard", RefreshTeam);
        Messenger.AddListener("MSG_UpdateChallengeMissionMyTeamData", RefreshMyTeamData);
		Messenger.AddListener("UserProfileUpdate", Refresh);
        Dravinix.ProfileMgr.ChallengeMissionProfile.GetTopTeamsChallengeMission(false, true);
        TaskList.OnItemSelect += OnTapTaskItem;
        TabList.OnItemSelect += OnTapTabBtn;
        if(!IsReturning) TabIndex = 0;
        Refresh();
        // This runs after OnTapTabBtn is hooked to OnItemSelect, so a selection raised by this
        // click can highlight the tab at TabIndex.
        TabList.GetItem(TabIndex).ClickItem();
	}

	public override void OnDismiss(bool destroyed)
	{
        Messenger<int, int, bool>.RemoveListener("MSG_UpdateChallengeMissionTeamLeaderboard", RefreshTeam);
        Messenger.RemoveListener("MSG_UpdateChallengeMissionMyTeamData", RefreshMyTeamData);
        Messenger.RemoveListener("UserProfileUpdate", Refresh);
		TaskList.OnItemSelect -= OnTapTaskItem;
	}

	public void OnTapInfo()
	{
        if (ChallengeMissionCfgItem == null)
        {
            return;
        }

        // Dates use year-month-day without zero padding. Outside the China version, the range gets
        // a " (UTC+0)" suffix.
        PageHepler.ShowInfoPageWithTitle(LanguageManager.GetValue("EventDetails"),
            LanguageManager.GetValue("ActivityTime"), string.Format("{0:yyyy-M-d}~{1:yyyy-M-d}",ChallengeMissionCfgItem.DisplayStartTime,ChallengeMissionCfgItem.DisplayEndTime) + (!Dravinix.GameConfigExtensions.IsChinaVersion() ? " (UTC+0)" : string.Empty),
            LanguageManager.GetValue("IndividualChallengeRuleTitle"), LanguageManager.GetValue("IndividualChallengeRuleDes"),
            LanguageManager.GetValue("TeamRankingRuleTitle"), LanguageManager.GetValue("TeamRankingRuleDes"),
             LanguageManager.GetValue("PurchaseScoreRuleTitle"), LanguageManager.GetValue("PurchaseScoreRuleDes"));
	}

    void OnTapTaskItem(UIBinding.ItemContext item)
	{
        if (ChallengeMissionCfgItem == null)
        {
            return;
        }
        var newItem = item as PilotAcademyItem;
        // combineId is the row's index into _personMission, set in RefreshTaskList, so the tapped
        // row maps straight to its task config.
        int id = newItem.combineId;
        List<Dravinix.PersonMissionData> list = ChallengeMissionCfgItem._personMission;
        var taskInfo = list[id];
        int rewardLv;
        // Here rewardLv is used as a 1-based level, which is why the amount below is read from
        // PersonRwd[rewardLv - 1].
        var rewardTaskState = Dravinix.ProfileMgr.ChallengeMissionProfile.GetTaskState(taskInfo, out rewardLv);
        switch (rewardTaskState)
        {
            case Dravinix.RewardTaskState.NotCompleted:
                // A taskType of -1, taken from LocationId, means the task has no redirect target,
                // so the tap does nothing.
                if (newItem.taskType != -1)
                {
                    PageHepler.Redirect(newItem.taskType);
                }
                break;
            case Dravinix.RewardTaskState.Rewardable:
                Dravinix.ProfileMgr.ChallengeMissionProfile.ReceivePersonMissionRwd(taskInfo.TaskId, rewardLv, () =>
                {
                    // The callback looks up the amount by TaskId and builds a
                    // "ChallengeMissionScore:" reward entry for the balance popup.
                    int amount = ChallengeMissionCfgItem.GetPersonMissionData(taskInfo.TaskId).PersonRwd[rewardLv - 1];
                    var icon = "ChallengeMissionScore:" + amount.ToString();
                    PageHepler.Workflow_ShowRewardBalance(new List<Dravinix.RewardContentItem> { new Dravinix.RewardContentItem(icon) });
                });
                break;
            case Dravinix.RewardTaskState.Rewarded:
                // A task that has already been collected only shows a tip; nothing is requested.
                Dravinix.MonoSingletonAC<TipsMgr>.Inst.Create("RewardsReceived");
                break;
            default:
                break;
        }
        TaskList.SelectedItem = null;
    }

    public void OnTapBuyScore()
    {
        PageMgr.ShowPopPage("PopPage_ChallengeMissionChest", PageParam.Hash("cfgItem", ChallengeMissionCfgItem));
    }
    /// <summary>
    /// Moves the highlight from the previously selected tab to the tapped one. The as-casts skip
    /// either side when it is not a PilotAcademyTopBtn, and TabIndex then follows the tapped
    /// position.
    /// </summary>
    void OnTapTabBtn(UIBinding.ItemContext item)
	{
		var lastItem = TabList.LastSelectedItem as PilotAcademyTopBtn;
		if (lastItem != null)
		{
			lastItem.IsSelect = false;
		}
		var newItem = item as PilotAcademyTopBtn;
		if (newItem != null)
		{
			newItem.IsSelect = true;
		}
		TabIndex = item.PositionIndex;
	}
    
    public void OnTapLookTeamOrder()
    {
        PageMgr.ShowPopPage("PopPage_ChallengeMissionLeaderboard");
        var popPage = PageMgr.GetExistedPage("PopPage_OA") as PopPage_OA;
        popPage.ClosePage();
    }

    /// <summary>
    /// Waits 0.2 s, then scrolls over 0.5 s to the content child at idx. An idx of -1, meaning no
    /// rewardable task, is clamped to the first row.
    /// </summary>
    private IEnumerator FocusTween(int idx)
    {
        var delayWaitTime = .2f;
        yield return Yielders.GetWaitForSeconds(delayWaitTime);
        scrollRect.Move2TargetPosition(scrollRect.content.GetChild(Mathf.Max(0, idx)) as RectTransform, 0.5f);
        yield return Yielders.EndOfFrame;
    }

    
    #region ----刷新-----

    /// <summary>
    /// Runs on bring-in and on every UserProfileUpdate message. It updates the time text, the
    /// personal section and the badge count on the first tab.
    /// </summary>
    void Refresh()
    {
        Time = Dravinix.MonoSingletonAC<Dravinix.ActivityManager>.Inst.GetActivityTime(Dravinix.ActivityType.ChallengeMission);
        RefreshPerson();
        RefreshMarkCnt();
    }
	void RefreshMarkCnt()
	{
        // Only tab 0 carries a badge, which matches InitBasicList setting tab 1's MarkKey to 0.
        TabList.GetItem(0).MarkKey = Dravinix.ProfileMgr.ChallengeMissionProfile.GetReceiveRwdCount();
	}
    void RefreshPerson()
    {
        int score = Dravinix.ProfileMgr.ChallengeMissionProfile.Score;
        List<int> pointList = ChallengeMissionCfgItem.GetScoreRwdReceivePointList();
        PersonScore = score;
        Progress = 0f;
        float progress = 0f;
        int last = 0;
        // Each reward point fully reached adds 0.2. The first point not reached adds its partial
        // share of 0.2, and the loop stops there. Example: with points 100 and 300 and a score of
        // 200, the first point gives 0.2 and the second gives (200-100)/(200*5) = 0.1, so Progress
        // is 0.3.
        foreach (var point in pointList)
        {
            int step = point - last;
            if (score-last>=step)
            {
                progress += .2f;
                last = point;
                continue;
            }
            else
            {
                progress += 1f * (score - last) / (step * 5);
                break;
                
            }
        }
        Progress = progress;
        RefreshTaskList();
        RefrshRewardBoxList();
    }
    /// <summary>
    /// Builds or reuses one row per personal mission. It stores the row index in combineId and the
    /// redirect target in taskType for OnTapTaskItem, and remembers the first rewardable row for
    /// FocusTween.
    /// </summary>
    void RefreshTaskList()
    {
		List<Dravinix.PersonMissionData> list = ChallengeMissionCfgItem._personMission;
        var profile = Dravinix.ProfileMgr.ChallengeMissionProfile;
        int minNotCompleteIndex = -1;
		for (int i = 0; i < list.Count; i++)
		{
			var item = UIBindingHelper.GetItem<PilotAcademyItem>(i, TaskList);
            item.combineId = i;
            Dravinix.PersonMissionData data = list[i];
            item.taskType = data.LocationId;
            Dravinix.RewardTaskState state;
            int rewardLv;
            state = Dravinix.ProfileMgr.ChallengeMissionProfile.GetTaskState(data, out rewardLv);
            // Turns the 1-based level from GetTaskState into an index for PersonRwd and for the
            // Count split; a level of 0 stays at index 0.
            if(rewardLv != 0)
            {
                rewardLv -= 1;//选择奖励等级
            }
            // The mission's Count string goes into the localized text wrapped in a colour tag.
            item.Des = LanguageManager.GetValue("TD_" + data.TaskId, string.Format("<color=#00328CCC>{0}</color>",data.Count));
            var iconStr_reward = "ChallengeMissionScore:" + data.PersonRwd[rewardLv].ToString();
            item.SetUpRwdList(iconStr_reward);
            switch (state)
            {
                case Dravinix.RewardTaskState.Rewardable:
                    item.BtnText = LanguageManager.GetValue("Receive");
                    item.BtnIcon = "H_BTN_Orange_S";
                    break;
                case Dravinix.RewardTaskState.Rewarded:
                    item.BtnText = LanguageManager.GetValue("Received");
                    item.AllReceive = true;
                    item.BtnIcon = "Icon_Box_2";
                    break;
                default:
                    item.BtnText = LanguageManager.GetValue("GoToFinish");
                    item.BtnIcon = "H_BTN_Blue_S";
                    break;
            }
			int cnt = profile.GetPersonMissionCount(data.TaskId);
            item.TextColor = Color.white;
			// Count holds slash-separated targets, one per level. For example, "5/10/20" at index
			// 1 gives a target of 10, and a done count of 14 is clamped to 10, so the row shows
			// 10/10 and a full bar.
			string[] taskCountArray = data.Count.Split('/');
			int count = Convert.ToInt32(taskCountArray[rewardLv]);
			cnt = Mathf.Min(cnt, count);
            item.ProgressNum = (cnt * 1f) / count;//进度条
			item.ProgressStr = $"{cnt}/{taskCountArray[rewardLv]}"; ;

            // Only the first rewardable row is kept; if no row is rewardable, the index stays -1.
            if (minNotCompleteIndex == -1 && state == Dravinix.RewardTaskState.Rewardable)
            {
                minNotCompleteIndex = i;
            }
        }
        StartCoroutine(FocusTween(minNotCompleteIndex));
    }

    void RefrshRewardBoxList()
    {
		// Refreshes only the boxes InitBasicList created; the count is read once, when the loop
		// starts.
		for (int i = 0, length = RewardBoxList.Count; i < length; i++)
		{
            var item = UIBindingHelper.GetItem<ChallengeRewardItem>(i, RewardBoxList);
            item.Refresh(ChallengeMissionCfgItem);
        }
    }


    /// <summary>
    /// Handler for the leaderboard message. A length of 0 or below means no team entries, and the
    /// podium rows are rewritten only when needRefresh is true. myTeamRank is not read here.
    /// </summary>
    void RefreshTeam(int length, int myTeamRank, bool needRefresh)
    {
        NoTeam = length <= 0;
        if (needRefresh)
        {
            RefreshTeamRanking(Dravinix.ProfileMgr.ChallengeMissionProfile.TopTeams);
        }
    }
    void RefreshMyTeamData()
    {
        var profile = Dravinix.ProfileMgr.ChallengeMissionProfile;
        // A ranking of -1 is shown as the localized "NotListed" text; the cast to object lets the
        // conditional mix a string and an int.
        MyTeamRank = string.Format(LanguageManager.GetValue("AceSupBoard_Ranking") + ":<color=#f0ddac>{0}</color>", (profile.MyTeamRanking == -1 ? LanguageManager.GetValue("NotListed") : (object)profile.MyTeamRanking));
        MyTeamScore = string.Format(LanguageManager.GetValue("AceSupBoard_Score") + ":<color=#f0ddac>{0}</color>", profile.TeamScore);
    }
    /// <summary>
    /// Fills the three podium rows by position. topTeams must hold at least three entries, and a
    /// null entry leaves that row's earlier text in place.
    /// </summary>
    void RefreshTeamRanking(IList<Dravinix.TeamLeaderboard> topTeams)
    {
        for (int i = 0; i < 3; i++)
        {
            Dravinix.TeamLeaderboard item = topTeams[i];
            if(item != null)
            {
                switch (i)
                {
                    case 0:
                        TeamRankFirstName = "1." + item.TeamName;
                        TeamRankFirstScore = item.TeamPoint.ToString();
                        break;
                    case 1:
                        TeamRankSecondName = "2." + item.TeamName;
                        TeamRankSecondScore = item.TeamPoint.ToString();
                        break;
                    case 2:
                        TeamRankThirdName = "3." + item.TeamName;
                        TeamRankThirdScore = item.TeamPoint.ToString();
                        break;
                }
            }            
        }
    }

    #endregion

    void InitBasicList()
    {
        var dic = ChallengeMissionCfgItem._personRwd;
        {
            int idx = 0;
            foreach (var item in dic)
            {
                // ++idx inside the call passes a 1-based box number, while GetItem has already
                // used the 0-based idx read before it.
                UIBindingHelper.GetItem<ChallengeRewardItem>(idx, RewardBoxList).SetUp(item, ++idx, ChallengeMissionCfgItem);
            }
        }
        var list = ChallengeMissionCfgItem._teamRwd;
        int rankStart = 1;
        for (int i = 0; i < list.Count; i++)
        {
            var item = UIBindingHelper.GetItem<ChallengeTeamRewardItem>(i, TeamRewardList);
            // Each team reward entry has the form "rankMin|rewards", where rankMin is the last
            // rank the bracket covers and rankStart is the previous bracket's end plus one. For
            // entries 1, 2, 3 and 10, the first three get medal sprites and the fourth reads "4 ~
            // 10".
            var cfgs = list[i].Split('|');
            var rankMin = int.Parse(cfgs[0]);
            item.Rank = rankMin;
            if (rankMin <= 3)
            {
                item.RankSprite = $"Ranking_NO{rankMin}_2";
            }
            else
            {
                item.RankText = rankStart.ToString() + " ~ " + rankMin.ToString();
            }
            rankStart = rankMin + 1;
            // Rewards are comma-separated. "R" entries fill the gold or diamond amount according
            // to k2, "BQ" entries fill the emoji slot, and any other kind is ignored. A later
            // entry of the same kind overwrites an earlier one.
            cfgs[1].Split(',').ForEach(x =>
            {
                var rwdItem = new Dravinix.RewardContentItem(x);
                if ("R" == rwdItem.k1)
                {
                    if (rwdItem.k2 == "gold")
                    {
                        item.GoldNum = rwdItem.amount;
                    }
                    else if (rwdItem.k2 == "diamond")
                    {
                        item.ZSNum = rwdItem.amount;
                    }
                }
                else if ("BQ" == rwdItem.k1)
                {
                    item.EmojiNum = rwdItem.amount;
                    item.EmojiIcon = Dravinix.UIDataUtils.GetRewardIcon(rwdItem, false);
                    item.rewardItem = rwdItem;
                }
            });
        }
        PageHepler.RemoveMoreoutItem(list.Count, TeamRewardList);

		// Exactly two tabs are set up, one for each _tabNames entry.
		for (int i = 0; i < 2; i++)
		{
			var item = UIBindingHelper.GetItem<PilotAcademyTopBtn>(i, TabList);
			item.BtnName = LanguageManager.GetValue(_tabNames[i]);
            item.MarkKey = i == 1 ? 0 : Dravinix.ProfileMgr.ChallengeMissionProfile.GetReceiveRwdCount(); // 挑战任务在第一页 
		}
	}
}
}
