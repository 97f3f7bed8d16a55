// The game's own fund activity state ("st" from the server); HighLiminted closes the fund.
namespace Dravinix
{
    public enum FundationState
    {
        HighLiminted = 1,
    }
}
