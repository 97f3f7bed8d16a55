/*
 * Closes and raises RealNameVerifiedSuccess when the embedded real-name form reports success,
 * ignoring the name and ID values.
 */
using System;

namespace Dravinix.LanviRo
{
	public class LanviRoPopupRealName : LanviRoBasePopup
	{
		public SettingSetRealName RealName;
		public Action RealNameVerifiedSuccess;
		private void Awake()
		{
			RealName.OnSuccess = (RealName, IdNum) =>
			{
				Close();
				RealNameVerifiedSuccess?.Invoke();
			};
		}
	}
}
