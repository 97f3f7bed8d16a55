namespace Dravinix
{
    /// <summary>
    /// Attack and defend outcomes share one enum; values are positional from 0.
    /// </summary>
    public enum AirbaseBattleResult
    {
        AttackSuccess,  // 成功
        AttackFailed,   // 失败
        DefendSuccess,  // 防守方胜利
        DefendFailed,   // 防守方失败
    }
}
