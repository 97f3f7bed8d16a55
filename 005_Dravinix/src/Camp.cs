/*
 * Byte-backed team identifiers. Only Null, Red and Blue get special handling in CampHelper, and
 * every other member has no opposite there.
 */
namespace Dravinix
{
	public enum Camp : byte
	{
		Null = 0,
		Red,
		Blue,
		// Named by the game's files; not listed above.
		ALLIANCE = 3,
		Aggrssor = 4,
		Air = 5,
		Attacker = 6,
		Auto = 7,
		CAMP_BLUE = 8,
		CAMP_RED = 9,
		CampA = 10,
		Defender = 11,
		Defenser = 12,
		ENEMY = 13,
		Enemy = 14,
		EnemySideByPlayer = 15,
		Left = 16,
		Me = 17,
		Member = 18,
		Neutrality = 19,
		None = 20,
		One = 21,
		Pirates = 22,
		RedCamp = 23,
		Right = 24,
		Two = 25,
	}
}
