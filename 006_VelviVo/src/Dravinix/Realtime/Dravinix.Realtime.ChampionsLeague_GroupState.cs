using System;

namespace Dravinix.Realtime
{
    [Serializable]
    public enum ChampionsLeague_GroupState
    {
        /// <summary>
        /// Waiting is 0; InBattle is pinned at 6, so BattleFinish through BattleInvalid are 7 to 9.
        /// </summary>
        Waiting,        // 等待
        InBattle = 6,   // 战斗中
        BattleFinish,   // 战斗完成
        QuickFinish,    // 战斗中断
        BattleInvalid,  // 战斗无效
        /// <summary>
        /// 99 stays apart from the running values so it never collides with them.
        /// </summary>
        Indeterminacy = 99, // 不确定性，战斗状态未知的异常状态，不同于Waiting的是，这个只是保底任务，表示数据上报成功，但是应答没收到
        // Named by the game's files; not listed above.
        Prepare = 100,
    }
}
