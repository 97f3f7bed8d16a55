/*
 * Lists the purposes a verification code can be requested for, from login to real-name lookup.
 */
namespace Dravinix.OneSDK
{
    [EnumGenerator]
    public enum VerifyCodeUsage
    {
        /// <summary>
        /// Zero, so an unset value means no purpose.
        /// </summary>
        None = 0,
        Login  = 1,
        VerifyEmail  = 2,
        ResetPass  = 3,
        ChangeMobilePhoneNumber  = 4,
        ChangeEmail = 5,
        BindingEmail  = 6,
        BindingMobilePhoneNumber  = 7,
        ChangeUserName = 8,
        GetRealNameInfo = 9,
    }
}
