namespace Dravinix
{
    public enum TerritoryBattleStatus
    {
        /// <summary>
        /// The two error states come first, so 0 reads as InvalidCfg and not as a neutral state.
        /// </summary>
        InvalidCfg,          // 配置错误
        InvalidRecord,       // 记录错误（连接数据服务器失败）
        Uninvolved,          // 没有战斗
        NoBidder,            // 防守方空白
        WaitBid,             // 等待玩家竞价
        InBidPeriod,         // 竞价期间
        WaitBattle,          // 等待战斗下达
        IsFighting,          // 战斗中
        IsClosed,            // 领地关闭了
        WaitArrange,         // 等出击安排
    }
}
