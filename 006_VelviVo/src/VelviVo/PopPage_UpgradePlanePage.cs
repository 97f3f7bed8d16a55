/*
 * Pop-up page that passes the "planeCode" parameter to its PopPage_UpgradePlanePageModel and has
 * the model rebuild every bound field on each bring-in or refresh.
 */
using UnityEngine;

namespace VelviVo
{
	public class PopPage_UpgradePlanePage : AbstractPage<PopPage_UpgradePlanePageModel>
	{
		public override void OnBringIn()
		{
			OnRefresh();
		}

		public override void OnCreate()
		{
			base.StandardModel.Title = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("UpgradePlaneLevel"));
		}

		public override void OnRefresh()
		{
            string planeCode = Param["planeCode"].ToString();
			StandardModel.PlaneCode = planeCode;
			StandardModel.RefreshPage();
		}

	}
}
