using Dravinix;
using Dravinix.ObscuredTypes;

[System.Serializable]
public class CloudBombProperty
{
    /// <summary>
    /// 子弹的可射距离，单位：米
    /// </summary>
    public float _distance;
    /// <summary>
    /// DistanceSqr is refreshed only through this setter; assigning the public _distance field
    /// directly leaves it stale.
    /// </summary>
    public ObscuredFloat Distance { get { return _distance; } set { _distance = value; DistanceSqr = _distance * _distance; } }
    public float DistanceSqr { get; private set; }

    /// <summary>
    /// 云团引爆距离
    /// </summary>
    public float _range;
    /// <summary>
    /// RangeSqr follows the same rule; for example, a range of 4 gives 16.
    /// </summary>
    public ObscuredFloat Range { get { return _range; } set { _range = value; RangeSqr = _range * _range; } }
    public float RangeSqr { get; private set; }

    /// <summary>
    /// 状态持续时间，单位：秒
    /// </summary>
    public ObscuredFloat StayTime;

    /// <summary>
    /// 云团后时间，单位：秒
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
    public ObscuredFloat HotTime;
    /// <summary>
    /// 间隔射击时间  0.2秒发射一发。
    /// </summary>
    public ObscuredFloat SparkInterval;
}
