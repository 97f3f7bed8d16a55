/*
 * Keeps a weapon's base stats and probability-weighted extra stats in dictionaries keyed by
 * WeaponPropertyType, using WeaponPropertyTypeComparer for key equality, and returns zero values
 * for any stat not present.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;
using System;
namespace Dravinix
{
	[System.Serializable]
	public struct ValueProbPair
	{
		public float Value;
		public float Prob;
		public static readonly ValueProbPair Zero = new ValueProbPair(0, 0);

		public ValueProbPair(float value, float prob)
		{
			this.Value = value;
			this.Prob = prob;
		}
		///重写ToString方法
		public override string ToString()
		{
			return string.Format("[ValueProbPair: value={0}, prob={1}]", Value, Prob);
		}
	}

	[System.Serializable]
	public class WeaponProperty
	{
		public string Code;
		public int Id = -1;
		public WeaponType WeaponType;
		public Dictionary<WeaponPropertyType, float> PropertyData = new Dictionary<WeaponPropertyType, float>(new WeaponPropertyTypeComparer());
		public Dictionary<WeaponPropertyType, ValueProbPair> ExtPropertyData = new Dictionary<WeaponPropertyType, ValueProbPair>(new WeaponPropertyTypeComparer());

		public float GetAttrValue(WeaponPropertyType weaponPropertyType)
		{
			var v = 0.0f;
			if (!PropertyData.TryGetValue (weaponPropertyType, out v))
				v = 0;
			return v;
		}

		public ValueProbPair GetExtraAttrValue(WeaponPropertyType weaponPropertyType)
		{
			if (ExtPropertyData.ContainsKey(weaponPropertyType))
			{
				return ExtPropertyData[weaponPropertyType];
			}
			// Missing extra stats yield ValueProbPair.Zero, that is value 0 with probability 0.
			return ValueProbPair.Zero;
		}

		///重写ToString方法
		public override string ToString()
		{
			return string.Format("[WeaponProperty: code={0}, id={1}, weaponType={2}, propertyDic={3}, extPropertyDic={4}]",
				Code, Id, WeaponType, Json.Serialize(PropertyData), Json.Serialize(ExtPropertyData));
		}

        public static byte CodeToId(string code)
        {
            int id;
            // Only the character at index 1 is read, e.g. "w3x" gives 3; a non-digit there gives
            // 0, and a code shorter than two characters throws ArgumentOutOfRangeException.
            int.TryParse(code.Substring(1, 1), out id);
            return (byte)id;
        }

        public bool IsRare()
        {
            // E.g. Id 5 is rare only for WeaponType.SPECIAL, while any type with Id 6 or more is
            // rare.
            return Id >= 6 || (WeaponType == WeaponType.SPECIAL && Id >= 5);
        }
    }
}
