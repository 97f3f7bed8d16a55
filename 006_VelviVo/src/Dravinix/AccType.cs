// The game's own accelerate ids of ProgressAccProfile (1 map tower, 2 laboratory, 3 renown, 5 BP donate are used by number; 4 opens chests).
namespace Dravinix
{
    public enum AccType
    {
        Acc_OpenChest = 4,
    }
}
