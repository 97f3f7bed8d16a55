/*
 * Maps each equipment type to a one-letter code and back, and decides whether an equipment nature
 * fits a plane nature.
 */
using UnityEngine;

namespace Dravinix
{
    /// <summary> 与装备有关的方法 </summary>
    public static class EquipmentUtils
    {
        /// <summary> 获取装备代号 </summary>
        public static string GetEquipmentCode(EquipmentType eType)
        {
            string code = string.Empty;
            // An unknown type logs an error and returns an empty string, not null.
            switch (eType)
            {
                case EquipmentType.armor:
                    code = "A";
                    break;
                case EquipmentType.engine:
                    code = "E";
                    break;
                case EquipmentType.crane:
                    code = "C";
                    break;
                case EquipmentType.radar:
                    code = "R";
                    break;
                default:
                    Debug.LogError("无效装备类型:" + eType);
                    break;
            }

            return code;
        }

        /// <summary> 获取装备类型 </summary>
        public static EquipmentType GetEquipmentType(string code)
        {
            var type = EquipmentType.armor;
            // Inverse of GetEquipmentCode. An unknown or null code logs an error and falls back to
            // armor, so the return value alone cannot tell it apart from "A".
            switch (code)
            {
                case "A":
                    type = EquipmentType.armor;
                    break;
                case "E":
                    type = EquipmentType.engine;
                    break;
                case "C":
                    type = EquipmentType.crane;
                    break;
                case "R":
                    type = EquipmentType.radar;
                    break;
                default:
                    Debug.LogError("无效装备代号:" + code);
                    break;
            }

            return type;
        }

        /// <summary>
        /// 装备属性能否匹配
        /// </summary>
        public static bool IsNatureMatch(EquipmentNature eNature, PlaneNature pNature)
        {
            // All fits any plane nature. Otherwise the two different enum types are compared by
            // member name, so they match only when both values carry the same name.
            if (eNature == EquipmentNature.All)
            {
                return true;
            }
            return eNature.ToString() == pNature.ToString();
        }
    }
}
