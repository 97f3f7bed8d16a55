namespace Dravinix
{
    /// <summary>
    /// 领地单挑类型
    /// 攻击/反击/AI挑战
    /// </summary>
    public enum AirbaseAttackType
    {
        /// <summary>
        /// Values are positional from 0; insert new kinds only at the end.
        /// </summary>
        Attack,     //攻击
        Revenge,    //反击
        AiAttack,   //AI挑战
        Challenge,  //自由挑战
        Eviction,   //勒令搬迁
        // Named by the game's files; not listed above.
        Mobilization = 5,
    }
}
