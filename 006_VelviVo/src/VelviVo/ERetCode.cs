// The realtime chat server's reply codes that Social_Global answers with a tip (own code from its call; the value is the project's own).
namespace VelviVo
{
    public enum ERetCode
    {
        WorldChatSpamForbid = 4001,
    }
}
