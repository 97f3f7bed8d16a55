/*
 * A static pass-through over the weapon profile: each method forwards to ProfileMgr.WeaponProfile,
 * which holds all the state and behaviour.
 */
namespace Dravinix
{
    public static class WeaponRecordHelper
    {
        /// <summary>
        /// 加载武器数据
        /// </summary>
        public static void LoadWeapon(string jsonValue)
        {
            // The JSON string is handed to the profile as it is.
            ProfileMgr.WeaponProfile.LoadProfile(jsonValue);
        }

        /// <summary>
        /// 清空武器数据
        /// </summary>
        public static void ClearWeapon()
        {
            ProfileMgr.WeaponProfile.ClearWeapon();
        }

        /// <summary>
        /// 备份武器数据
        /// </summary>
        public static void TakeSnapshot()
        {
            ProfileMgr.WeaponProfile.TakeSnapshot();
        }


        /// <summary>
        /// 扣除购买的军械库武器
        /// </summary>
        public static void PurchaseWeapon(string weaponName, WeaponDiscountInfo discountInfo)
        {
            // Each call buys a quantity of one, with null as the third argument.
            ProfileMgr.WeaponProfile.PurchaseWeapon(weaponName, 1, null);
        }

        /// <summary>
        /// 获取指定功能的可用数量
        /// </summary>
        public static int GetAmountLeft(string weaponName)
        {
            return ProfileMgr.WeaponProfile.GetAmountLeft(weaponName);
        }

        /// <summary>
        /// 获取指定军备类型的配置数量
        /// </summary>
        public static int GetWeaponNumber(WeaponType type)
        {
            return ProfileMgr.WeaponProfile.GetWeaponNumber(type);
        }

        /// <summary>
        /// 该功耗是否开启
        /// </summary>
        public static bool IsWeaponActive(string weaponName)
        {
            return ProfileMgr.WeaponProfile.IsWeaponActive(weaponName);
        }
        
        public static void LoadLocalActiveWeapon()
        {
            // Loads the locally stored active weapons for planes first, then for forces; no other
            // weapon type is loaded here.
            ProfileMgr.WeaponProfile.LoadLocalActiveWeapon(WeaponType.Plane);
            ProfileMgr.WeaponProfile.LoadLocalActiveWeapon(WeaponType.Force);
        }
    }
}
