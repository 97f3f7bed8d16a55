/*
 * Serializable record of a session token, account id and optional account type, which
 * OneSDKAccountMgr stores as JSON under one prefs key.
 */
using System;

namespace Dravinix.OneSDK
{
    [Serializable]
    public class LoginCredential
    {
        public string SessionToken { get; set; }

        public string AccountId { get; set; }
        public AccountType? AccountType { get; set; }
        
        public LoginCredential()
        {
            
        }

        public LoginCredential(AccountType? accountType)
        {
            AccountType = accountType;
        }
    }
}
