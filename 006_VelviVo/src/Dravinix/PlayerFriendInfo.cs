/*
 * Extends PlayerBriefInfo with friend-list data: timestamps, a common friend count, convId and
 * hasSMPrivilege.
 */
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class PlayerFriendInfo: PlayerBriefInfo
    {
        public double timestamp;
        public int commonFriendCount;
        public int convId;

        public double lastLoginTime;
        public double vipTime;
        public bool hasSMPrivilege;
    }
    
}
