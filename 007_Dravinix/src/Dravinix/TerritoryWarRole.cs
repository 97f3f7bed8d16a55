/*
 * Side in a territory war, with None 0 as default.
 */
namespace Dravinix
{
	public enum TerritoryWarRole
	{
		None = 0,
		Defender = 1, // 防线方
		Attacker = 2, // 进攻方
	}
}
