// The game's own friends tab of the profile pop-up, written in its plainest form from its caller (PopPage_Profile opens it by name).
namespace VelviVo
{
    public class Profile_Friends : AbstractPage
    {
        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
        }
    }
}
