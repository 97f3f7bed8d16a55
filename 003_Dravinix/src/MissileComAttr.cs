/*
 * Groups missile tuning numbers as public static fields with no methods, so every missile reads
 * the same shared values. None of them is const or readonly, so any code can change them at
 * runtime, and every later reader sees that change.
 */
namespace Dravinix
{
    public static class MissileComAttr
    {
        //导弹相关属性统一管理
        public static float SpeedUpTime = 1f; //导弹加速时间
        public static float MaxSpeed = 700f; //导弹最大速度[Speed]
        public static float FormulaParamX = 0f; //公式参数X
        public static float RotateMinTime = 0f; //转向时间最小值
        public static float RotateMaxTime = 0.5f; //转向时间最大值

        public static float MissileDownTime = 0.03f; //对准敌机弹道前调整弹道时间

        public static float TracePreBasic = 0.95f; //前期跟踪系数基础值
        public static float TracePreDec = -0.015f; //前期跟踪系数减量值

        public static float LastBasicMul = 1.15f; //后期跟踪系数基础值
        public static float LastMul = -0.005f; //后期跟踪系数衰减

        public static float InitBasicMul = 1.05f; //开始阶段侧向修正基础值
        public static float InitMul = 0.015f; //开始阶段侧向修正减量值
        public static float InitDisMul = 0.0001f; //开始阶段侧向修正距离系数
        public static float InitTraceMul = 2.3f; //开始阶段目标修正系数

        public static float MaxAngleAdd = 35f; //允许系统自动增加导弹发射夹角角度

        /// <summary>
        /// Read as a squared value, 400 corresponds to a plain distance of 20.
        /// </summary>
        public static float M2MTriggerSqrDis = 400.0f; //导弹相互触发距离，也就是会相互触发爆炸的距离
    }
}
