/*
 * Describes one plane's configuration, built from a '|'-separated text row whose columns are found
 * by header name, plus checks for whether the plane is currently offered as a push plane. The
 * constructor reads each named column through CfgDataUtils.GetParam and converts it to an int,
 * float, enum, cost or unlock timestamp. IsPushPlane depends on the availability kind, and for
 * timed planes calls IsAfterUnlockDate, which compares that timestamp with the current time.
 */
using System;
using System.Collections.Generic;

namespace Dravinix
{
	/// <summary>
	/// 飞机Etc数据
	/// </summary>
	[System.Serializable]
	public class PlaneEtcInfo
	{
		/// <summary>
		/// 飞机ID
		/// </summary>
		public string ID;

		/// <summary>
		/// 是否开放
		/// </summary>
		public bool IsOpen;

		/// <summary>
		/// 类别
		/// </summary>
		public PlaneCategory Category;

		/// <summary>
		/// 推送属性
		/// </summary>
		public PlaneNature Nature;

		/// <summary>
		/// 排序，越大越好（棄用）
		/// </summary>
		public int Ord;

		/// <summary>
		/// 推送角标排序，数字越大，排序越前
		/// </summary>
		public int PushOrd;

		/// <summary>
		/// 飞机可获取方式
		/// </summary>
		public PlaneAvailableLimit AvailableLimt;

		/// <summary>
		/// 解锁条件，隐藏机，unlockType为Win时有效，表示击落隐藏机的数量
		/// </summary>
		public PlaneUnlockType UnlockType;

		/// <summary>
		/// 解锁参数，unlockType不为“无”时，为消耗金币数量
		/// </summary>
		public int UnlockArg;

		/// <summary>
		/// 推送礼包售价
		/// </summary>
		public ResCost Price;

		/// <summary>
		/// 单次飞机源石消耗
		/// </summary>
		public ResCost Cost;

		/// <summary>
		/// “攻微预算”（高级机排放单）每台舰载机升级价格
		/// </summary>
		public ResCost AdvCost;

		/// <summary>
		/// 舰载机出击时大小比例（新国首页界面舰载机大小用config里的数值乘以1.5）
		/// </summary>
		public float Scale;

		/// <summary>
		/// 推送礼包給予的假圖紙id
		/// </summary>
		public int GiveBlueprint;

		/// <summary>
		/// 假圖紙掉落概率
		/// </summary>
		public float BpDropProb;

		/// <summary>
		/// 假圖紙改造消耗
		/// </summary>
		public ResCost ReCost;

		/// <summary>
		/// 可解锁的具体日期
		/// </summary>
		public int UnlockDateTime;

		/// <summary>
		/// 卖出之后获得金币数量
		/// </summary>
		public int SellGold;
		
		/// <summary>
		/// 二级商店开售某项舰载机的价格
		/// </summary>
		public ResCost SecBuyCost;

		/// <summary>
		/// 本机成长值系数
		/// </summary>
		public int PlaneCharDevScale;

		/// <summary>
		/// 机数（用来记录该飞机3个特殊AI的提示图片ai）
		/// </summary>
		public int PlaneCharCnt;


        /// <summary>
        /// 积分修正（即飞机与基础值的比例）
        /// </summary>
        public float ScoreFix;

		// 科技属性强化的价格比例，目前使用EquipPriceScale作为科技属性强化基准价格比例
		public float TechPriceScale = 1.0f;
		// 舰载机属性强化的价格比例，只有pushPlane使用
		public float EquipPriceScale = 1.0f;

		/// <summary>
		/// 构造函数，用于解析表头对应的文本
		/// </summary>
		/// <param name="item">item.</param>
		/// <param name="headers">Headers.</param>
		public PlaneEtcInfo(string item, IList<string> headers)
		{
			// With null headers nothing is parsed: ID stays null, numbers stay 0, enums take their
			// zero value, and the two price scales keep 1.0.
			if (headers == null)
			{
				UnityEngine.Debug.LogError("解析表头失败");
				return;
			}
			// The row is split on '|' and each value is then fetched from these parts by its
			// header name.
			string[] prop = item.Split('|');
			ID = CfgDataUtils.GetParam(prop, headers, "code");
			// Only a value parsing to exactly 1 opens the plane.
			IsOpen = CfgDataUtils.TryParseInt(CfgDataUtils.GetParam(prop, headers, "open")) == 1;
			// Enum.Parse throws ArgumentException when the text is neither a member name nor a
			// number, so one bad cell aborts the whole row.
			Category = (PlaneCategory)Enum.Parse(typeof(PlaneCategory), CfgDataUtils.GetParam(prop, headers, "cat"));
			Nature = (PlaneNature)Enum.Parse(typeof(PlaneNature), CfgDataUtils.GetParam(prop, headers, "nat"));
			Ord = CfgDataUtils.TryParseInt(CfgDataUtils.GetParam(prop, headers, "ord"));
			PushOrd = CfgDataUtils.TryParseInt(CfgDataUtils.GetParam(prop, headers, "pushOrd"));
			AvailableLimt = (PlaneAvailableLimit)Enum.Parse(typeof(PlaneAvailableLimit), CfgDataUtils.GetParam(prop, headers, "avl"));
			UnlockType = (PlaneUnlockType)Enum.Parse(typeof(PlaneUnlockType), CfgDataUtils.GetParam(prop, headers, "ulkt"));
			UnlockArg = CfgDataUtils.TryParseInt(CfgDataUtils.GetParam(prop, headers, "ulka"));
			Scale = CfgDataUtils.TryParseFloat(CfgDataUtils.GetParam(prop, headers, "scale"));
			// These assignments replace the 1.0 initial scales with whatever the column parses to.
			TechPriceScale = CfgDataUtils.TryParseFloat(CfgDataUtils.GetParam(prop, headers, "tps"));
			EquipPriceScale = CfgDataUtils.TryParseFloat(CfgDataUtils.GetParam(prop, headers, "eps"));
			GiveBlueprint = CfgDataUtils.TryParseInt(CfgDataUtils.GetParam(prop, headers, "iBp"));
			BpDropProb = CfgDataUtils.TryParseFloat(CfgDataUtils.GetParam(prop, headers, "bp"));
			// Cost columns are passed to ParseResCost with ':' as the separator between their
			// parts.
			Price = CfgDataUtils.ParseResCost(CfgDataUtils.GetParam(prop, headers, "price"), ':');
			Cost = CfgDataUtils.ParseResCost(CfgDataUtils.GetParam(prop, headers, "cost"), ':');
			AdvCost = CfgDataUtils.ParseResCost(CfgDataUtils.GetParam(prop, headers, "advCost"), ':');
			ReCost = CfgDataUtils.ParseResCost(CfgDataUtils.GetParam(prop, headers, "reCost"), ':');
			// The parsed date, or TimeManager.UNIX_START when it cannot be parsed, is turned into
			// seconds since the Unix epoch; the int cast drops any fractional second.
			UnlockDateTime = (int)(CfgDataUtils.TryParseDateTime(CfgDataUtils.GetParam(prop, headers, "date"), TimeManager.UNIX_START) - new DateTime(1970, 1, 1)).TotalSeconds;
			SellGold = CfgDataUtils.TryParseInt(CfgDataUtils.GetParam(prop, headers, "sellGold"));
			SecBuyCost = CfgDataUtils.ParseResCost(CfgDataUtils.GetParam(prop, headers, "secBuyCost"), ':');
			PlaneCharDevScale = CfgDataUtils.TryParseInt(CfgDataUtils.GetParam(prop, headers, "devCharScale"));
            ScoreFix = CfgDataUtils.TryParseFloat(CfgDataUtils.GetParam(prop, headers, "scoreFix"));
            PlaneCharCnt = CfgDataUtils.TryParseInt(CfgDataUtils.GetParam(prop, headers, "planeCharCnt"));
        }

		/// <summary>
		/// 是否为推送舰载机
		/// </summary>
		/// <value><c>true</c> if this instance is push plane; otherwise, <c>false</c>.</value>
		public bool IsPushPlane(bool ignoreUnlockDate = false)
		{
			// Push-availability planes qualify unconditionally.
			if (AvailableLimt == PlaneAvailableLimit.push)
				return true;
			
			// Timed planes qualify once their unlock date has passed, or at once when
			// ignoreUnlockDate is true.
			if (AvailableLimt == PlaneAvailableLimit.time)
				return ignoreUnlockDate || IsAfterUnlockDate();

			// Gift planes qualify only with a non-zero PushOrd; every other availability kind
			// returns false.
			return AvailableLimt == PlaneAvailableLimit.gift && PushOrd != 0;
		}

		/// <summary>
		/// 是否超过解锁日期
		/// </summary>
		/// <returns><c>true</c> if this instance is after unlock date; otherwise, <c>false</c>.</returns>
		public bool IsAfterUnlockDate()
		{
			double nowUnixTime;
			// During play the time comes from TimeManager.Inst.ClientTrustyNowTimeUnix; outside
			// play mode it is computed from the local DateTime.Now relative to
			// TimeManager.UNIX_START.
			if(UnityEngine.Application.isPlaying)
				nowUnixTime = TimeManager.Inst.ClientTrustyNowTimeUnix;
			else
				nowUnixTime = (DateTime.Now - TimeManager.UNIX_START).TotalSeconds;

			// Strictly greater, so at the exact unlock second the plane is not yet unlocked.
			if(nowUnixTime > UnlockDateTime)
				return true;
			
			return false;
		}

		///重写ToString方法
		public override string ToString()
		{
			return CfgDataUtils.ToSimpleString(this);
		}
	}
}
