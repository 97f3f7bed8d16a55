/*
 * Each setter assigns newValue through the ref only when it differs from currentValue and returns
 * whether it did, so callers can skip follow-up work when a set changes nothing.
 */
using UnityEngine;

namespace EmojiUI
{
	internal static class SetPropertyUtility
	{
        public static bool SetColor(ref Color currentValue, Color newValue)
		{
			if (currentValue.r == newValue.r && currentValue.g == newValue.g && currentValue.b == newValue.b && currentValue.a == newValue.a)
				return false;

			currentValue = newValue;
			return true;
		}

		public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
		{
			if (currentValue.Equals(newValue))
				return false;

			currentValue = newValue;
			return true;
		}

		public static bool SetClass<T>(ref T currentValue, T newValue) where T : class
		{
			// Two nulls count as equal, while a null current value with a non-null new value
			// always assigns.
			if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
				return false;

			currentValue = newValue;
			return true;
		}
	}
}
