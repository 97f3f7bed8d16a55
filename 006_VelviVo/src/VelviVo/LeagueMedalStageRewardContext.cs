/*
 * Bindable context for one reward node on a league rank's medal track. MyRankItem calls SetUp to
 * place the node by its medal requirement and to read its claim state from the medal profile.
 * RefreshState re-reads that state after a profile update. Tapping a node in state 1 claims it. On
 * success the state becomes 2 and the ladder page scrolls to the next reward. In any other state,
 * tapping shows a bubble with the reward icon and amount.
 */
using DG.Tweening;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class LeagueMedalStageRewardContext : ItemContext {

		BoolProperty _privateShowLineProperty = new BoolProperty();

		BoolProperty _privateHasRewardProperty = new BoolProperty();

		IntProperty _privateNeedMedalProperty = new IntProperty();

		IntProperty _privateStateProperty = new IntProperty();

		Vector2Property _privatePosProperty = new Vector2Property();

		Property<string> _privateRewardIconProperty = new Property<string>();

		/// <summary>
		/// These are the stage and node pair that identifies this reward when reading its state and
		/// when claiming it.
		/// </summary>
		public int stage;
		public int node;

		public bool ShowLine
		{
			get
			{
				return _privateShowLineProperty.GetValue();
			}
			set
			{
				this._privateShowLineProperty.SetValue(value);
			}
		}
		public bool HasReward
		{
			get
			{
				return _privateHasRewardProperty.GetValue();
			}
			set
			{
				this._privateHasRewardProperty.SetValue(value);
			}
		}
		public int NeedMedal
		{
			get
			{
				return _privateNeedMedalProperty.GetValue();
			}
			set
			{
				this._privateNeedMedalProperty.SetValue(value);
			}
		}
		public int State
		{
			get
			{
				return _privateStateProperty.GetValue();
			}
			set
			{
				this._privateStateProperty.SetValue(value);
			}
		}
		public Vector2 Pos
		{
			get
			{
				return _privatePosProperty.GetValue();
			}
			set
			{
				this._privatePosProperty.SetValue(value);
			}
		}

		public string RewardIcon
		{
			get
			{
				return _privateRewardIconProperty.GetValue();
			}
			set
			{
				this._privateRewardIconProperty.SetValue(value);
			}
		}

		/// <summary>
		/// This stays null when the config has no reward string, and OnTapReward then ignores taps.
		/// </summary>
		private RewardContentItem rewardItem;

		public void SetUp(LeagueMedalStageRewardItem cfgItem ,int stage,int node, int totalItemCnt, int minMedal, int maxMedal, float totalUIWidth)
        {
			this.stage = stage;
			this.node = node;
			NeedMedal = cfgItem.needMedal;
			Pos = CalcAnchorPos(minMedal, maxMedal, totalUIWidth);
			HasReward = !string.IsNullOrEmpty(cfgItem.reward);
			if(HasReward)
            {
				rewardItem = new RewardContentItem(cfgItem.reward);
				RewardIcon = UIDataUtils.GetRewardIcon(rewardItem, false);
            }
            else
            {
				rewardItem = null;
            }
			State = ProfileMgr.MedalProfile.GetLadderStageState(stage, node);
			// The line shows only for nodes strictly between the first and the last of the stage.
			ShowLine = (PositionIndex > 0 && PositionIndex < totalItemCnt - 1);
        }

		private Vector2 CalcAnchorPos(int minMedal, int maxMedal, float totalUIWidth)
        {
			// The x position is the node's share of the stage's medal range, centered on zero.
			// Example: min 1000, max 2000, width 967. A node needing 1500 gives (0.5−0.5)*967 = 0;
			// one needing 1000 gives −483.5; one needing 2000 gives +483.5.
			return new Vector2((NeedMedal - minMedal) / (float)(maxMedal - minMedal) - 0.5f, 0) * totalUIWidth;
        }

		//单元刷新：金杯变化
		public void RefreshState()
        {
			State = ProfileMgr.MedalProfile.GetLadderStageState(stage, node);
        }

		private void OnTapReward()
        {
			//0.判空
			if (rewardItem == null)
			{
				return;
			}
			NewbieTaskUtils.HideLeaderboardGuide();

			// A state of 1 leads to a claim, which goes through CheckExceedBefore before
			// DoReceive.
			if (State == 1)
			{
				PageHepler.CheckExceedBefore(rewardItem.k2, rewardItem.amount, DoReceive, ResAddType.Receive);
				return;
			}
			MonoSingletonAC<BubbleManager>.Inst.Show("LeagueMedalStageRewardBubble", BubbleDirection.Down, PageParam.Hash("icon", RewardIcon, "amt",rewardItem.amount));
		}

		private void DoReceive()
        {
			// State changes to 2 only after the request succeeds. The ladder page is refocused
			// only if it is active at that moment.
			ProfileMgr.MedalProfile.ReceiveLadderStageReward(stage, node).OnRequestSuccess((t) =>
			{
				this.State = 2;
				if (PageMgr.IsPageActive("Leaderboard_MyRank"))
				{
					((Leaderboard_MyRank)PageMgr.GetExistedPage("Leaderboard_MyRank")).FocusNextRewardItem();
				}
			});
		}
	}
}
