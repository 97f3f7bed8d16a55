using Dravinix.ObscuredTypes;

[System.Serializable]
public class CannonProperty
{
    /// <summary>
    /// 弹药武器Id
    /// </summary>
    private byte _weaponId;
    public byte WeaponId
    {
        get { return _weaponId; }
        set
        {
            _weaponId = value;
            // Setting the id also rebuilds the name; id 5 gives "C5". WeaponName stays null until
            // the id is set.
            WeaponName = "C" + WeaponId.ToString();
        }
    }

    public string WeaponName { get; private set; }
    public string CannonCode;

    /// <summary>
    /// 子弹的可射距离，单位：米
    /// </summary>
    public float _distance;
    /// <summary>
    /// DistanceSqr is cached for squared-distance comparisons. It updates only through this setter,
    /// so writing _distance directly leaves it stale. For example, 30 gives 900.
    /// </summary>
    public ObscuredFloat Distance { get { return _distance; } set { _distance = value; DistanceSqr = _distance * _distance; } }
    public float DistanceSqr { get; private set; }

    /// <summary>
    /// 状态持续时间，单位：秒
    /// </summary>
    public ObscuredFloat HotTime;
    /// <summary>
    /// 冷却时间，单位：秒
    /// </summary>
    public ObscuredFloat ColdTime ;
    /// <summary>
    /// 伤害 攻击力
    /// </summary>
    public ObscuredFloat Damage  = 0;
    /// <summary>
    /// 撞击检测半径
    /// </summary>
    public ObscuredFloat ColliderSize  = 0;
    /// <summary>
    /// 子弹移动速度
    /// </summary>
    public ObscuredFloat Speed  = 0;
    /// <summary>
    /// 间隔射击时间  0.2秒发射一发。
    /// </summary>
    public ObscuredFloat SparkInterval;
    /// <summary>
    /// 穿甲伤害  每一发额外附加伤害
    /// </summary>
    public ObscuredFloat PierceDamage  = 0;
    /// <summary>
    /// 穿甲伤害概率 
    /// </summary>
    public ObscuredFloat PierceDamageProb  = 0;
    /// <summary>
    /// 弹药数  每次点击射击按钮后产生子弹的数量
    /// </summary>
    public ObscuredInt Count = 0;
}
