// The game's own war-log entry types as the war-log page numbers them (1 declare, 2 abandon).
namespace Dravinix
{
    public enum WarTyp
    {
        Declare = 1,
        Evacuate = 2,
    }
}
