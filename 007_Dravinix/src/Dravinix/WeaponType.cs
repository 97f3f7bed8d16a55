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
        Null,
        // Named by the game's files; not listed above.
        BOMB = Bomb,
        CANNON = Cannon,
        // The loadouts WeaponRecordHelper restores: the planes' air weapon (missiles) and the forces' ground weapon (bombs).
        Force = Bomb,
        Laser = 5,
        LongRange = 6,
        MISSILE = Missile,
        Missle = Missile,
        NORMAL = 8,
        None = 9,
        Plane = Missile,
        SPECIAL = 11,
        Sidewinder = 12,
        SuperCannon = 13,
        bomb = Bomb,
        cannon = Cannon,
        machineGun = 14,
        missile = Missile,
        导弹 = Missile,
        炮弹 = Cannon,
    }
}
