using Dravinix.ObscuredTypes;

[System.Serializable]
public class MissileProperty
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
            // An id of 0 means no weapon and gives an empty name; any other id gives "M" plus the
            // number, such as "M7".
            if (value <= 0)
            {
                WeaponName = string.Empty;
            }
            else
            {
                WeaponName = "M" + WeaponId.ToString();
            }
        }
    }

    public string WeaponName { get; private set; }

    public bool IsEggPlane;
    public string MissileCode;

    public string GetWeaponName()
    {
        // With an empty name, an egg plane still returns "Q".
        return IsEggPlane ? WeaponName + "Q" : WeaponName;
    }

    public ObscuredInt Count;

    /// <summary>
    /// 导弹的锁定范围，单位：米
    /// </summary>
    private float _lockDistance;
    public ObscuredFloat LockDistance
    {
        get { return _lockDistance; }
        // LockDistanceSqr is cached on set, so range checks can compare squared distances without
        // a square root.
        set { _lockDistance = value; LockDistanceSqr = _lockDistance * _lockDistance; }
    }
    public float LockDistanceSqr { get; private set; }

    public ObscuredFloat ReloadTime;
    /// <summary>
    /// 伤害 值
    /// </summary>
    public ObscuredFloat Damage = 0;
    /// <summary>
    /// 导弹移动速度
    /// </summary>
    public ObscuredFloat Speed = 0;
    /// <summary>
    /// 导弹移动速度提升比例
    /// </summary>
    public ObscuredFloat SpeedUp = 0;
    /// <summary>
    /// 导弹的锁定时间，单位：秒
    /// </summary>
    public ObscuredFloat LockTime = 0;
    /// <summary>
    /// 存活时间
    /// </summary>
    public ObscuredFloat LiveTime = 0;
    /// <summary>
    /// 单位：度。导弹或鱼雷标识锁定一个单位后，其移动方向朝锁定单位方向转动的最大角度，超过该值则无法锁定。角度越大，锁定范围越大，追踪能力越强，命中率越高。
    /// </summary>
    public ObscuredFloat MaxRotateAngle = 0;
    /// <summary>
    /// 追踪能力
    /// </summary>
    public ObscuredFloat TraceAbility = 0;
    /// <summary>
    /// 撞击检测半径
    /// </summary>
    public ObscuredFloat ColliderSize = 0;
    /// <summary>
    /// X2伤害判定概率
    /// </summary>
    public ObscuredFloat X2DamageProbability = 0;
    /// <summary>
    /// 电磁伤害 值
    /// </summary>
    public ObscuredFloat ElecDamage = 0;
    /// <summary>
    /// 电磁伤害判定概率
    /// </summary>
    public ObscuredFloat ElecDamageProb = 0;

    /// <summary>
    /// 用于鱼雷机的纵向随机位置
    /// </summary>
    public ObscuredFloat ParamY = 0;

    /// <summary>
    /// 追踪能力额外参数
    /// </summary>
    public ObscuredFloat TraceAbilityAdd = 0;
}
