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
        MISSILE = Missile,
        SPECIAL = 11,
        BOMB = Bomb,
        cannon = Cannon,
        导弹 = Missile,
        炮弹 = Cannon,
        Plane = Missile,
        Laser = Bomb,
        CANNON = Cannon,
        // The loadouts WeaponRecordHelper restores: the planes' air weapon (missiles) and the forces' ground weapon (bombs).
        Force = Bomb,
        SuperCannon = Cannon,
        NORMAL = 8,
        machineGun = 14,
        None = 9,
        Missle = Missile,
        LongRange = Missile,
        bomb = Bomb,
        missile = Missile,
        Sidewinder = 12,
    }
}
