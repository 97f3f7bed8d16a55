/// <summary>
/// Holds scene name strings, one per level. Field names and values differ in places: LEVEL2, for
/// example, is Level2_3D.
/// </summary>
public static class LevelName {
	public const string LEVEL0 = "Level0";
	public const string LEVEL1 = "Level1";
	public const string LEVEL2 = "Level2_3D";
	public const string LEVEL2_Airbase = "Level2_Airbase";
	public const string LEVEL3 = "Level3";
	public const string LEVEL4 = "Level4";
	public const string LEVEL5 = "Level5";
}
