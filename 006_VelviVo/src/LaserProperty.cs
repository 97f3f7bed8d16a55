using Dravinix;
using Dravinix.ObscuredTypes;

[System.Serializable]
public class LaserProperty
{
    /// <summary>
    /// 子弹的可射距离，单位：米
    /// </summary>
    private float _distance;
    public ObscuredFloat Distance
    {
        get { return _distance; }
        // The squared distance is cached whenever Distance is set. For example, 100 gives 10000.
        set { _distance = value; DistanceSqr = _distance * _distance; }
    }
    public float DistanceSqr { get; private set; }

    /// <summary>
    /// 状态持续时间，单位：秒
    /// </summary>
    public ObscuredFloat StayTime;
    /// <summary>
    /// 冷却时间，单位：秒
    /// </summary>
    public ObscuredFloat ReloadTime;
    /// <summary>
    /// 伤害 攻击力
    /// </summary>
    public ObscuredFloat Damage = 0;
    /// <summary>
    /// 撞击检测半径
    /// </summary>
    public ObscuredFloat ColliderSize = 0;
    /// <summary>
    /// 子弹移动速度
    /// </summary>
    public ObscuredFloat Speed = 0;
}
