/*
 * Popup with a title, a body and up to two buttons: Show fills the text and can hide the close
 * button, SetButtonText fills or hides the buttons, and each button tap closes the popup and then
 * runs its callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dravinix.LanviRo
{
    public class LanviRoMessageBox : LanviRoBasePopup
    {
        public Text Title;
        public Text Content;
        public Text OkText;
        public Text CancelText;

        public Action OnActionOk;
        public Action OnActionCancel;
        public Button CancelButton;
        public Button OkButton;

        public Button CloseBtn;

        public void Show(string title, string content, bool forbiddenClose = false)
        {
            this.Title.text = title;
            this.Content.text = content;
            this.CloseBtn.gameObject.SetActive(!forbiddenClose);
        }

        /// <summary>
        /// A null label hides its button instead of keeping the old text, and nothing here shows
        /// that button again.
        /// </summary>
        public void SetButtonText(string okText, string cancelText = null)
        {
            if (cancelText != null)
            {
                this.CancelText.text = cancelText;
            }
            else
            {
                CancelButton?.gameObject.SetActive(false);
            }

            if (okText != null)
            {
                this.OkText.text = okText;
            }
            else
            {
                OkButton?.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The callback runs even if CanClose blocked the close.
        /// </summary>
        public void OnTapOk()
        {
            this.Close();
            this.OnActionOk?.Invoke();
        }

        public void OnTapCancel ()
        {
            this.Close();
            this.OnActionCancel?.Invoke();
        }
    }
}
