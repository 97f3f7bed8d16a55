namespace VelviVo
{
    /// 功能 枚举（对应CfgUnlock表，注意与Server保持一致）

    public enum UnlockFuncType
    {
        /// <summary>
        /// Values must match the server's CfgUnlock ids; members after 0 count up by position, so
        /// inserting one shifts every later id.
        /// </summary>
        Func_DailyTask = 0,             // 每日任务
        Func_Team,                      // 战队   -单人战斗-云空战--Cloud Skirmish
        Func_Friend,                    // 好友  - 回归事件（Return Event）
        Func_DrGhost,   // 鬼父  -（Combat Initial Challenge）（简称-CPA,通常工程里使用该字段）  Challenger Training Ain"t Easy
        Func_CPA_C,     // C级变身      -Corsairs' Proficiency Assessment（Func_CPA_C,简称-CPA,通常工程里使用该字段）
        Func_CPA_B,     // B级变身
        Func_CPA_A,     // A级变身
        Func_CPA_S,     // S级变身
        Func_4V4,       // 4V4  -CodeName:NorthStandinBy
        Func_WorldChat, // 世界聊天
        Func_Group,   // 组队 - SkirmishWithFriends(合乱斗)-能发起组队的功能统一都用这个开关
        Func_SMT,               // 邮件传送门
        Func_Blueprint,         // 蓝图系统
        Func_Laboratory,        // 实验室
        Func_Territory,         // 领地系统
        Func_InfiniteBattle,    // 无限战斗领域-副本
        Func_AirBase,           // 地下基地
        /// <summary>
        /// The last member is 17; add new functions after it.
        /// </summary>
        Func_PrototypeEquipment,// 原型装备
    }
}
