/*
 * Closes this popup when the embedded reset-password view reports success.
 */
using UnityEngine;

namespace Dravinix.LanviRo
{
	public class LanviRoPopupResetPass : LanviRoBasePopup
	{
		public LanviRoSubResetPass LanviRoSubResetPass;
		public void Awake()
		{
			LanviRoSubResetPass.OnSuccess = Close;
		}
	}
}
