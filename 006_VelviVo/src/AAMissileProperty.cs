using Dravinix;

/// <summary>
/// 防空导弹参数
/// </summary>
[System.Serializable]
public class AAMissileProperty : UnitProperty
{
    /// <summary>
    /// 随机范围
    /// </summary>
    public float[] ReloadSpd;

    /// <summary>
    /// 随机装填时间，单位秒
    /// </summary>
    public float GetRandomReloadSpd()
    {
        // With no configured values, reload falls back to 2 seconds. Otherwise one entry is picked
        // at random; the int Range excludes Length, so the index stays in bounds.
        if (ReloadSpd == null || ReloadSpd.Length == 0)
            return 2f;
        else
            return ReloadSpd[UnityEngine.Random.Range(0, ReloadSpd.Length)];
    }
}
