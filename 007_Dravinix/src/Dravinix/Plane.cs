/*
 * Plane classification enums: PlaneCategory covers grades and service branches, PlaneAttrType
 * attribute ids, PlaneNature roles and PlaneUnlockType unlock conditions. Each mixes an implicitly
 * numbered head, where a member's value is its position, with explicit or aliased extras, so the
 * head's line order fixes its numbers. Several names differ only in case or spelling yet carry
 * different values, such as Attacker 17 and ATTACKER 14, or Agility 0 and Agile 5 in PlaneNature.
 * Code and data must agree on the number, not on a name that looks right.
 */
namespace Dravinix
{
    public enum PlaneCategory
    {
        /// <summary>
        /// None is -1, so C becomes 0 and is what default(PlaneCategory) and an unset field hold,
        /// not None.
        /// </summary>
        None = -1,  // 未知
        C,
        B,
        A,
        S,
        S2,
        X,
        X2,
        X3,
        X4,
        /// <summary>
        /// Air continues the count at 9, then Army 10, Navy 11 and End 12; adding a grade above Air
        /// would move all of these.
        /// </summary>
        Air, // 空军
        Army, // 陆军
        Navy, // 海军
        End,
        // Named by the game's files; not listed above.
        ANY = 13,
        /// <summary>
        /// ANY 13 follows End 12 directly, so End is not the largest value and a bound taken from
        /// End excludes every member listed below it.
        /// </summary>
        ATTACKER = 14,
        Ace = 15,
        AnyPlane = 16,
        Attacker = 17,
        BasePlane1 = 18,
        Bomb = 19,
        Bomber = 20,
        Buffer = 21,
        Campaign = 22,
        CampaignFinal = 23,
        CampaignUltimateFinal = 24,
        CampaignUltimateNormal = 25,
        Confuse = 26,
        Default = 27,
        Elite = 28,
        F = 29,
        /// <summary>
        /// FIGHTER 30 and Fighter 32, HEAVY 35 and Heavy 36, and Normal 43 and normal 60 are
        /// separate values, so a case-insensitive Enum.Parse cannot be relied on to pick between
        /// them.
        /// </summary>
        FIGHTER = 30,
        FarPlane = 31,
        Fighter = 32,
        Flagship = 33,
        H = 34,
        HEAVY = 35,
        Heavy = 36,
        Light = 37,
        Limitless = 38,
        LowLevel = 39,
        MAIL = 40,
        Medium = 41,
        Mine = 42,
        Normal = 43,
        Normal_B = 44,
        Null = 45,
        Old1 = 46,
        P = 47,
        Plane = 48,
        PlaneSwitch = 49,
        STEALTH = 50,
        SuperHeavy = 51,
        Super_A = 52,
        Ultra_S = 53,
        Unknown = 54,
        _500 = 55,
        advanced = 56,
        airplane = 57,
        hero = 58,
        invalid = 59,
        normal = 60,
        special = 61,
    }

    /// <summary>
    /// 一行8个内置类型
    /// </summary>
    public enum PlaneAttrType
    {
        /// <summary>
        /// None is 0 and the implicitly numbered head runs from Agility 1 to BGravity 61; each
        /// trailing number in the comments is that position.
        /// </summary>
        None = 0,

        // 机动属性分支
        Agility,            //机动性                         1
        /// <summary>
        /// Values here are positional, so inserting or removing a line before BGravity shifts every
        /// later id and leaves the trailing numbers wrong; a new line above Armor would make Armor
        /// 3 and BGravity 62.
        /// </summary>
        Armor,              //飞机装甲(伤害吸收量)           2
        MDmg,               //飞机导弹伤害                   3
        MReloadSpd,         //飞机导弹重装速度               4
        MLockRng,           //飞机导弹追踪距离               5
        MLockSpd,           //飞机导弹锁定速度               6
        CritProb,           //飞机暴击概率                   7
        MTraceAbility,      //飞机导弹追锁能力               8

        MSpd,               //飞机导弹飞行速度               9
        MAcc,               //飞机导弹飞行加速度             10
        MTraceAngMax,       //飞机导弹最大追锁角度           11
        MElecDmg,           //飞机导弹电磁伤害(避免敌机开挂) 12
        MPrecision,         //飞机导弹触发精准率             13
        CDmg,               //飞机炮弹伤害                   14
        CHotThreshold,      //飞机炮弹枪管过热阈值           15
        CColdSpd,           //飞机炮弹枪管散热速度           16

        CFireRng,           //飞机炮弹有效射程               17
        CPrecision,         //飞机炮弹触发精准率             18
        CSpd,               //飞机炮弹发射速度               19
        CPierceDmg,         //飞机炮弹穿甲伤害               20
        CFreq,              //飞机炮膛射出数值大小           21
        Speed,              //飞机巡航速度                   22
        Acc,                //飞机加速度                     23
        Energy,             //飞机总体能量                   24

        EnergyRec,          //飞机回能速度                   25
        EnergyEffic,        //飞机能量效率                   26

        //以下为配置表百分半百分数
        eMTraceAbilityRdc,  //降低反追锁能力                 27

        /// <summary>
        /// DodgeMotionSpd is 28 only because eMTraceAbilityRdc above it takes 27 implicitly.
        /// </summary>
        DodgeMotionSpd,     //闪避机动的速度                 28
        CDmgRdc,            //降低炮弹伤害    (减免)         29
        MDmgRdc,            //降低导弹伤害    (减免)         30
        eMLockRngRdc,       //降低反追锁距离                 31
        eMLockSpdRdc,       //降低反追锁速度                 32

        //---------C----------
        ArmorRec,           // 装甲回复                      33
        LowEnergy_EnergyRec,//低能量状态时：能量恢复效率     34
        HighEnergy_DmgRdc,  //高能量池状态时：受击伤害减免效果35
        Aero_DmgRdc,        //空翻完成后：受击伤害减免效果    36
        LowArmor_DmgRdc,    //低装甲状态时：受击伤害减免效果  37

        HightEnergy_Atk,//高能量池状态时：炮弹&导弹伤害系数 38
        HighArmor_EnergyRec,//高装甲状态时：能量恢复效率    39

        SpeedScaleOnClimb,  //爬升时：来自能量的速度系数     40
        EnergyConsumeSubScaleOnAcc,  //加速时：能量消耗系数  41
        SpeedDownScaleOnDecelerate, //减速时：减速比例        42

        /// <summary>
        /// The stunt ids form two parallel blocks in the same order, All, Roll, Pitch and Backflip:
        /// range scales 43 to 46 and energy scales 47 to 50. The energy id for a stunt is therefore
        /// its range id plus 4.
        /// </summary>
        AllStuntRangeAddScale, //        43
        RollStuntRangeAddScale, //       44
        PitchStuntRangeAddScale, //      45
        BackflipStuntRangeAddScale, //   46

        AllStuntEnergySubScale,     //   47
        RollStuntEnergySubScale, //       48
        PitchStuntEnergySubScale, //      49
        BackflipStuntEnergySubScale, //   50

        /// <summary>
        /// Teammate bonuses come in triples of the same shape: missile trace 51 to 53 and cannon
        /// precision 54 to 56, each as teammate scale, scale from teammates, and area.
        /// </summary>
        TeammateMTraceAbilityAddScale, //            51
        MTraceAbilityAddScaleByTeammate, //          52
        TeammateMTraceAbilityAddArea, //             53

        TeammateCPrecisionAddScale, //               54
        CPrecisionAddScaleByTeammate, //             55
        TeammateCPrecisionAddArea,  //               56

        /// <summary>
        /// 机能炸弹伤害
        /// </summary>
        BDmg, //                                     57
        /// <summary>
        /// 机能炸弹精准率
        /// </summary>
        BPrecision,//                                58
        /// <summary>
        /// 机能炸弹爆破范围
        /// </summary>
        BBlastArea,//                                59
        /// <summary>
        /// 机能炸弹重装速度
        /// </summary>
        BReloadSpd,//                                60
        /// <summary>
        /// 机能炸弹坠速 
        /// </summary>
        BGravity,//                                  61
        // Named by the game's files; not listed above.
        MissileLockRange = 190,
        /// <summary>
        /// Beyond 61 every member carries an explicit value or alias between 62 and 273, in no
        /// particular order, so line position no longer matters but the values must stay fixed.
        /// </summary>
        BigNodeRateW = 82,
        ElectronicInterferenceReduction = 139,
        INCENDIARY_DAMAGE_ADDITION = 163,
        HPLessThanX = 158,
        Empty = 140,
        WPM_AM_HIT_COUNT = 258,
        Maneuverability = 173,
        BombBlastArea = 88,
        FireRate = 153,
        HPBiggerThanX = 157,
        EnergyAddPerSec = 148,
        DeHatter = 131,
        /// <summary>
        /// The suffix in names such as Att15 is not the value: Att10 is 68, Att13 is 69, Att15 is
        /// 70 and Att17 is 71.
        /// </summary>
        Att15 = 70,
        EnemyHitPlaneMaxEnergy2 = 143,
        CannonPerSecFireSparkCount = 120,
        MissileElecDamage = 185,
        DodgeRecover_Time = 135,
        EnemyFocusReduceEvade = 141,
        ShieldRegen = 219,
        MaximumSpeed = 177,
        PlaneArmor = 207,
        Sp16Loss = 223,
        CannonOverheatThreshold = 118,
        HpRegen = 162,
        Sp22Increase = 230,
        WPM_FP_COUNT = 270,
        BombRange = 95,
        PowerRegen = 214,
        BlastBomb_Radius = 85,
        WPM_AM_SCANDIST = 262,
        BombPrecision = 94,
        EnemyHitPlaneMaxMoveSpeed2 = 145,
        SpBombAttack = 235,
        CoolDownTime = 128,
        SmallNodeExtraBonus = 222,
        CannonSize = 124,
        DodgeRecover = 134,
        BulletSpeed59 = 108,
        BigNodeRateY = 83,
        WPM_AP_PROB_ATK_AIR_TO_FIGHTER_UD = 267,
        EXPLOSION_RATIO = 137,
        BulledAttr_SpeedAdd = 104,
        BigNodeRateP = 80,
        SpBulletKill = 237,
        ACT = 62,
        SpRecovery = 243,
        HP = 156,
        Sp23Reduction = 232,
        SpSpeed = 244,
        BossEnergyRecover = 99,
        /// <summary>
        /// BulletSpeed57 is 106, not 57; the run from BulletSpeed 105 to BulletSpeed61 110 counts
        /// up by one.
        /// </summary>
        BulletSpeed57 = 106,
        FIREPOWER = 152,
        BulletSpeed60 = 109,
        Sp21Increase = 228,
        CollisionTime = 127,
        Sp24Increase = 234,
        INCENDIARY_RATE = 164,
        CannonDamage = 114,
        SpDurationAdd = 240,
        CannonRange = 123,
        CannonPierceDamage = 121,
        Armor18Decrease = 66,
        SpStructure = 245,
        BigNodeRateB = 77,
        InterferMTraceAbility = 168,
        WPM_AP_DEF_BONUS_ON_FIGHTER = 263,
        ENDURANCE = 136,
        CannonAttackValue = 112,
        MissileReload = 194,
        WPM_AP_EFFICIENCY = 266,
        EnergyBiggerThanX = 149,
        GunRotSpeed = 154,
        BlastBomb_MaxDamage = 84,
        WPM_AM_ESC_PROB_ON_FIGHTER = 257,
        DodgePersent = 133,
        BigNodeRateO = 79,
        MissileTrackingRate = 198,
        SubSpeed = 252,
        MoveSpeed = 201,
        BigNodeRateR = 81,
        SubBulletSpeed = 249,
        Sp16Loss2 = 224,
        Sp24Decrease = 233,
        WPM_AM_PROB_NAV_LAUNCH = 260,
        PolarMagneticInterference_Range = 212,
        Sp20Increase2 = 226,
        EnginePower = 151,
        MissileAccSpeed = 180,
        MaginAttrAdd = 171,
        MissileKill = 187,
        SubMissileKill = 250,
        MissileSize = 195,
        BulletSpeed58 = 107,
        WPM_AP_SHIELD_PROB = 269,
        LongReachSpeed = 169,
        MoveSpeedAbs = 202,
        MissileDmgReduce = 184,
        PlaneHp = 208,
        MissileMaxRotateAngle = 192,
        NormalSpeed = 204,
        HighEnergyATK = 161,
        RotateSpeed = 217,
        InferMTrace = 165,
        /// <summary>
        /// MissileDamage 182 is a different id from MDmg 3, as MissileLockRange 190 is from
        /// MLockRng 5 and CannonDamage 114 from CDmg 14, so each reads as a separate attribute.
        /// </summary>
        MissileDamage = 182,
        /// <summary>
        /// SPEED is an alias of Speed and equals 22.
        /// </summary>
        SPEED = Speed,
        WPM_AM_PROB_AIR_LAUNCH = 259,
        PowerMax = 213,
        MissileInterval = 186,
        WPM_AD_3 = 255,
        BombGravity = 90,
        MissileStrafeWeight = 197,
        Shield_AttackerCoolDown = 220,
        CritRadius = 129,
        MaximumBarrel = 176,
        BombPerSecBombReload = 93,
        CRITICAL_RATE = 111,
        MissilePerSecBulletCount = 193,
        BulledAttr_Critical = 101,
        WPM_AP_DEF_PROB_BROK = 265,
        MissilesSpeed = 200,
        BossEnergyCost = 98,
        HighEnergy = 160,
        AuxiliaryFightKill = 72,
        CannonHotTime = 117,
        BulletSpeed = 105,
        CannonDamageReduction = 115,
        BackflipRangeAddScale = 75,
        BigNodeExtraBonus = 76,
        WPM_AP_SHIELD_COUNT = 268,
        BombAttack = 86,
        InterferMLockRng = 166,
        PlaneMaxSpeed = 209,
        LowSpeedRoundRate = 170,
        Att13 = 69,
        Shield = 218,
        Att17 = 71,
        MaxEnergy = 175,
        Structure = 246,
        PlaneAgility = 206,
        WPM_FP_REQ_COST_ELECTRONIC = 271,
        WPM_AM_SCANANGLE = 261,
        SubBombAttack = 247,
        BombKillRadius = 92,
        BombReloadSpeed = 96,
        Sp20Increase = 225,
        Melee = 178,
        BackflipEnergySubScale = 74,
        MainWeapon = 172,
        CannonBrustInterval = 113,
        WPM_FP_REQ_COST_MISSLE = 273,
        PlaneSpeedUp = 210,
        MissileX2DmgProb = 199,
        Energy8Increase = 147,
        BombSpeed = 97,
        SpMax = 241,
        BombInterval = 91,
        WPM_AD_1 = 253,
        RESISTANCE = 215,
        SpCorrectionScore = 239,
        BossRoundTime = 100,
        MissileLockDistance = 188,
        SubMoveSpeed = 251,
        BulledAttr_HealPercent = 102,
        EnergySmallerThanX = 150,
        MetalTrace = 179,
        CannonPrecision = 122,
        DisableEnemyTime = 132,
        Sp23Increase = 231,
        MissileDamageReduction = 183,
        HIT_RATE = 155,
        BigNodeRateG = 78,
        PolarMagneticInterference_MaxDamage = 211,
        SubBulletKill = 248,
        NotNeedEnergy = 205,
        Sp21Decrease = 227,
        Att10 = 68,
        WPM_AD_2 = 254,
        MissileSpeed = 196,
        CannonPerSecBulletCount = 119,
        DEF = 130,
        SpMax2 = 242,
        /// <summary>
        /// CannonDmgReduce 116 and CannonDamageReduction 115 are separate ids, as are
        /// MissileDmgReduce 184 and MissileDamageReduction 183.
        /// </summary>
        CannonDmgReduce = 116,
        MissileAttackValue = 181,
        EXPLOSION_TRIGGER_RADIUS = 138,
        HPRecoverPerSec = 159,
        WPM_FP_REQ_COST_GRAVITY = 272,
        SpBulletKill2 = 238,
        SpBossMove = 236,
        BulledAttr_SpecialSkillEffectAdd = 103,
        Acceleration = 65,
        CollisionDamageReduction = 126,
        CannonSpeed = 125,
        EnemyLockReduction = 146,
        MissileLockPerSecSpeed = 189,
        WPM_AM_EFFICIENCY = 256,
        BombAttackValue = 87,
        EnemyHitPlaneMaxMoveSpeed = 144,
        MissileLockSpeed = 191,
        Armor_RepairSpeed = 67,
        InterferMLockSpd = 167,
        MaxBombCapacity = 174,
        BulletSpeed61 = 110,
        ATTACK = 64,
        Sp21Max = 229,
        Radius = 216,
        BLANK = 73,
        Shoot = 221,
        EnemyHitPlaneMaxEnergy = 142,
        ARMOR_STUFFED_RATIO = 63,
        WPM_AP_DEF_PROB = 264,
        BombDamage = 89,
        /// <summary>
        /// MovingAgility 203 is last; an unnumbered member appended after it would get 204 and
        /// collide with NormalSpeed.
        /// </summary>
        MovingAgility = 203,
    }

    /// <summary>
    /// 飞机定位枚举
    /// </summary>
    public enum PlaneNature
    {
        /// <summary>
        /// Agility 0 is the default, and Attack, Defense and Blance follow implicitly as 1 to 3, so
        /// ATTACKER 4 starts right after them.
        /// </summary>
        Agility = 0,
        Attack,
        Defense,
        Blance,
        // Named by the game's files; not listed above.
        ATTACKER = 4,
        Agile = 5,
        BOMBER = 6,
        COMMON = 7,
        Damage = 8,
        /// <summary>
        /// Defence 9 is not Defense 2, and Agile 5 is not Agility 0.
        /// </summary>
        Defence = 9,
        FIGHTER = 10,
        NATURE_COASTAL = 11,
        NATURE_INTEGRATED = 12,
        NATURE_LEVEL = 13,
        NATURE_REMOCON = 14,
        PASSIVE = 15,
        Protected = 16,
    }

    // 匹配表 MAT_PlaneBase UnlockType
    public enum PlaneUnlockType
    {
        /// <summary>
        /// The members from level 0 through convert 9 are positional, so level is the default and
        /// each of these members' values depends on its place in the list.
        /// </summary>
        level = 0,
        achi,
        boss,
        medal,
        medalC,
        medalB,
        medalA,
        medalS,
        date,
        convert,// 转换
        // Named by the game's files; not listed above.
        TopMedalA = 16,
        Scrap = 15,
        MedalA = medalA,
        BossLevel = 12,
        TopMedalB = 17,
        Medal = medal,
        Level = level,
        MedalC = medalC,
        /// <summary>
        /// achievement 20, Achievement 11 and Achieve 10 are three different values, whereas Level,
        /// Medal, Boss and MedalA, MedalB, MedalC and MedalS only rename their lowercase originals.
        /// </summary>
        achievement = 20,
        MedalB = medalB,
        TopMedalS = 19,
        Boss = boss,
        MedalS = medalS,
        TopMedalC = 18,
        Achievement = 11,
        limitedTime = 22,
        Lev = 13,
        basic = 21,
        MedalZ = 14,
        Achieve = 10,
    }

}
