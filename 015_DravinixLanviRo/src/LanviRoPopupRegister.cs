/*
 * Wires the embedded register view in Start so that success closes this popup and then raises
 * OnRegisterSuccess.
 */
using System;

namespace Dravinix.LanviRo
{
	public class LanviRoPopupRegister : LanviRoBasePopup
	{
		public LanviRoSubRegister LanviRoSubRegister;
		public Action OnRegisterSuccess;

		private void Start()
		{
			LanviRoSubRegister.OnRegisterSuccess = () =>
			{
				Close();
				OnRegisterSuccess?.Invoke();
			};
		}
	}
}
