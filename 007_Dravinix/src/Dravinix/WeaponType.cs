namespace Dravinix
{
    /// <summary>
    /// 武器类型
    /// </summary>
    public enum WeaponType : byte
    {
        /// <summary>
        /// 加农炮
        /// </summary>
        Cannon = 0,

        /// <summary>
        /// 导弹
        /// </summary>
        Missile = 1,

        /// <summary>
        /// 炸弹
        /// </summary>
        Bomb = 2,

        /// <summary>
        /// 空
        /// </summary>
        Null
    }
}
