/*
 * Distinguishes phone from email as the channel a verification code uses.
 */
namespace Dravinix.OneSDK
{
    [EnumGenerator]
    public enum VerifyCodeType
    {
        Phone  = 0,
        Email  = 1,
    }
}
