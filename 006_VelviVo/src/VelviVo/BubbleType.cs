// The game's own bubble-name table, written from its caller (PlaneCharDevItem); each name is the bubble's class and prefab name.
namespace VelviVo
{
    public static class BubbleType
    {
        public const string GeneralBubble = "GeneralBubble";
    }
}
