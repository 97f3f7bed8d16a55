/*
 * Groups tuning numbers for acceleration, gravity, slowdown, crit distances, manoeuvre costs and
 * PvP missile lock range as public static fields, so any code can read or change them and every
 * reader sees the same value.
 */
using UnityEngine;
namespace Dravinix
{
    public class SupplementPropertyData
    {
        // 加速系数
        public static float AccArg = 2.0f;

        // 重力系数
        public static float GravityArg = 0.2f;

        // 减速基数
        public static float SpeedDownBasic = 60;

        // 减速系数
        public static float SpeedDownArg = 60 * 60;

        //==========暴击=========
        // 正常情况下的最近距离 
        public static float CritBasicDis = 1000f;

        // 正常情况的系数 每一颗追查都附加这个数值
        public static float CritAddDis = 1000f;

        // 最近距离
        public static float CritMaxDis = 1500f;
        public static int ClimboutConsumption = 20;
        public static int HoriRollConsumption = 20;
        public static int FlipFlopConsumption = 20;
        public static float SpeedUpConsumption = 3f;

        public static float PvpMissileLockDisScale = 1.2f;
    }
}
