/*
 * Serializable bomb weapon settings. Setting the weapon id also builds its display name, and the
 * numeric combat values are held in obscured types.
 */
using Dravinix.ObscuredTypes;

[System.Serializable]
public class BombProperty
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
            // WeaponName is only ever set here, so it stays null until WeaponId is assigned; id 3
            // gives "B3".
            WeaponName = "B" + WeaponId.ToString();
        }
    }

    public string WeaponName { get; private set; }

    public bool IsEggPlane;
    public string BombCode;

    public string GetWeaponName()
    {
        // Egg-plane variants append "Q", so id 3 yields "B3Q".
        return IsEggPlane ? WeaponName + "Q" : WeaponName;
    }

    public ObscuredFloat ReloadTime;

    /// <summary>
    /// 弹药数
    /// </summary>
    public ObscuredInt Count = 0;
    /// <summary>
    /// 伤害
    /// </summary>
    public ObscuredFloat Damage = 0;
    /// <summary>
    /// 爆炸半径
    /// </summary>
    public ObscuredFloat BlastArea = 0;
    /// <summary>
    /// 精度
    /// </summary>
    public ObscuredFloat Precision = 0;
    /// <summary>
    /// 重力值
    /// </summary>
    public ObscuredFloat Gravity;
}
