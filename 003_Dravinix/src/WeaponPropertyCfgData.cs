/*
 * Holds one WeaponProperty record per weapon code, parsed from JSON. Each record has a WeaponType,
 * an id, plain float properties, and "ext" properties stored as value/probability pairs. The
 * static members name one free weapon per type. Lookups scan the array by code or by type plus id.
 * GetWeaponPropertyShow filters a weapon's properties down to a display list chosen by its type,
 * and reads values from both property maps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Dravinix
{
    public class WeaponPropertyCfgData : TextCfgData
    {
        /// <summary>
        /// These static fields are mutable, and IsFreeWeapon and GetFreeWeapon read their current
        /// values.
        /// </summary>
        public static string FreeCannon = "C1";
        public static byte FreeCannonId = 1;
        public static string FreeMissile = "M1";
        public static byte FreeMissileId = 1;
        public static string FreeBomb = "B1";
        public static int FreeBombId = 1;

        public static bool IsFreeWeapon(string weaponCode)
        {
            if (weaponCode == FreeCannon || weaponCode == FreeMissile || weaponCode == FreeBomb)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Weapon types without a case here return an empty string.
        /// </summary>
        public static string GetFreeWeapon(WeaponType weaponType)
        {
            switch (weaponType)
            {
                case WeaponType.missile:
                    return FreeMissile;
                case WeaponType.cannon:
                    return FreeCannon;
                case WeaponType.bomb:
                    return FreeBomb;
                default:
                    return string.Empty;
            }
        }

        private WeaponProperty[] _weaponPropertyList;

        /// <summary>
        /// attrStr is in both this list and _extWeaponProperties, so for cannons its shown value
        /// comes from ExtPropertyData.
        /// </summary>
        private readonly List<WeaponPropertyType> _cannonPropertyShow = new List<WeaponPropertyType>()
        {
            WeaponPropertyType.attrAtk,
            WeaponPropertyType.attrHp,
            WeaponPropertyType.attrDef,
            WeaponPropertyType.attrStr,
        };

        /// <summary>
        /// Properties listed here are parsed as "value|probability" pairs into ExtPropertyData;
        /// every other defined property is parsed as a plain float.
        /// </summary>
        private readonly List<WeaponPropertyType> _extWeaponProperties = new List<WeaponPropertyType>()
        {
            WeaponPropertyType.attrStr,
            WeaponPropertyType.capCrit
        };

        private readonly List<WeaponPropertyType> _missilePropertyShow = new List<WeaponPropertyType>()
        {
            WeaponPropertyType.missileScanDis,
            WeaponPropertyType.missileScanResetProb,
            WeaponPropertyType.missileScanAngle,
            WeaponPropertyType.capCrit

        };
        private readonly List<WeaponPropertyType> _bombPropertyShow = new List<WeaponPropertyType>()
        {
            WeaponPropertyType.bombRadius,
            WeaponPropertyType.bombExploreTime,
            WeaponPropertyType.bombFlyHeight
        };
        
        /// <summary>
        /// The code must match a loaded weapon, because the lookup result is used without a null
        /// check. A weapon type with no display list yields an empty dictionary.
        /// </summary>
        public Dictionary<WeaponPropertyType,float> GetWeaponPropertyShow(string code)
        {
            var weaponProperty = GetWeaponProperty(code);
            var type = weaponProperty.WeaponType;
            var ret = new Dictionary<WeaponPropertyType, float>();
            List<WeaponPropertyType> list = null;
            if(type == WeaponType.missile)
            {
                list = _missilePropertyShow;
            }else if(type == WeaponType.cannon)
            {
                list = _cannonPropertyShow;
            }else if(type == WeaponType.bomb)
            {
                list = _bombPropertyShow;
            }
            foreach(var kv in weaponProperty.PropertyData)
            {
                if(list != null && list.Contains(kv.Key))
                {
                    ret[kv.Key] = kv.Value;
                }                
            }

            // Only the Value half of an ext pair is shown. For example, a missile's capCrit of
            // "0.2|0.5" is shown as 0.2.
            foreach (var kv in weaponProperty.ExtPropertyData)
            {
                if (list != null && list.Contains(kv.Key))
                {
                    ret[kv.Key] = kv.Value.Value;
                }
            }
            return ret;
        }


        public WeaponProperty GetWeaponProperty(string code)
        {
            // Returns the first record with a matching code, or null when none matches.
            for (int i = 0; i < _weaponPropertyList.Length; i++)
            {
                if (_weaponPropertyList[i].Code == code)
                {
                    return _weaponPropertyList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Both type and id must match, because ids repeat across types: FreeCannonId and
        /// FreeMissileId are both 1.
        /// </summary>
        public WeaponProperty GetWeaponProperty(WeaponType weaponType, int weaponIdx)
        {
            for (int i = 0; i < _weaponPropertyList.Length; i++)
            {
                if (_weaponPropertyList[i].WeaponType == weaponType && _weaponPropertyList[i].Id == weaponIdx)
                {
                    return _weaponPropertyList[i];
                }
            }
            return null;
        }

        public string GetWeaponCode(WeaponType weaponType, int weaponIdx)
        {
            var find = GetWeaponProperty(weaponType, weaponIdx);
            if (find != null)
            {
                return find.Code;
            }
            // When no record matches, an error is logged and an empty string is returned.
            Debug.LogError("出错!! WeaponType:" + weaponType.ToString() + " weaponIdx:" + weaponIdx.ToString());
            return string.Empty;
        }

        public List<WeaponProperty> GetWeaponPropertyList(WeaponType weaponType)
        {
            var fList = new List<WeaponProperty>();
            for (int i = 0; i < _weaponPropertyList.Length; i++)
            {
                if (_weaponPropertyList[i].WeaponType == weaponType)
                {
                    fList.Add(_weaponPropertyList[i]);
                }
            }
            return fList;
        }

        public List<string> GetFilterWeaponCodeList(WeaponType weaponType)
        {
            var weaponList = GetWeaponCodeList(weaponType);
            List<string> filterList = new List<string>();
            filterList.Add("C8");
            filterList.Add("M8");

            // Except drops "C8" and "M8". It also removes duplicate codes, because it returns
            // distinct elements.
            return weaponList.Except(filterList).ToList();
        }

        public List<string> GetWeaponCodeList(WeaponType weaponType)
        {
            var weaponProList = GetWeaponPropertyList(weaponType);
            var codeList = new List<string>();
            foreach (var proElem in weaponProList)
            {
                codeList.Add(proElem.Code);
            }
            return codeList;
        }

        /// <summary>
        /// Returns 0 when the weapon code is unknown.
        /// </summary>
        public float GetMissileMaxTraceAngle(string weaponCode)
        {
            var weaponProperty = GetWeaponProperty(weaponCode);
            if(weaponProperty != null)
            {
                return weaponProperty.GetAttrValue(WeaponPropertyType.missileScanAngle);
            }
            return 0f;
        }

        public override string ConfigFileName
        {
            get
            {
                return "weaponProperty";
            }
        }

        protected override void Load(string txt)
        {
            var dic = MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
            var type = typeof(WeaponPropertyType);

            // Builds one record per top-level key, in the dictionary's enumeration order.
            this._weaponPropertyList = dic.Select(it =>
            {
                var p = new WeaponProperty() { Code = it.Key };
                var propertyData = it.Value as Dictionary<string, object>;
                // Entries whose value is not an object keep only their Code, with default type and
                // id.
                if (propertyData != null)
                {
                    // "Type" and "id" are required: a missing key throws, and "Type" must be the
                    // name of a WeaponType member.
                    p.WeaponType = (WeaponType)Enum.Parse(typeof(WeaponType), propertyData["Type"].ToString());
                    p.Id = int.Parse(propertyData["id"].ToString());
                    foreach (var e in propertyData)
                    {
                        // Enum.IsDefined matches names case-sensitively, so keys that are not
                        // WeaponPropertyType names are ignored.
                        if (Enum.IsDefined(type, e.Key))
                        {
                            var wpt = (WeaponPropertyType)Enum.Parse(type, e.Key);
                            if (IsExtProperty(wpt))
                            {
                                //值|期望概率
                                string[] eles = e.Value.ToString().Split('|');
                                // Both parts of "value|probability" are parsed with the invariant
                                // culture; an entry without '|' throws.
                                var value = new ValueProbPair(float.Parse(eles[0], CultureInfo.InvariantCulture), float.Parse(eles[1], CultureInfo.InvariantCulture));
                                p.ExtPropertyData[wpt] = value;
                            }
                            else
                            {
                                // The value is first turned into invariant-culture text and then
                                // parsed, so JSON numbers and numeric strings both work, e.g. 1.5
                                // becomes "1.5" and then 1.5f.
                                p.PropertyData[wpt] = float.Parse(Convert.ToString(e.Value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                            }                            
                        }
                    }
                }
                return p;
            }).ToArray();
        }

        private bool IsExtProperty(WeaponPropertyType weaponPropertyType)
        {
            return _extWeaponProperties.Contains(weaponPropertyType);
        }
    }


}
