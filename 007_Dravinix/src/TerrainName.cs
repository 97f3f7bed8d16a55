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

    MsoTest = 100
}
