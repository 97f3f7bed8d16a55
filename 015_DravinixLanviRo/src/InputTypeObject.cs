/*
 * Switches the login input between email and phone number and saves the choice. It fills a
 * dropdown of saved accounts for the active input type. Choosing a saved account copies it into
 * the visible field, and the dropdown selection is then cleared by reflection. GetInputValue
 * returns the typed email, or the full phone number built from the chosen calling code. The
 * saved-accounts event is subscribed in Awake and unsubscribed in OnDestroy.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;

namespace Dravinix.LanviRo
{
    public class InputTypeObject : MonoBehaviour
    {
        /// <summary>
        /// Only OnTapChangeInputType assigns this, so until it runs the property holds the enum's
        /// default value.
        /// </summary>
        public InputType InputType { get; private set; }

        public InputField Email;
        public RectTransform phone;
        public InputField PhoneNum;
        public CustomDropDown phoneCodeDropdown;
        public Dropdown accountsDropdown;
        public Dropdown InputTypeDropDown;
        public Image inputTypeSwitchImage;

        public Action<InputType> OnInputTypeChanged;

        void Awake()
        {
            LanviRoMgr.OnSavedAccountsChanged += UpdateAccounts;

            LanviRoBasePage.InitCustomDropDown(phoneCodeDropdown);

            // The option texts in the scene are language keys and are replaced with their
            // localized values.
            foreach (var dropdownData in InputTypeDropDown.options)
            {
                dropdownData.text = LanguageMgr.GetValue(dropdownData.text);
            }

            // Without phone support the type picker is locked and its switch icon hidden, but the
            // saved type is still applied below.
            if (!LanviRoMgr.SupportPhoneNumber)
            {
                InputTypeDropDown.interactable = false;
                inputTypeSwitchImage.gameObject.SetActive(false);
            }

            InputTypeDropDown.value = LanviRoMgr.GetSavedInputType();
        }

        private void OnDestroy()
        {
            LanviRoMgr.OnSavedAccountsChanged -= UpdateAccounts;
        }

        private void OnEnable()
        {
            // Rebuilds the saved-accounts list every time the object becomes active.
            UpdateAccounts();
        }

        public void OnTapChangeInputType()
        {
            // The dropdown index is cast straight to InputType, so option order must match the
            // enum order.
            this.InputType = (InputType)InputTypeDropDown.value;
            Email.gameObject.SetActive(InputType == InputType.Email);
            phone.gameObject.SetActive(InputType == InputType.PhoneNum);
            LanviRoMgr.SaveInputType(this.InputType);
            UpdateAccounts();
            OnInputTypeChanged?.Invoke(InputType);
        }

        void UpdateAccounts()
        {
            // For phone accounts the list shows only the local number when parsing succeeds and
            // the raw string otherwise. The first saved account fills the input only when it is
            // empty, so text the user has typed is kept.
            var accountsList = LanviRoMgr.GetSavedAccounts(InputType);
            accountsDropdown.ClearOptions();
            accountsDropdown.AddOptions(accountsList.Select(account =>
            {
                if (InputType == InputType.PhoneNum)
                {
                    if (PhoneNumberUtils.ParsePhoneNumber(account, out string _, out string num))
                    {
                        account = num;
                    }
                }

                return new Dropdown.OptionData(account);
            }).ToList());

            //默认显示第一个
            if (accountsList.Count > 0)
            {
                var firstAccount = accountsList[0];
                UpdateInputValue(firstAccount, false);
            }

            ResetAccountDropdown();
        }

        public string GetInputValue(out InputType inputType)
        {
            inputType = InputType;
            // For a phone number, an empty field gives null; otherwise the calling code from
            // phoneCodeDropdown is joined with the typed number. An email is returned as typed,
            // even when empty. Any other type throws.
            return InputType switch
            {
                InputType.PhoneNum => string.IsNullOrEmpty(PhoneNum.text)
                    ? null
                    : PhoneNumberUtils.GetFullPhoneNumber(LanviRoBasePage.GetCallingCountryCode(phoneCodeDropdown),
                        PhoneNum.text),
                InputType.Email => Email.text,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        public string GetCountryCode()
        {
            if (InputType == InputType.PhoneNum)
            {
                return LanviRoBasePage.GetCallingCountryCode(phoneCodeDropdown);
            }

            // Asking for a country code while in email mode throws instead of returning null.
            throw new Exception("Country code is only available for PhoneNum input type.");
        }

        public void OnChangeAccount()
        {
            var accountsList = LanviRoMgr.GetSavedAccounts(InputType);
            // After ResetAccountDropdown the value is -1, so this guard also covers a stale
            // selection, not just a list that shrank.
            if (accountsDropdown.value >= accountsList.Count || accountsDropdown.value < 0)
            {
                return;
            }

            var account = accountsList[accountsDropdown.value];

            // The account is forced into the field, replacing any existing text.
            UpdateInputValue(account, true);

            ResetAccountDropdown();
        }

        void ResetAccountDropdown()
        {
            //重置下拉框已选中的值
            accountsDropdown.GetType()
                .GetField("m_Value", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(accountsDropdown, -1);
        }

        public void OnDeleteButton(RectTransform rectTransform)
        {
            // One is subtracted because the first sibling under the list content is not an account
            // entry; in Unity's Dropdown that slot holds the item template.
            LanviRoMgr.DeleteSavedAccount(InputType, rectTransform.GetSiblingIndex() - 1);
            accountsDropdown.Hide();
        }

        void UpdateInputValue(string val, bool force = false)
        {
            switch (InputType)
            {
                case InputType.PhoneNum:
                    // A phone account is applied only when it parses; both the number field and
                    // the calling code selection are then updated together. The null title is
                    // harmless because SetSelectedOption matches by subtitle.
                    if ((string.IsNullOrWhiteSpace(PhoneNum.text) || force) &&
                        PhoneNumberUtils.ParsePhoneNumber(val, out var callingCode, out var number))
                    {
                        PhoneNum.text = number;
                        phoneCodeDropdown.SetSelectedOption(null, callingCode);
                    }

                    break;
                case InputType.Email:
                    if (string.IsNullOrWhiteSpace(Email.text) || force)
                    {
                        Email.text = val;
                    }

                    break;
            }
        }
    }
}
