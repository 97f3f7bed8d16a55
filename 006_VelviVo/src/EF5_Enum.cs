using System;

public enum AIAerobaticType
{
    top, left, right, back, rapidBack, none
}

public enum DisplayBuffType : byte
{
    None = 0,
    WeaponForbidden = 1,
    LaserDeBuff = 2
}

public enum FPSQuality
{
    FPS_30,
    FPS_60,
    Unlimited
}

public enum LockState
{
    Unlocked = 0,
    Locking = 1,
    Locked = 2,
}

public enum MissileLaunchMode
{
    Fighter,
    Warship,
}

public enum OnlineState
{
    Offline, // 离线状态
    Idle, // 闲置状态
    Group, // 组队状态
    Battle, // 对战状态
}

/// <summary>
/// 场上的实体全部制作 Type
/// </summary>
public enum PhotonUnitType : byte
{
    Player = 0, // 玩家飞机
    NPCPlane = 1, // NPC 飞机
    BossPlane = 2, // BOSS 飞机
    BalloonBomb = 3, // 气球炸弹
    AAGun = 4, // 高射炮
    AAMissile = 5, // 防空导弹
    RadarUnit = 6, // 雷达单位
    Pilotless = 7, // 无人飞机
    AircraftCarrier = 8, // 航母
    Destroyer = 9, // 驱逐舰
    ShipIsland = 10, // 指挥塔
    AirBaseFacility = 11, // 空军基地
    AirbaseDrone = 12, // 基建无人机 年度航展 25 新增
    // Named by the game's files; not listed above.
    PlayerPlane = 13,
}

public enum PlaneState
{
    Owner = 0,
    CanBuy = 1,
    CanBuyEarly = 2,
    Locked = 3,
    Featured = 4,
    SecBuy = 5,
    PushPlane = 6,
    RentEggPlane = 7,
    // Named by the game's files; not listed above.
    RentEggPlanePurchase = 8,
}

public enum QualityLevel
{
    High = 0,
    Medium = 1,
    Low = 2,
}

public enum RudderType
{
    Spoiler, VerticalTrail, HorizontalTrail, Wing, FrontHorizontalTrail, None
}

public enum ShakeType
{
    LostSpeed,
    CannonFire, ShootByMissile, ShootByCannon,
    UpSpeed,
    NormalFly,
    MovieShake,
    MissileFire
}

/// <summary>
/// These are bit flags and may be combined; the byte type allows at most 8 flags.
/// </summary>
[Flags]
public enum SyncStateFlag : byte
{
    None = 0,
    HunamInput = 1,
    SpeedUp = 2,
    Aerobatics = 4,
    SpeedDown = 8,
}

public enum TrailType
{
    TL, TR,
    // Named by the game's files; not listed above.
    Left = 2,
    Right = 4,
}

public enum UnitType
{
    PlayerPlane,
    RemotePlayerPlane,
    AIPlane,
    Etc,
    // Named by the game's files; not listed above.
    LocalBot = 4,
}
