namespace Dravinix
{
	/// <summary>
	/// Null is zero, so a default or unset value means no side.
	/// </summary>
	public enum Camp : byte
	{
		Null = 0,
		Red,
		Blue,
	}
}
