/*
 * Tracks VIP status as an expiry timestamp loaded from the profile and compared against the server
 * clock.
 */
using Cysharp.Threading.Tasks;
using Dravinix;

namespace Dravinix
{
public class VipProfile : IProfile
{
    public void LoadProfile(long vip)
    {
        ExpireTime = vip;
    }

    public long ExpireTime { get; private set; }

    public UniTask<JsonRPCResult> PurchaseVip(int vipId)
    {
        // Returns the pending request; ExpireTime is not changed here.
        return Client.BlockedRequest("StoreLogic:PurchaseVip", vipId);
    }

    /// <summary>
    /// 是否是vip
    /// </summary>
    /// <returns></returns>
    public bool IsVip()
    {
        // Only an expiry strictly later than server time counts, so an expiry equal to now is not
        // VIP.
        return ExpireTime > MonoSingleton<TimeManager>.Inst.ServerTimestamp;
    }

    public bool IsVip(double expireTime)
    {
        return expireTime > MonoSingleton<TimeManager>.Inst.ServerTimestamp;
    }

    /// <summary>
    /// 获取vip剩余时间
    /// </summary>
    /// <returns></returns>
    public double GetLeftTime()
    {
        double a = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
        // Negative once the expiry has passed, and GetLeftTimeStr shows an empty string for any
        // value that is not positive.
        return ExpireTime - a;
    }

    public string GetLeftTimeStr()
    {
        double time = GetLeftTime();
        return time > 0 ? TimeFormatter.FormatTime(time, TimeFormatter.TimeUnitType.DAY) : string.Empty;
    }
}
}
