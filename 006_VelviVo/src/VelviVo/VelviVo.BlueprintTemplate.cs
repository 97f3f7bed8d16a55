/*
 * Two blueprint template modes; Blueprint is the zero default.
 */
namespace VelviVo
{
    public enum BlueprintTemplate
    {
        Blueprint, // 默认（蓝图模式）
        AcePlane,  // 王牌飞机模式
    }
}
