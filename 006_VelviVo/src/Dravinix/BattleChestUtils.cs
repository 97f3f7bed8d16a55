// The game's own chest-slot states as the chest page numbers them (-1 empty slot, 0 empty, 1 got, 2 timing, 3 can open).
namespace Dravinix
{
    public static class BattleChestUtils
    {
        public enum ChestStateInSlot
        {
            Invalid = -1,
            Empty = 0,
            Locked = 1,
            Unlocking = 2,
            Unlocked = 3,
        }
    }
}
