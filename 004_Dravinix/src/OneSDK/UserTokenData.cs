/*
 * Pairs a role id with a user token.
 */
namespace Dravinix.OneSDK
{
    public class UserTokenData
    {
        public string RoleId { get; set; }
        public string UserToken { get; set; }
    }
}
