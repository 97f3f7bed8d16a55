/*
 * Decides once, on Awake, which account-info rows are visible. The phone row follows
 * LanviRoMgr.SupportPhoneNumber. The real-name row appears only when Utils.RealNameVisible is true
 * and the account has an email or a phone number.
 */
using UnityEngine;
using Dravinix.OneSDK;

namespace Dravinix.LanviRo
{
    public class SettingAccountInfo : MonoBehaviour
    {
        public GameObject UserNameObj;
        public GameObject PhoneNumberObj;
        public GameObject EmailObj;
        public GameObject RealNameObj;

        void Awake()
        {
            PhoneNumberObj.SetActive(LanviRoMgr.SupportPhoneNumber);

            if (Utils.RealNameVisible)
            {
                // Only null counts as missing here, so an empty email or phone string still shows
                // the real-name row.
                if (OneSDKAccountMgr.Email == null &&
                    OneSDKAccountMgr.MobilePhoneNumber == null)
                {
                    RealNameObj.SetActive(false);
                }
                else
                {
                    RealNameObj.SetActive(true);
                }
            }
            else
            {
                RealNameObj.SetActive(false);
            }
        }
    }
}
