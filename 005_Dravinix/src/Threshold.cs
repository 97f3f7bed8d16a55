/*
 * A float range that can be parsed from text, built from numbers or taken from a Vector2, kept
 * with Min not above Max, and used for sampling, clamping and progress.
 */
using UnityEngine;

namespace Dravinix
{
	[System.Serializable]
	public struct Threshold
	{
		public float Min;
		public float Max;

		public Threshold(string str)
		{
			Min = 0;
			Max = 0;

			// Parentheses are stripped only when both ends have them, and any part that fails to
			// parse stays 0.
			if (str.Length > 0 && str[0] == '(' && str[str.Length - 1] == ')')
				str = str.Trim('(', ')');

			var ss = str.Split(',');
			if (ss.Length == 2)
			{
				float.TryParse(ss[0], out Min);
				float.TryParse(ss[1], out Max);
			}
			Validate();
		}

		public Threshold(float min, float max)
		{
			Min = min;
			Max = max;
			Validate();
		}

		/// <summary>
		/// Calls with one string resolve to the constructor above, so this one runs only when a
		/// separator is passed.
		/// </summary>
		public Threshold(string s, char separator = ',')
		{
			var ss = s.Split(new char[] { separator }, 2);
			float.TryParse(ss[0], out Min);
			Max = 0;
			if (ss.Length > 1)
				float.TryParse(ss[1], out Max);
			Validate();
		}

		public void Validate()
		{
			// An inverted range collapses to Max, so (5,2) becomes (2,2).
			if (Min > Max)
				Min = Max;
		}

		public float Random()
		{
			return UnityEngine.Random.Range(Min, Max);
		}

		override public string ToString()
		{
			return string.Format("({0:F4},{1:F4})", Min, Max);
		}

		public string ToString(string format)
		{
			return string.Format(format, Min, Max);
		}

		public bool InRange(float v)
		{
			if (v >= Min && v <= Max)
				return true;
			return false;
		}

		public float Clamp(float v)
		{
			return Mathf.Clamp(v, Min, Max);
		}

		public float Progress(float v)
		{
			return (v - Min) / (Max - Min);
		}

		public float Progress01(float v)
		{
			// These checks come before the division, so a range where Min equals Max never divides
			// by zero.
			if (v >= Max)
				return 1f;
			else if (v <= Min)
				return 0f;
			return Progress(v);
		}

		static public implicit operator Threshold(Vector2 v)
		{
			return new Threshold(v.x, v.y);
		}
	}
}
