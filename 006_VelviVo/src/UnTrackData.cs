/// <summary>
/// Pairs an attacker hash code with a short fire id.
/// </summary>
public class UnTrackData
{
	public byte AttackerHashCode;
    public short FireId;
}
