public static partial class Constant {
	/// <summary>
	/// The value ShopMissType has no underscore, unlike the field name Shop_MissType.
	/// </summary>
	public const string Shop_MissType = "ShopMissType";
}
