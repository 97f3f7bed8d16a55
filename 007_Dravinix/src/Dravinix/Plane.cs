namespace Dravinix
{
    /// <summary>
    /// None is -1 so the grades C to X4 take 0 to 8; End is a sentinel after the last member,
    /// usable as a count of 13 counting from C.
    /// </summary>
    public enum PlaneCategory
    {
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
        Air, // 空军
        Army, // 陆军
        Navy, // 海军
        End
    }

    /// <summary>
    /// 一行8个内置类型
    /// </summary>
    public enum PlaneAttrType
    {
        /// <summary>
        /// Values are implicit; the trailing numbers in the comments record them, so inserting a
        /// member shifts every later value and breaks those notes and any stored data.
        /// </summary>
        None = 0,

        // 机动属性分支
        Agility,            //机动性                         1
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

        AllStuntRangeAddScale, //        43
        RollStuntRangeAddScale, //       44
        PitchStuntRangeAddScale, //      45
        BackflipStuntRangeAddScale, //   46

        AllStuntEnergySubScale,     //   47
        RollStuntEnergySubScale, //       48
        PitchStuntEnergySubScale, //      49
        BackflipStuntEnergySubScale, //   50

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
    }

    /// <summary>
    /// 飞机定位枚举
    /// </summary>
    public enum PlaneNature
    {
        /// <summary>
        /// Implicit 0 to 3, matching EquipmentNature's Agility to Blance minus its Commom slot, so
        /// the two are offset by one and not directly castable.
        /// </summary>
        Agility = 0,
        Attack,
        Defense,
        Blance,
    }

    // 匹配表 MAT_PlaneBase UnlockType
    public enum PlaneUnlockType
    {
        /// <summary>
        /// Values follow the UnlockType column of a configuration table, so order must match it.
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
    }

}
