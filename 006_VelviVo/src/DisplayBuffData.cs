/// <summary>
/// Describes a displayed buff: the provider's hash code, the buff type and an integer end time,
/// plus a duration read from configuration.
/// </summary>
public class DisplayBuffData
{
    public byte ProviderHashCode;
    public DisplayBuffType BuffType;
    public int BuffEndTime;

    // 配置表中取配置数据专用,Buff的持续时间
    public float SustainTime;
}
