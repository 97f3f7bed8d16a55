/*
 * Three display states: Reward (0), DataOverview (1) and DataDetail (2).
 */
namespace VelviVo
{
    /// <summary>
    /// 战报展示状态（奖励，数据总览，数据详情）
    /// </summary>
    public enum DetailState
    {
        Reward,
        DataOverview,
        DataDetail,
    }
}
