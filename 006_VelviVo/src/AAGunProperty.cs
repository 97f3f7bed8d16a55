using Dravinix;

/// <summary>
/// 高射炮参数
/// </summary>
public class AAGunProperty : UnitProperty
{
    /// <summary>
    /// 最小间隔时间
    /// </summary>
    public float MinInterval;
    /// <summary>
    /// 最大间隔时间
    /// </summary>
    public float MaxInterval;
    /// <summary>
    /// 枪口数量，一般1
    /// </summary>
    public byte MuzzleCnt = 1;

    /// <summary>
    /// 火炮冷却时间，单位秒
    /// </summary>
    public float GetCcoolingCycle()
    {
        // The float overload of Random.Range can return either bound, so each shot waits a random
        // time between MinInterval and MaxInterval.
        return UnityEngine.Random.Range(MinInterval, MaxInterval);
    }
}
