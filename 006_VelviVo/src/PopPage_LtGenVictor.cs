/*
 * Drives the pop-up for the LtGenVictor mode. Refresh reads the mode profile and config and
 * derives a State: 1 open and not joined, 2 in progress, 3 chest to claim, 4 finished. State also
 * appears as 3 or 4 once the mode is closed. From that State it fills the stage reward track, the
 * chosen plane and the chest reward numbers. CalcRewards must run after State and CurWin are set,
 * which Refresh does at its end. The tap handlers act only in the states that allow them.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UIBinding;
using System;
using Dravinix;
using System.Collections.Generic;
using GA;

namespace VelviVo
{
	public class PopPage_LtGenVictor : PopPage_OfficerMission
	{
        /// <summary>
        /// Its name is also used as the key suffix for title, icon, description and stage reward
        /// lookups.
        /// </summary>
        public override Dravinix.Base.EF5.GameMode GameMode => Dravinix.Base.EF5.GameMode.LtGenVictor;

		int _boxId;
		int _minStage;
		int _maxStage;

		/// <summary>
		/// Reads the one-shot win flag without consuming it; TryPlayVictoryTween uses PopBool
		/// instead.
		/// </summary>
		protected override bool WillPlayVictoryTween() => SGData.GetBool("Mark_OneShot_WinLtGenVictor");
		protected override void Refresh(bool checkChoosePlanePage = false)
		{
			var mode = GameMode.ToString();
			this.Title = LanguageManager.GetValue("BATitle_" + mode).ToTitleUpper();
			TopIcon = UIDataUtils.GetMapActTopIconByGameMode(mode);
			Des = LanguageManager.GetValue("BADes_" + mode);

			var nowTime = TimeManager.Inst.ClientTrustyNowTime;
			_boxId = ProfileMgr.GM_LtGenVictorProfile.GetBoxId();
			_minStage = CfgDataCollection.GetModeChestRewardCfgData().GetMinChestLevel(_boxId);
			_maxStage =	CfgDataCollection.GetModeChestRewardCfgData().GetMaxChestLevel(_boxId);
			CurWin = ProfileMgr.GM_LtGenVictorProfile.Stage;
			MaxWin = CfgDataCollection.GetLtGenVictorCfgData().MaxStage;

			// Targets the next stage, kept in 1..MaxWin. Stage 0 gives 1, and a finished run stays
			// at MaxWin.
			var planeCatStage = Mathf.Clamp(ProfileMgr.GM_LtGenVictorProfile.Stage + 1, 1, MaxWin);
			LevelData = CfgDataCollection.GetLtGenVictorMissionCfgData().GetLevelData(planeCatStage);
			TargetCat = (PlaneCategory)Enum.Parse(typeof(PlaneCategory), LevelData.limitPlaneCat);

			List<int> stageList = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetRewardStageList(mode);
			int count = stageList.Count;
			for (int i = 0; i < count; i++)
			{
				StageRwdModel item = UIBindingHelper.GetItem<StageRwdModel>(i, this.StageRwdList);
				int rewardStage = stageList[i];
				RewardContentItem stageRewardDetail = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetStageRewardDetail(mode, rewardStage);
				item.Stage = rewardStage;
				// Places the marker along the track; stage 5 of MaxWin 20 gives 0.25.
				item.PosRate = (float)rewardStage / (float)MaxWin;
				item.Icon = UIDataUtils.GetRewardIcon(stageRewardDetail);
				item.Amount = stageRewardDetail.amount;
				StageRewardStatus stageRewardStatus = ProfileMgr.GM_LtGenVictorProfile.GetStageRewardStatus(rewardStage);
				if (stageRewardStatus == StageRewardStatus.NotAchieved)
				{
					item.State = 0;
				}
				else if (stageRewardStatus == StageRewardStatus.Achieved)
				{
					item.State = 1;
				}
				else
				{
					item.State = 2;
				}
			}
			// Drops leftover items beyond count from an earlier, longer list.
			PageHepler.RemoveMoreoutItem<Collection<StageRwdModel>>(count, StageRwdList);

            int resetTime;
			// A negative open status means the mode is closed. A remaining deferring period still
			// allows claiming (3); otherwise the page is done (4).
			if (CfgDataCollection.GetLtGenVictorCfgData().CalcOpenStatus(nowTime, out resetTime) < 0)
			{
				if (ProfileMgr.GM_LtGenVictorProfile.GetDeferringPeriod() > 0)
				{
					State = 3;	
					CheckHasAnyStageRwd();
				}
				else
				{
					State = 4;
				}
				LeftTime = string.Empty;
			}
			else if (ProfileMgr.GM_LtGenVictorProfile.IsJoined())
			{
                // Having passed the last stage with a box earned leaves only claiming (3) or done
                // (4), depending on whether the box was received.
                if (ProfileMgr.GM_LtGenVictorProfile.IsPassMaxStage() && ProfileMgr.GM_LtGenVictorProfile.IsGotRewardBox())
                {
                    if (ProfileMgr.GM_LtGenVictorProfile.IsReceivedBox())
	                {
		                State = 4;
	                }
                    else
                    {
                        State = 3;
                        CheckHasAnyStageRwd();
                    }
                }
                else
                {
                    State = 2;
                    string choosePlane = ProfileMgr.LocalUserProfile.GetChoosePlane_LtGenVictor(TargetCat);
                    CurChoosedPlane = choosePlane;
                    if (checkChoosePlanePage)
					{
						bool hasStageRwd = CheckHasAnyStageRwd();

						// Opens plane selection once, after 0.5 s, when no plane is chosen and no
						// stage reward is waiting; RemindChoosePlane blocks repeats.
						if (string.IsNullOrEmpty(choosePlane) && hasStageRwd == false && RemindChoosePlane == false)
						{
							Invoker.Inst.InvokeDelay(OnTapChoosePlane, 0.5f);
							RemindChoosePlane = true;
						}
						else
						{
							// Builds the usable planes from the owned ones plus any experiencing
							// planes not already in the list.
							var PlaneList = ProfileMgr.PlaneProfile.GetAllOwnedPlanes();
                            var PlaneList2 = ProfileMgr.SeasonManualProfile.GetExperiencingPlaneList();
                            for (int i = 0; i < PlaneList2.Count; i++)
                            {
                                var plane = PlaneList2[i];
                                if (PlaneList.Contains(plane) == false)
                                {
                                    PlaneList.Add(plane);
                                }
                            }
							var In = false;
							// In is true only when the chosen plane is not usable but a usable
							// plane shares its category; then the choice is cleared.
							if (PlaneList.Contains(choosePlane) == false)
							{
								var PlaneCat = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(choosePlane);
								foreach (var PlaneItem in PlaneList)
								{
									if (CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(PlaneItem) == PlaneCat)
									{
										In = true;
										break;
									}
								}
							}
							if (In)
							{
								CurChoosedPlane = string.Empty;
								PlaneName = string.Empty;
							}
							else
							{
								CurChoosedPlane = choosePlane;
								PlaneName = LocalizeUtils.GetPlaneName(choosePlane);
							}
						}
					}
					else
					{
						PlaneName = string.IsNullOrEmpty(choosePlane) ? string.Empty : LocalizeUtils.GetPlaneName(choosePlane);
					}
                }
            }
			else
			{
				State = 1;
				LeftTime = TimeFormatter.FormatTime((double)resetTime, TimeFormatter.TimeUnitType.ShowDHMS).FormatStringHighlight("#ffffff");
			}


			if (State == 3)
			{
				// Hides the close button while a chest is waiting, so the page is left through
				// receiving it.
				this.HideCloseBtn = true;
			}
			else
			{
				this.HideCloseBtn = false;
			}

            // Skipped while the victory tween runs.
            if (!IsPlayVictoryTween)
            {
                this.Progress = (float)CurWin / (float)MaxWin;
            }
			this.ProgressStr = LanguageManager.GetValue("StageCompleted", CurWin, MaxWin);
			CalcRewards();
		}

		/// <summary>
		/// Finds the first track item whose reward is achieved but not claimed and returns whether
		/// one exists. HasStageRwd and CurStageRwdModel are set only when one is found.
		/// </summary>
		protected override bool CheckHasAnyStageRwd()
		{
			var Status = false;
			for (var i = 0; i < this.StageRwdList.Count; ++i)
			{
				var Item = this.StageRwdList.GetItem(i);
				if (ProfileMgr.GM_LtGenVictorProfile.GetStageRewardStatus(Item.Stage) == StageRewardStatus.Achieved)
				{
					HasStageRwd = true;
					CurStageRwdModel = Item;
					Status = true;
					break;
				}
			}
			return Status;
		}
		
		void CalcRewards()
		{
			var Value = CfgDataCollection.GetModeChestRewardCfgData().GetModeChestTotalReward(_boxId, _minStage);
			var Upper = CfgDataCollection.GetModeChestRewardCfgData().GetModeChestTotalReward(_boxId, _maxStage);
			// Before progress (State 0 or 1), the page shows the chest at the minimum and maximum
			// levels.
			if (this.State <= 1)
			{
				CurGold = Value.goldNum;
				CurBp = Value.blueprintNum;
				CurChip = Value.chipNum;

				NextGold = Upper.goldNum;
				NextBp = Upper.blueprintNum;
				NextChip = Upper.chipNum;
			}
			else
			{
				// Keeps the stage in the chest range; with min 3, max 10 and CurWin 1 it uses 3.
				// "Next" is then the gain from upgrading.
				var Stage = Mathf.Clamp(this.CurWin, _minStage, _maxStage);
				var Value1 = CfgDataCollection.GetModeChestRewardCfgData().GetModeChestTotalReward(_boxId, Stage);
				CurGold = Value1.goldNum;
				CurBp = Value1.blueprintNum;
				CurChip = Value1.chipNum;

				var Next = CfgDataCollection.GetModeChestRewardCfgData().GetChestUpgradeRewardDiff(_boxId, Stage);
				NextGold = Next.goldNum;
				NextBp = Next.blueprintNum;
				NextChip = Next.chipNum;
			}
		}

		protected override int GetPeriodId(DateTime now, out int restTime)
		{
			return CfgDataCollection.GetLtGenVictorCfgData().CalcOpenStatus(now, out restTime);
		}

        public void OnTapJoin()
        {
			if (PageHepler.CheckReputation() == false)
			{
				return;
			}
			// Joining is only possible from the not-joined state, after the reputation check
			// passes.
			if (State == 1)
			{
				ProfileMgr.GM_LtGenVictorProfile.JoinLtGenVictor();	
			}
		}

		public void OnTapReceive()
		{
			// Taps before the bring-in finishes are ignored.
			if (!IsFinishedBringIn)
			{
				return;
			}
			if (State >= 3 && !ProfileMgr.GM_LtGenVictorProfile.IsReceivedBox())
			 {
			 	ProfileMgr.GM_LtGenVictorProfile.ReceiveLtGenVictorBox();
			 	Hide();
			 }
		}

		protected override void TryPlayVictoryTween()
		{
            if (SGData.PopBool("Mark_OneShot_WinLtGenVictor"))
            {
				 StartCoroutine(nameof(PlayVictoryTween));
            }
		}
	}
}
