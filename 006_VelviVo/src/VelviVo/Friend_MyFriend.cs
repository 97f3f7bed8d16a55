// The game's own friend-list tab of Social_Friend, written in its plainest form from its callers (Social_Friend opens it by name; FriendBubble and SocialBubble check it is shown).
namespace VelviVo
{
    public class Friend_MyFriend : AbstractPage
    {
        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
        }
    }
}
