public static class NetworkDisplayParams
{
    /// <summary>
    /// 播放动画的起始 ping 值
    /// </summary>
    public static int PlayAnimationBasePing = 300;

    /// <summary>
    /// 两次播放动画间隔的的 ping 值
    /// </summary>
    public static int PlayAnimationDiffPing = 50;

    /// <summary>
    /// Pings above this are shown as MaxShowPingStr.
    /// </summary>
    public static int MaxShowPing = 600;
    public static string MaxShowPingStr = "600+";

    /// <summary>
    /// 异常 ping 的起始值
    /// </summary>
    public static int WorsePing = 300;

    /// <summary>
    /// 差 ping 的起始值
    /// </summary>
    public static int WorstPing = 600;

    /// <summary>
    /// 弹出的值，停留的时间
    /// </summary>
    public static float PeakFlagDuration = 3f;
}
