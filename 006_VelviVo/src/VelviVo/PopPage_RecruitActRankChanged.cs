/*
 * Shows how a recruit-activity rank changed by rolling the displayed rank from the old value to
 * the new one. OnBringIn normalizes the two ranks, treating zero or less as unranked, and sets the
 * direction flag. PlayRankTextAnim then tweens an integer and writes each step through
 * SetRankText. The tip appears once the roll ends.
 */
using DG.Tweening;
using UGUIFrameWork;
using UGUIFrameWork.UIData;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
	public class PopPage_RecruitActRankChanged : AbstractPage
	{
		/// <summary>
		/// Length in seconds of the rank roll.
		/// </summary>
		public float rollTime = 2f;

		/// <summary>
		/// 静默
		/// </summary>
		private readonly BoolProperty _privateSilenceProperty = new BoolProperty();
		public bool Silence { get => _privateSilenceProperty.GetValue(); set => _privateSilenceProperty.SetValue(value); }

		/// <summary>
		/// 变化后的排名显示文本
		/// </summary>
		private readonly Property<string> _privateRankChangedTxtProperty = new Property<string>();
		public string RankChangedTxt { get => _privateRankChangedTxtProperty.GetValue(); set => _privateRankChangedTxtProperty.SetValue(value); }

		/// <summary>
		/// 排名偏移
		/// </summary>
		private readonly IntProperty _privateRankChangedOffsetProperty = new IntProperty();
		public int RankChangedOffset { get => _privateRankChangedOffsetProperty.GetValue(); set => _privateRankChangedOffsetProperty.SetValue(value); }

		/// <summary>
		/// 显示主体
		/// </summary>
		private readonly BoolProperty _privateShowTipProperty = new BoolProperty();
		public bool ShowTip { get => _privateShowTipProperty.GetValue(); set => _privateShowTipProperty.SetValue(value); }

		public override void OnCreate()
		{

		}

		public override void OnBringIn()
		{
			ShowTip = false;
			// A missing rank reads as -1, so it falls into the unranked branches below.
			var oldRank = Param.TryPopGet("oldRank", -1);
			var newRank = Param.TryPopGet("newRank", -1);
			// Offset 1 means the rank improved, -1 that it worsened and 0 that neither rank
			// exists; for example, old 0 and new 10 gives 1 and a roll from "500+" down to 10.
			if (oldRank <= 0)
			{
				if (newRank > 0)
				{
					RankChangedOffset = 1;
					oldRank = -1;
				}
				else
				{
					RankChangedOffset = 0;
					oldRank = -1;
					newRank = -1;
				}
			}
			else if (newRank <= 0)
			{
				RankChangedOffset = -1;
				newRank = -1;
			}
			else RankChangedOffset = oldRank - newRank > 0 ? 1 : -1;
			PlayRankTextAnim(oldRank, newRank);
		}

		public override void OnDismiss(bool destroyed)
        {
            CancelInvoke();
			base.OnDismiss(destroyed);
		}

		private void PlayRankTextAnim(int fromRank, int toRank)
		{
			// Sets the starting text right away so the first frame shows the old rank before the
			// tween updates it.
			SetRankText(fromRank);
			// An unranked start rolls from 501 downward and an unranked end rolls up to 501, which
			// is shown as "500+". If both ranks are -1, the text stays on "500+".
			var realFromRank = fromRank <= 0 ? 501 : fromRank;
			var realToRank = toRank <= 0 ? 501 : toRank;
			DOTween.To(() => realFromRank, v => SetRankText(toRank <= 0 && v >= 501 ? toRank : v), realToRank, rollTime)
				.OnComplete(() =>
				{
					ShowTip = true;
				});
		}

		/// <summary>
		/// Any rank of zero or below shows as "500+".
		/// </summary>
		private void SetRankText(int rank) => RankChangedTxt = rank <= 0 ? "500+" : rank.ToString();
	}
}
