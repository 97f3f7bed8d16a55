using Dravinix;
using Dravinix.ObscuredTypes;

/// <summary>
/// 气球炸弹属性
/// </summary>
[System.Serializable]
public class BalloonBombProperty : UnitProperty
{
    /// <summary>
    /// 伤害
    /// </summary>
    public ObscuredFloat Damage;
}
