/// <summary>
/// Byte-backed; MsoTest is pinned at 100 so the implicitly numbered maps (0 to 8) can grow without
/// colliding with it.
/// </summary>
public enum TerrainName : byte
{
    HL = 0, // 华雷
    HG, // 和谷
    HM, // 湖面
    XS, // 乡水
    HY, // 横峦
    DXG, // 鼎湘镐
    PY, // 平远
    Airbase, // 基地攻防
    PD, // 平川

    MsoTest = 100,
    // Named by the game's files; not listed above.
    AB_Pict_DPBD1 = 101,
    AB_Pict_zhonghaiB = 102,
    AntiAir_L = 103,
    CZ = 104,
    DFHL = 105,
    DefenceTrain = 106,
    FM = 107,
    FS = 108,
    Fort = 109,
    KS = 110,
    MapGkci2 = 111,
    MapGkci3 = 112,
    MapGkci4 = 113,
    NormalLand = 114,
    NotDefined = 115,
    Ocean = 116,
    Prison = 117,
    TC = 118,
    Unknown = 119,
    ZhonghaiGuoJ1 = 120,
    ocean = 121,
}
