/*
 * Shows the PvP supply-package task card, driven by PvpBonusPkgProfile and the PvP bonus-package
 * config. Refresh does nothing until PvP is opened; on its first effective call it sets the name
 * and snaps the height to 120 for WaitStart or 300 otherwise, and every call updates the score and
 * description. RefreshPvpBonus copies the package state into PvpBonusPkgStateIdx, fills the
 * progress or reset-time fields, and tweens the height on certain transitions. It skips everything
 * while StatusManager's DailyTaskDelayChangeState is set, which this card's receive flow and the
 * free-chest rows raise during their reward animations. OnTapReceive runs the receive workflow,
 * and its completion blocks further taps on this card.
 */
using DG.Tweening;
using UnityEngine;
using UIBinding;
using Dravinix;

namespace VelviVo
{
	/// <summary>
	/// 圣战宝箱
	/// </summary>
	public class UGUITask_PvpChest : UGUIMonoContext
	{
        /// <summary>
        /// 任务名称
        /// </summary>
		private readonly Property<string> _privateTaskNameProperty = new Property<string>();
		public string TaskName
		{
			get => _privateTaskNameProperty.GetValue();
			set => _privateTaskNameProperty.SetValue(value);
		}

		/// <summary>
		/// 分数
		/// </summary>
		private readonly Property<string> _privateScoreProperty = new Property<string>();
		public string Score
		{
			get => _privateScoreProperty.GetValue();
			set => _privateScoreProperty.SetValue(value);
		}

        /// <summary>
        /// 描述
        /// </summary>
		private readonly Property<string> _privateDescProperty = new Property<string>();
		public string Desc
		{
			get => _privateDescProperty.GetValue();
			set => _privateDescProperty.SetValue(value);
		}

		/// <summary>
		/// 状态
		/// </summary>
		private readonly IntProperty _privatePvpBonusPkgStateIdxProperty = new IntProperty();
		/// <summary>
		/// Holds the integer value of PvpBonusPkgState. RefreshPvpBonus compares the previous value
		/// against the raw numbers 1 and 2 to choose a height tween.
		/// </summary>
		public int PvpBonusPkgStateIdx
		{
			get => _privatePvpBonusPkgStateIdxProperty.GetValue();
			set => _privatePvpBonusPkgStateIdxProperty.SetValue(value);
		}

		/// <summary>
		/// 进度条
		/// </summary>
		private readonly FloatProperty _privateProgressProperty = new FloatProperty();
		public float Progress
		{
			get => _privateProgressProperty.GetValue();
			set => _privateProgressProperty.SetValue(value);
		}

		/// <summary>
		/// 进度
		/// </summary>
		private readonly Property<string> _privatePvpBonusProgressTxtProperty = new Property<string>();
		public string PvpBonusProgressTxt
		{
			get => _privatePvpBonusProgressTxtProperty.GetValue();
			set => _privatePvpBonusProgressTxtProperty.SetValue(value);
		}

		/// <summary>
		/// 时间文本
		/// </summary>
		private readonly Property<string> _privatePvpBonusTimeProperty = new Property<string>();
		public string PvpBonusTime
		{
			get => _privatePvpBonusTimeProperty.GetValue();
			set => _privatePvpBonusTimeProperty.SetValue(value);
		}

		/// <summary>
		/// 是否可领取
		/// </summary>
		private readonly BoolProperty _privateCanReceiveProperty = new BoolProperty();
		public bool CanReceive
		{
			get => _privateCanReceiveProperty.GetValue();
			set => _privateCanReceiveProperty.SetValue(value);
		}

        /// <summary>
        /// 飘荣誉位置
        /// </summary>
		private readonly Vector3Property _privateScorePosProperty = new Vector3Property();
		public UnityEngine.Vector3 ScorePos
		{
			get => _privateScorePosProperty.GetValue();
			set => _privateScorePosProperty.SetValue(value);
		}

		/// <summary>
		/// 刷新变化
		/// </summary>
		private bool _inited;

		/// <summary>
		/// 调整大小
		/// </summary>
		private RectTransform _rect;

		/// <summary>
		/// Until PvP opens, this returns before anything is set, so _rect stays null and
		/// RefreshPvpBonus skips its tweens.
		/// </summary>
		public void Refresh()
		{
			if (!GameFuncMgr.IsPvp1Opened())
			{
				return;
			}

			if (!_inited)
			{
				TaskName = LanguageManager.GetValue("PvpSupplyPkg");
				if (_rect == null)
				{
					_rect = GetComponent<RectTransform>();
				}

				UnityEngine.Vector2 size = _rect.rect.size;
				// The initial height is snapped without animation, using 120 for WaitStart and 300
				// for any other state.
				size.y = ProfileMgr.PvpBonusPkgProfile.GetCurrentBonusState == PvpBonusPkgState.WaitStart ? 120f : 300f;
				_rect.sizeDelta = size;
			}

			
			// Score is kept as text, and the receive flow later builds its "+Score" tip from this
			// value.
			Score = CfgDataCollection.GetPvpBonusPkgCfgData().Score.ToString();
			Desc = LanguageManager.GetValue("PvpSupplyPkgIntro", ProfileMgr.PvpBonusPkgProfile.Target);

			if (!_inited) {
				_inited = true;
			}
		}
        public void RefreshPvpBonus() {
            // While the delay flag is set, the state index and all fields keep their last values
            // until a call made after the flag is cleared.
            if (MonoSingleton<StatusManager>.Inst.DailyTaskDelayChangeState) {
                return;
            }
            // Captures the previous index before it is overwritten. Going from 1 to WaitStart
            // shrinks the card to 120, and going from 2 to the enum's default value grows it to
            // 300, each over 1 second.
            int lastMenuIndex = PvpBonusPkgStateIdx;
            var profile = ProfileMgr.PvpBonusPkgProfile;
            PvpBonusPkgState curIndex = profile.GetCurrentBonusState;
            PvpBonusPkgStateIdx = (int)curIndex;

            if (_rect != null) {
                if (lastMenuIndex == 1 && curIndex == PvpBonusPkgState.WaitStart) {
                    var size = _rect.rect.size;
                    size.y = 120f;
                    _rect.DOSizeDelta(size, 1f);
                }
                if (lastMenuIndex == 2 && curIndex == default(PvpBonusPkgState)) {
                    var size = _rect.rect.size;
                    size.y = 300f;
                    _rect.DOSizeDelta(size, 1f);
                }
            }
					
			switch (curIndex)
			{
				case PvpBonusPkgState.WaitComplete:
					CanReceive = false;
					PvpBonusProgressTxt = $"{ProfileMgr.PvpBonusPkgProfile.Current}/{ProfileMgr.PvpBonusPkgProfile.Target}";
					// The bar is current divided by target in floating point; for example, 3 of 10
					// gives 0.3.
					Progress = (float)ProfileMgr.PvpBonusPkgProfile.Current / (float)ProfileMgr.PvpBonusPkgProfile.Target;
					break;
				case PvpBonusPkgState.WaitReceive:
					CanReceive = true;
					// WaitReceive always shows the target over itself and a full bar, whatever
					// Current holds.
					PvpBonusProgressTxt = $"{ProfileMgr.PvpBonusPkgProfile.Target}/{ProfileMgr.PvpBonusPkgProfile.Target}";
					Progress = 1f;
					break;
				case PvpBonusPkgState.WaitStart:
					CanReceive = false;
					// WaitStart writes only the reset-time text; the progress fields keep their
					// earlier values.
					PvpBonusTime = TimeFormatter.FormatTime(ProfileMgr.PvpBonusPkgProfile.ResetInTime, TimeFormatter.TimeUnitType.Auto);
					break;
			}
		}

        /// <summary>
        /// Set to true in the receive workflow's completion callback and never set back in this
        /// class, so after one successful receive this card ignores further taps.
        /// </summary>
        private bool banReceive = false;

        public void OnTapReceive()
        {
            if (banReceive) {
                return;
            }

            // The score chest must be claimed first; if it can be received, a tip naming it is
            // shown and nothing is requested.
            if (ProfileMgr.ScoreChestProfile.CanReceive)
            {
                var newChest = LocalizeUtils.GetChestName(ProfileMgr.ScoreChestProfile.Chest.Id);
                string tip = LanguageManager.GetValue("ReceiveScoreChestFirst", newChest);
                TipsMgr.Inst.Create(tip, Color.white);
                return;
            }
                var boxId = CfgDataCollection.GetPvpBonusPkgCfgData().BoxId;
                // The flag is raised before the workflow, so RefreshPvpBonus does nothing until
                // the completion callback below lowers it.
                MonoSingleton<StatusManager>.Inst.DailyTaskDelayChangeState = true;
                // On completion: block further taps, show the score tip at ScorePos, lower the
                // delay flag, then call Refresh. Refresh updates only the score and description,
                // so the state fields change only on a later RefreshPvpBonus call.
                PageHepler.Workflow_ReceivePvPChest(()=>{
                    banReceive = true;
                    TipsMgr.Inst.CreateRewardTip("RW_Icon_MissionPoints", "+" + this.Score, ScorePos);
                    MonoSingleton<StatusManager>.Inst.DailyTaskDelayChangeState = false;
                    Refresh();
                });
        }
    }
}
