/*
 * Shared configuration shapes: a contract for market recommendation entries, three period-lookup
 * contracts for activity and share rewards, a period status enum, and plain data structs for
 * lottery exchange, lottery goods and simple task targets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    public interface IMarketRecConfig
    {
        ResCost Price { get; set; }
        RewardContentItem Reward { get; set; }
        int Limit { get; set; }
    }

    /// <summary>
    /// GetAllPeriod returns an array here, but the resource-reward and share-reward contracts below
    /// return a List, so callers cannot handle the three the same way.
    /// </summary>
    public interface ICommonActivityFightRwdCfgData
    {
        RewardTaskPeriod GetActivePeriod(System.DateTime dateTime);
        RewardTaskPeriod GetPeriod(int id);
        RewardTaskPeriod[] GetAllPeriod();
    }

    public interface ICommonActivityResRwdCfgData
    {
        RewardTaskPeriod GetActivePeriod(System.DateTime dateTime);
        RewardTaskPeriod GetPeriod(int id);
        List<RewardTaskPeriod> GetAllPeriod();
    }

    /// <summary>
    /// 分享报告
    /// </summary>
    public interface IShareRwdCfg
    {
        RewardSharePeriod GetActivePeriod(System.DateTime dateTime);
        RewardSharePeriod GetPeriod(int periodId);
        List<RewardSharePeriod> GetAllPeriod();
    }
    /// <summary>
    /// Every alias reuses the value of one of the three base members, so only 0, 1 and 2 exist.
    /// IsClosed equals Empty, the not-yet-open names equal AdvanceNotice, and the open-style names
    /// equal Active, so any check by value treats them as the same status.
    /// </summary>
    public enum PeriodStatus
    {
        Empty,
        AdvanceNotice,//预告期
        Active,//开始期
        // Named by the game's files; not listed above.
        BeginToStart = AdvanceNotice,
        Effective = Active,
        IsClosed = Empty,
        IsNotOpenYet = AdvanceNotice,
        IsOpen = Active,
        NotStarted = AdvanceNotice,
        OPEN = Active,
        Ongoing = Active,
        Open = Active,
        Running = Active,
        open = Active,
    }

    public struct SeasonLotteryExchangeCfgItem
    {
        public string identifier;
        public RewardContentItem rewardItem;
        public int costFragment;
        public int limit;
    }
	public struct SeasonLotteryGoodsCfgItem
    {
        public  string identifier;
        public RewardContentItem  rewardItem;
        public int weight;
    }
    public struct SimpleTaskTarget
    {
        /// <summary>
        /// 目标值
        /// </summary>
        public int target;
        /// <summary>
        /// 奖励
        /// </summary> 
        public string reward;
    }
}
