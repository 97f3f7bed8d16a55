/*
 * Two-step deletion confirmation: Show sets the first message and the text for the second step.
 * The first tap on the right button switches to that second text, relabels the button and scrolls
 * to the bottom. Only the second tap fires OnDeleteConfirmed and closes.
 */
using System;
using Serilog;
using UnityEngine.UI;

namespace Dravinix.LanviRo
{
	public class LanviRoPopupDeleteConfirm : LanviRoBasePopup
	{
		public LanviRoLongText Content;

		private bool _secondConfirmation = false;
		public Text RigthtButtonText;
		public ScrollRect ScrollRect;
		public Action OnDeleteConfirmed;

		private string _doubleConfirmContent;
		private void Start()
		{
			_secondConfirmation = false;
			RigthtButtonText.text = LanguageMgr.GetValue("NextStep");
		}
		
		public void Show(string content, string doubleConfirmContent)
		{
			Content.SetText(content);
			_doubleConfirmContent = doubleConfirmContent;
		}

		public void OnTapCancel()
		{
			Close();
		}

		public void OnTapRightButton()
		{
			if (!_secondConfirmation)
			{
				_secondConfirmation = true;
				Content.SetText(_doubleConfirmContent);
				RigthtButtonText.text = LanguageMgr.GetValue("DeleteAccountConfirm");
				ScrollRect.verticalNormalizedPosition = 0;
			}
			else
			{
				OnDeleteConfirmed?.Invoke();
				Close();
			}
		}
	}
}
