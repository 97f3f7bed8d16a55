/*
 * Serializable holder of a session token together with a new email and a new phone number.
 */
using System;

namespace Dravinix.OneSDK
{
    [Serializable]
    public class ChangeEmailOrPhoneNumberData
    {
        public string SessionToken { get; set; }
        public string NewEmail { get; set; }
        public string NewPhoneNumber { get; set; }
    }
}
