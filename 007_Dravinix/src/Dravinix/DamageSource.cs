namespace Dravinix
{
	/// <summary>
	/// Byte-backed with explicit values so the numbers stay fixed when members are added.
	/// </summary>
	public enum DamageSource : byte
	{
		Unknown = 0,
		Cannon = 1, // 机炮
		Missile = 2, // 导弹
		Bomb = 3, // 炸弹
		Plane = 4, // 飞机
		Terrain = 5, // 地形
		ShipIsland = 6,
		Child = 7,
		Laser = 8, // 激光
		CloudBomb = 9, // 云炸弹
		Collision = 10, // 碰撞
		// Named by the game's files; not listed above.
		BULLET = 11,
		Ground = 12,
		Invalid = 13,
		IslandHit = 14,
		MISSILE = Missile,
		OtherAirHit = 15,
		PilotlessCollision = 16,
		Scope = 17,
		Self = 18,
	}
}
