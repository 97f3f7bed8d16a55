// A medal-ladder node's reward state; 1 is the claimable one, as MainMedalLadderContext tests (own code from the callers).
namespace Dravinix
{
    public enum LadderState
    {
        UnReceived = 0,
        CanReceive = 1,
        Received = 2,
    }
}
