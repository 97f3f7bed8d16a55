public static partial class Constant {
	/// <summary>
	/// Each value is the name string of an effect pool, and the Chinese comments describe the
	/// effect it holds. The value, not the field name, is the text that any name lookup sees.
	/// </summary>
	public const string POOL_BigExplosionPool = "BigExplosionPool"; //大型爆炸
	public const string POOL_BigExplosionPlayerPool = "BigExplosionPlayerPool"; //大型爆炸（玩家）
	/// <summary>
	/// The value is MissileExplosionPoolShortPool, with Pool twice, so it does not follow the field
	/// name; use the constant rather than a retyped string.
	/// </summary>
	public const string POOL_MissileExplosionShortPool = "MissileExplosionPoolShortPool"; //导弹小范围爆炸
	public const string POOL_MissileExplosionLongPool = "MissileExplosionLongPool"; //导弹大范围爆炸
	public const string POOL_CannonExplosionPool = "CannonExplosionPool"; //炮弹击中飞机的爆炸
	public const string POOL_CannonToTerrainExplosionPool = "CannonToTerrainExplosionPool"; //导弹炮弹打到地形上爆炸
	public const string POOL_CannonToWaterExplosionPool = "CannonToWaterExplosionPool"; //导弹炮弹打到水面爆炸
	public const string POOL_GroundUnitExplosionPool = "GroundUnitExplosionPool"; //地面建筑或单位的爆炸
	public const string POOL_MissileToWaterPool = "MissileToWaterPool"; //导弹打到水面溅起水花
	public const string POOL_MissileToTerrainExplosionPool = "MissileToTerrainExplosionPool"; //导弹打到地面爆炸
	/// <summary>
	/// From here on the values drop the Pool suffix that the entries above carry, for example
	/// PlaneDebris.
	/// </summary>
	public const string POOL_PlaneDebris = "PlaneDebris"; //飞机残骸
	public const string POOL_PlayerPlaneDebris = "PlayerPlaneDebris"; //玩家死亡飞机残骸
	public const string POOL_CarrierExplosion = "CarrierExplosion"; //航母爆炸
	public const string POOL_DestroyerExplosion = "DestroyerExplosion"; //船只爆炸
	public const string POOL_BombExplosion = "BombExplosion"; //炸弹爆炸
	public const string POOL_BombExplosion_TerritoryOrBuild = "BombExplosion_TerritoryOrBuild"; //炸弹爆炸_领地或者重要建筑物
	public const string POOL_BombExplosion_Water = "BombExplosion_Water"; //炸弹爆炸_水面
	/// <summary>
	/// The value LaserExplosion_Hit adds a _Hit suffix that the field name lacks.
	/// </summary>
	public const string POOL_LaserExplosion = "LaserExplosion_Hit";//镭射武器效果
}
