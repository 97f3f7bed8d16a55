/*
 * Reads the access level encoded in the user token; VerboseLog is true when it exceeds zero.
 */
using Dravinix.LanviRo;

namespace Dravinix
{
    public static class RoleAccessLevelMgr
    {
        public static AccessLevel GetAccessLevel()
        {
            return (AccessLevel)TokenHelper.GetAccessLevelFromToken(Identifys.UserToken);
        }

        public static bool VerboseLog => (int)GetAccessLevel() > 0;
    }
}
