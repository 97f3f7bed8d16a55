/*
 * Keeps the player's blueprint count for each plane code, fills it from a JSON object in Load, and
 * changes it locally through AddBlueprint and SubBlueprint. Both of those read through
 * GetOwnBlueprint, so a code that is not present counts as zero. CanRequestOnPlane checks config
 * tables and other profiles to decide whether a blueprint request is allowed, and gives a numeric
 * reason when it is not. The two redeem methods pass their arguments to server calls and return
 * the pending result.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Dravinix
{
	public class BlueprintProfile : JsonProfile, IProfile
	{
		private Dictionary<string, int> _dataDic = new Dictionary<string, int>();

		#region Virtual Methods
		protected override void Load(string json)
		{
			_dataDic.Clear();

			try
			{
				Dictionary<string, object> content = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
				if (content != null)
				{
					foreach (var item in content)
					{
						// Each value is parsed through its string form. If a value fails to parse,
						// the exception skips the remaining entries, and the ones already stored
						// are kept.
						_dataDic[item.Key] = int.Parse(item.Value.ToString());
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
		}
		#endregion

		/// <summary>
		/// 获取飞机图纸数量
		/// </summary>
		/// <param name="planeCode"></param>
		/// <returns></returns>
		public int GetOwnBlueprint(string planeCode)
		{
			int curAmount;
			if (_dataDic.TryGetValue(planeCode, out curAmount) == false)
			{
				curAmount = 0;
			}
			return curAmount;
		}

        #region AddBlueprint
        /// <summary>
        /// 添加飞机图纸
        /// </summary>
        /// <param name="planeCode"></param>
        /// <param name="addAmount"></param>
        /// <returns></returns>
        public void AddBlueprint(string planeCode, int addAmount)
		{
			var curAmount = GetOwnBlueprint(planeCode);
			// This also works for a code that is not present, because the read gives 0: adding 3
			// to an unknown code stores 3.
			_dataDic[planeCode] = curAmount + addAmount;
		}
		#endregion

		#region SubBlueprint
		/// <summary>
		/// 使用飞机图纸
		/// </summary>
		/// <param name="planeCode"></param>
		/// <param name="subAmount"></param>
		/// <returns></returns>
		public bool SubBlueprint(string planeCode, int subAmount)
		{
			var curAmount = GetOwnBlueprint(planeCode);
			// Partial spending is refused: holding 2 and asking for 5 returns false and leaves the
			// count unchanged.
			if (curAmount < subAmount)
			{
				return false;
			}

			_dataDic[planeCode] = curAmount - subAmount;
			return true;
		}
        #endregion

        #region CanRequestOnPlane
        /// <summary>
        /// 是否可以请求图纸
        /// </summary>
        /// <param name="planeCode"></param>
        /// <param name="reason">原因ID</param>
        /// <returns></returns>
        public bool CanRequestOnPlane(string planeCode, out int reason)
		{
			// Reason stays 0 when the plane has no config entry.
			reason = 0;
			PlaneEtcInfo plane = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
			if (plane == null)
			{
				return false;
			}

			// The checks run in order, and each refusal sets its own reason: 3 for a rank limit of
			// zero or less in this category, 4 for a full level or a count at the level's cap, and
			// 5 when neither the plane nor a usable egg plane is owned.
			int curMedal = CfgDataCollection.GetRankEtcCfgData().GetRank(Singleton<UserProfile>.Inst.Medal);
			if (CfgDataCollection.GetRankEtcCfgData().GetBpRequestLimit(curMedal, plane.Category) <= 0)
			{
				reason = 3;
				return false;
			}

			int curBlue = ProfileMgr.BlueprintProfile.GetOwnBlueprint(planeCode);
			int curLevel = ProfileMgr.PlaneLevelProfile.GetPlaneLevel(planeCode);
			int maxBlue = CfgDataCollection.GetPlaneUpgradeCfgData().GetMaxBlueprint(plane.Category, curLevel);
			if (ProfileMgr.PlaneLevelProfile.IsLevelFull(planeCode) || curBlue >= maxBlue)
			{
				reason = 4;
				return false;
			}

			if (!ProfileMgr.PlaneProfile.IsPlaneOwned(planeCode) && !ProfileMgr.EggPlaneProfile.HasUsableEggPlane(planeCode))
			{
				reason = 5;
				return false;
			}

			return true;
		}
		#endregion

		#region UseBpRedeemCard
		public Cysharp.Threading.Tasks.UniTask<JsonRPCResult> UseBpRedeemCard(string resId, string planeCode)
        {
			return Client.BlockedRequest("PlaneLogic:UseBpRedeemCard", resId, planeCode);
		}
		#endregion

		#region UseBpRedeemScroll
		public Cysharp.Threading.Tasks.UniTask<JsonRPCResult> UseBpRedeemScroll(string resId, string planeCode)
		{
			return Client.BlockedRequest("PlaneLogic:UseBpRedeemScroll", resId, planeCode);
		}
        #endregion
    }
}
