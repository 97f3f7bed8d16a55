/*
 * Five tech node states, with Empty as the zero default.
 */
namespace Dravinix
{
    public enum AirbaseTechNodeState
    {
        Empty, Lock, Unlock, Build, OptionalBuff
    }
}
