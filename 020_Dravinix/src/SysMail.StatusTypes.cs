// The status values that SysMailHandler stores in SysMail rows (same numbers as MailHandler's parameters).
namespace Dravinix
{
    public partial class SysMail
    {
        public enum ReadStatusTypes
        {
            NotRead = 0,
            JustRead = 1,
        }

        public enum ReceiveStatusTypes
        {
            None = 0,
            NotReceived = 1,
            JustReceive = 2,
        }
    }
}
