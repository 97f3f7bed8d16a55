/*
 * Where a report came from; Other is the zero default.
 */
namespace VelviVo
{
    /// <summary>
    /// 战报来源
    /// </summary>
    public enum ReportSource
    {
        Other,
        ChatPage,
        Rank,
        Team,
    }
}
