/*
 * Pairs a player id with an integer challenge timestamp.
 */
namespace Dravinix
{
    public struct AirbaseChallengeData
    {
        public int PlayerId;
        public int ChallengeTimestamp;
    }
}
