namespace Dravinix
{
    /// <summary>
    /// 弹药属性
    /// </summary>
    public enum WeaponPropertyType : int
    {
        /// <summary>
        /// 加农炮 - 伤害
        /// </summary>
        CDmg = 0,

        /// <summary>
        /// 加农炮 - 准确度
        /// </summary>
        CPrecision,

        /// <summary>
        /// 加农炮 - 过热射击次数
        /// </summary>
        CHotThreshold,

        /// <summary>
        /// 加农炮 - 射程
        /// </summary>
        CFireRng,

        /// <summary>
        /// 加农炮 - 无过热间隔
        /// </summary>
        CColdSpd,

        /// <summary>
        /// 加农炮 - 穿甲
        /// </summary>
        CPierceDmg,

        /// <summary>
        /// 导弹 - 伤害
        /// </summary>
        MDmg,

        /// <summary>
        /// 导弹 - 速度
        /// </summary>
        MSpd,

        /// <summary>
        /// 导弹 - 追踪率
        /// </summary>
        MTraceAbility,

        /// <summary>
        /// 导弹 - 角速度
        /// </summary>
        MAcc,

        /// <summary>
        /// 导弹 - 有效追踪角度
        /// </summary>
        MTraceAngMax,

        /// <summary>
        /// 导弹 - 锁定距离
        /// </summary>
        MLockRng,

        /// <summary>
        /// 导弹 - 射击间隔
        /// </summary>
        MReloadSpd,

        /// <summary>
        /// 导弹 - 麻痹伤害
        /// </summary>
        MElecDmg,

        /// <summary>
        /// 导弹 - 附加参数
        /// </summary>
        MParamY,

        /// <summary>
        /// 导弹 - 追踪率,引爆范围内产生活性区域后,额外的追踪率
        /// </summary>
        MTraceAbilityAdd,

        /// <summary>
        /// 炸弹 - 伤害
        /// </summary>
        BDmg,

        /// <summary>
        /// 炸弹 - 准确度
        /// </summary>
        BPrecision,

        /// <summary>
        /// 炸弹 - 爆炸范围
        /// </summary>
        BBlastArea,
        
        /// <summary>
        /// 炸弹 - 重量
        /// </summary>
        BGravity,

        /// <summary>
        /// 炸弹 - 射击间隔
        /// </summary>
        BReloadSpd,

        /// <summary>
        /// BReloadSpd is 20, so this explicit 21 equals what NULL would get implicitly. It can
        /// therefore serve as a count of the real properties. A new property added before NULL
        /// without renumbering would also take 21, and C# would accept two names for the same
        /// value. The C, M and B prefixes group the properties by Cannon, Missile and Bomb in
        /// WeaponType.
        /// </summary>
        NULL = 21,
        // Named by the game's files; not listed above.
        BigNodeExtraBonus = 22,
        BlastBulletspeedAdd = 23,
        BombDamgeAdd = 24,
        BulletDamageAdd = 25,
        BulletSpeedAdd = 26,
        ChopBulletspeedAdd = 27,
        LightningProb = 28,
        LongReachSpeed = 29,
        MissileBulletAdd = 30,
        MissileParamY = 31,
        MissileTraceAbilityAdd = 32,
        MoveSpeedAdd = 33,
        None = 34,
        ReloadCdDecrease = 35,
        RicochetProb = 36,
        SmallNodeExtraBonus = 37,
        SpeedBulletspeedAdd = 38,
        SubBombDamageAdd = 39,
        SubBulletDamageAdd = 40,
        SubBulletSpeedAdd = 41,
        SubMissileDamageAdd = 42,
        SubMoveSpeedAdd = 43,
        ThreeBulletspeedAdd = 44,
        TwinBulletspeedAdd = 45,
        attrAtk = 46,
        attrDef = 47,
        attrHp = 48,
        attrStr = 49,
        bombExploreTime = 50,
        bombFlyHeight = 51,
        bombRadius = 52,
        capCrit = 53,
        missileScanAngle = 54,
        missileScanDis = 55,
        missileScanResetProb = 56,
    }
}
