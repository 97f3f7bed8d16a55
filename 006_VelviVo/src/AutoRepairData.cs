/// <summary>
/// Holds a player hash code, a fixer and a state, each packed into one byte.
/// </summary>
public class AutoRepairData
{
    public byte playerHashCode;
    public byte fixer;
    public byte state;
}
