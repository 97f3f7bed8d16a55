/// <summary>
/// Extends FireData with a pressed flag byte, a remaining cannon time and a consume count.
/// </summary>
public class CannonFireData : FireData
{
	public byte IsCannonPressed;
	public float CannonLeftTime;
	public short ConsumeCount;
}
