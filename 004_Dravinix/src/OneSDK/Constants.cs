/*
 * Root invoke-key prefix; IapServer's literal keys begin with this same text.
 */
namespace Dravinix.OneSDK
{
    public static class Constants
    {
        public const string InvokeKeyPrefix = "onesdkv2_server";
    }
}
