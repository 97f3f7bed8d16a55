/// <summary>
/// states数量以byte保存，数组长度由发送方预先分配
/// </summary>
public class TransformSyncData<T>
{
    /// <summary>
    /// The sender's server timestamp in milliseconds; the receiver divides it by 1000.
    /// </summary>
    public int ServerTimestamp;

    public short Ping;

    /// <summary>
    /// A single byte, so the count is at most 255.
    /// </summary>
    public byte StatesLength;

    public T[] States;
}
