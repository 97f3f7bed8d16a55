/*
 * Serializable pair of a session token and a password update time.
 */
using System;

namespace Dravinix.OneSDK
{
    [Serializable]
    public class ChangePasswordData
    {
        public string SessionToken { get; set; }
        public long PasswordUpdateTime { get; set; }
    }
}
