using System;

namespace Dravinix
{
/// <summary>
/// Plain serialized settings; the distance and radius fields are used elsewhere.
/// </summary>
[Serializable]
public class AIBirthPoint
{
    /// <summary>
    /// 最小距离
    /// </summary>
    public float minDis;
    public int minR;
    public int maxR;
    public bool useSec;
    public bool randomY;
}
}
