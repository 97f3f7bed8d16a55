// The game's render layers by name (Layer = E5LayerMask.Type in the ranking pages).
namespace Dravinix
{
    public static class E5LayerMask
    {
        public enum Type
        {
            Default = 0,
            TransparentFX = 1,
            IgnoreRaycast = 2,
            Water = 4,
            UI = 5,
        }
    }
}
