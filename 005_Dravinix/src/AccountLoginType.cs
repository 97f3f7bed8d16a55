namespace Dravinix
{
	/// <summary>
	/// Stored as int; new kinds go at the end so existing values keep their numbers.
	/// </summary>
	public enum AccountLoginType : int
	{
		Guest,
		Official,
		Facebook,
		AppleId,
		GooglePlay,
		Amazon,
		WeChat,
		QQ,
		SDK,
		// Named by the game's files; not listed above.
		NONE = 9,
		None = 10,
	}
}
