/*
 * Chooses the camera kick applied when a missile is fired: planes whose code appears in
 * SpecialPlaneCodes get the special setting, all others get the default one.
 */
using System;
namespace Dravinix
{
    using UnityEngine;

    /// <summary>
    /// 发射导弹的相机参数
    /// </summary>
    [Serializable]
    public class CameraSettingOnMissileFire
    {
        public float offsetX = 0.2f;
        public float offsetY = 0.05f;
        public float recoverTime = 0.2f;
    }

    [CreateAssetMenu(fileName = "FireCameraTweenParams.asset", menuName = "Dravinix ScriptableObject/FireCameraTweenParams")]
    public class FireCameraTweenParams: ScriptableObject
    {
        [Header("发射导弹相关")]
        [Tooltip("指定飞机Code")]
        public string[] SpecialPlaneCodes;
        public CameraSettingOnMissileFire SettingOnMissileFire;
        public CameraSettingOnMissileFire SettingOnMissileFire_Special;
        public CameraSettingOnMissileFire GetSettingOnMissileFire(string planeCode)
        {
            // Matching is exact, case-sensitive string equality; with codes {"F01"}, a plane "F01"
            // gets the special setting and "f01" the default.
            bool isSpecial = Array.Exists(SpecialPlaneCodes,(element)=>{ return element == planeCode; });
            return isSpecial ? SettingOnMissileFire_Special : SettingOnMissileFire;
        }
    }
}
