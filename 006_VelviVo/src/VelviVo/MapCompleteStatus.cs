// The game's own result codes of a battle report (1 win, 0 draw, -1 loss), as MailPage reads them.
namespace VelviVo
{
    public enum MapCompleteStatus
    {
        Failed = -1,
        Planish = 0,
        Complete = 1,
    }
}
