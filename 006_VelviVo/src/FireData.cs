/// <summary>
/// Base for fire messages: shooter hash code, weapon id, client time and a short fire id, shared by
/// the derived fire data types.
/// </summary>
public abstract class FireData
{
    public byte HashCode;
    public byte WeaponId;
    public float ClientTime;
    public short FireId;
}
