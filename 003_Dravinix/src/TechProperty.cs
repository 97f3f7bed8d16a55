/*
 * Stores one tech slot's per-level values: level N reads Properties[N-1], and levels outside
 * 1..Count give zero.
 */
using System.Collections.Generic;

namespace Dravinix
{
	[System.Serializable]
	public class TechProperty
	{
		public int TechPos;
		public TechPropertyType TpType;
		public List<float> Properties;

		public TechProperty()
		{
			Properties = new List<float>();
		}

		public float GetPropertyValue(int level)
		{
			if (Properties != null && Properties.Count >= level && level > 0) {
				return Properties[level - 1];
			}

			return 0.0f;
		}

		public float GetTotalPropertyValue(int level)
		{
			float v = 0;
			if (Properties != null) {
				// Sums levels 1..level, stopping at the list end; e.g. level 5 with three values
				// adds all three.
				for (int i = 0; i < level; i++) {
					if (i >= Properties.Count)
						break;
					v += Properties [i];
				}
			}

			return v;
		}
	}
}
