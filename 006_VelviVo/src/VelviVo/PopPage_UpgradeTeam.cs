/*
 * Pop-up for raising the team member limit by ten. Refresh picks the next size and its gold or
 * diamond cost. OnTapConfirm starts the purchase, and if the user is in a team and may edit it,
 * sends the new size to the server, then shows a tip, opens the team view and logs analytics.
 */
using UnityEngine;
using Dravinix;

namespace VelviVo
{
	public class PopPage_UpgradeTeam : AbstractPage
	{
		private int _targetNum;
		private ResCost _cost;

		#region UIBinding Properties
		[UIBinding]
		public string Title { get; set; }

		[UIBinding]
		public string Msg { get; set; }

		[UIBinding]
		public string CostIcon { get; set; }

		[UIBinding]
		public int CostVal { get; set; }

		[UIBinding]
		public bool MoneyEnough { get; set; }
		#endregion

		public override void OnCreate()
		{
			Title = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("UpgradeTeamTitle"));
		}

		public override void OnBringIn()
		{
			Refresh();
		}

		private void Refresh()
		{
			// Ten above the current count, kept between 10 and the configured maximum; 10 members
			// give 20, which is priced in gold.
			_targetNum = Mathf.Clamp(ProfileMgr.TeamProfile.TeamCount + 10, 10, CfgDataCollection.GetMiscCfgData().MaxTeamMembers);
			if (_targetNum == 20)
			{
				CostIcon = "Icon_Gold";
				CostVal = CfgDataCollection.GetMiscCfgData().UpgradeTeamGold;
				_cost = new ResCost("gold", CostVal);
				MoneyEnough = ResHelper.IsResEnough("gold", CostVal, false);
			}
			else
			{
				// A target of 30 gives stage 0 and UpgradeTeamDiamond; every other non-20 target,
				// including 40, gives a non-zero stage and UpgradeTeamDiamond2.
				int stage = (_targetNum - 30) / 10;

				CostIcon = "Icon_Diamond";
				CostVal = stage == 0 ? CfgDataCollection.GetMiscCfgData().UpgradeTeamDiamond : CfgDataCollection.GetMiscCfgData().UpgradeTeamDiamond2;
				_cost = new ResCost("diamond", CostVal);
				MoneyEnough = ResHelper.IsResEnough("diamond", CostVal, false);
			}

			Msg = LanguageManager.GetValue("UpgradeTeamMsg", _targetNum);
		}

		public void OnTapConfirm()
		{
			Singleton<PurchaseWorkflow>.Inst.StartPurchase(_cost,
				delegate
				{

					if (Singleton<UserProfile>.Inst.InTeam && ProfileMgr.TeamProfile.CanEditTeam(Singleton<UserProfile>.Inst.id))
					{
						Client.BlockedRequest("TeamLogic:UpdateTeamScaleWithNum", _targetNum).OnRequestSuccess(delegate (JsonRPCResult task)
						{
							MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("TeamExpanded", ProfileMgr.TeamProfile.TeamCount), Color.green);
							PageHepler.ShowMyTeam();
							global::GA.GameAnalysis.GA_UpgradeTeam(_cost);
						});
						return;
					}
					Debug.LogError("you are not in a team or not commander");
				}, null, null);

			// The page hides as soon as the purchase starts, without waiting for the callback,
			// which uses the _targetNum and _cost set by the last Refresh.
			Hide(true);
		}
	}
}
