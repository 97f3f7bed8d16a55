/*
 * Applies anti-addiction limits read from ProfileMgr.AntiAddictionProfile. Check is a coroutine
 * meant to be yielded on. When the feature is on, the player is not real-name registered and no
 * play time is left, it waits int.MaxValue seconds, which in practice stalls the caller. IAPCheck
 * gates a purchase: in order, it applies the minimum age, the single-charge limit and the monthly
 * total limit. Each failed limit shows a tip and returns false. The purchase is allowed when the
 * feature is off or NeedCheckAntiAddiction returns false.
 */
using System.Collections;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
	public class AntiAddictionMgr : MonoSingletonAC<AntiAddictionMgr>
	{
		/// <summary>
		/// Players younger than this age cannot make any purchase.
		/// </summary>
		public static int CanNotChargeAge = 8;

		private bool _needWaitRealNameRegister;

		public IEnumerator Check()
		{
			if (ProfileMgr.AntiAddictionProfile.Open && !ProfileMgr.AntiAddictionProfile.RealNameRegisted
			                                         && ProfileMgr.AntiAddictionProfile.LeftPlayTime <= 0)
			{
				yield return new WaitForSeconds(int.MaxValue);
			}
		}
		
		
		public static bool IAPCheck(string productIdentifier)
		{
			if (ProfileMgr.AntiAddictionProfile.Open)
			{
				if(ProfileMgr.AntiAddictionProfile.NeedCheckAntiAddiction())
				{
					//是否没有充值权限
					if (ProfileMgr.AntiAddictionProfile.Age < CanNotChargeAge)
					{
						VelviVo.AntiAddictionConfirmPage.Show("Tip", "UnderagePaymentLimitTip", "GotIt", null,true,true);
						return false;
					}

					// The product lookup result is dereferenced directly, so the product id must
					// exist in the IAP config.
					float price = CfgDataCollection.GetIAPProductCfgData().GetProductWithProductId(productIdentifier).Price_CNY;
					
					var chargeLimit = CfgDataCollection.GetAntiAddictionInfoCfgData()
						.GetSingleChargeLimit(ProfileMgr.AntiAddictionProfile.Age);
					//超过充值限制
					if (price > chargeLimit)
					{
						VelviVo.AntiAddictionConfirmPage.Show("Tip", LanguageManager.GetValue("SingleChargeOverLimit", chargeLimit), "GotIt", null,true,true);
						return false;
					}

					// The monthly check counts this purchase as well. Example: 150 already spent
					// plus a price of 60 is over a limit of 200, so the purchase is blocked.
					var monthTotalLimit = CfgDataCollection.GetAntiAddictionInfoCfgData()
						.GetTotalChargeLimit(ProfileMgr.AntiAddictionProfile.Age);
					//超过月总充值限制
					if (price + ProfileMgr.AntiAddictionProfile.MonthTotalChargeMoney > monthTotalLimit)
					{
						VelviVo.AntiAddictionConfirmPage.Show("Tip", LanguageManager.GetValue("MonthTotalChargeOverLimit", monthTotalLimit), "GotIt", null,true,true);
						return false;
					}
				}
			}
			
			return true;
		}

		protected override void Construct()
		{
			gameObject.name = GetType().ToString();
		}

		protected override void Release()
		{

		}
	}
}
