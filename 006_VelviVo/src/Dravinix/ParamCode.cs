// The game's own byte keys of a flag capture message (the same keys FighterOnTrigger sends: 186 hash code, 107 flag index).
namespace Dravinix
{
    public enum ParamCode : byte
    {
        FlagIndex = 107,
        HashCode = 186,
    }
}
