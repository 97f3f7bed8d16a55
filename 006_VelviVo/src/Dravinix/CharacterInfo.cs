/*
 * Wraps one character slot entry: it looks up the character's config by CharFullTypeId on first
 * use and formats its two level-dependent values as display strings.
 */
using UnityEngine;

namespace Dravinix
{
	public class CharacterInfo
	{
		public string CharFullTypeId;
		public int CharLevel;
		public int SlotId { get; set; }
		public CharacterSlotState SlotState;
		public bool Locked;

		private PlaneCharacter __planeCharacter = null;

		public PlaneCharacter PlaneCharacter
        {
            get
            {
				if (__planeCharacter == null)
                {
					__planeCharacter = CfgDataCollection.GetPlaneCharacterCfgData().GetPlaneCharacterByFullTypeId(CharFullTypeId);
				}
				return __planeCharacter;
            }
        }

		public string GetValue01Value2UI() {
			// Scales by 100000, rounds, then divides by 1000, giving a percentage with three
			// decimals: 0.12345 becomes 12345, then "12.345". The sign is dropped.
			return Mathf.Abs (Mathf.RoundToInt (PlaneCharacter.GetValue01 (CharLevel, CfgDataCollection.GetPlaneCharacterMiscCfgData()) * 100000) / 1000f).ToString();
		}

		public string GetValue02Value2UI() {
			var value = PlaneCharacter.GetValue02 (CharLevel, CfgDataCollection.GetPlaneCharacterMiscCfgData());
			// Values above 100 are shown as they are, unrounded and with their sign.
			if (value > 100)
			{
				return value.ToString();
			}
			return Mathf.Abs (Mathf.RoundToInt (value * 100000) / 1000f).ToString();
		}

		public override string ToString ()
		{
			if (string.IsNullOrEmpty (CharFullTypeId) || CharFullTypeId == "0")
				return "CharFullTypeId:0";
			// The format slots are out of order: {4} takes the second value.
			return string.Format ("CharFullTypeId:{0} , Char01Value:{1} , Char02Value:{4} , Locked:{2} , SloatState:{3}", CharFullTypeId, GetValue01Value2UI(), Locked, SlotState, GetValue02Value2UI());
		}
	}
}
