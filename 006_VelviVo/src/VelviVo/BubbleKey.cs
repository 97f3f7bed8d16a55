// The game's own bubble-name table, written from its caller (TeamDonationRequestItem); each name is the bubble's class and prefab name.
namespace VelviVo
{
    public static class BubbleKey
    {
        public const string DonationDataBubble = "DonationDataBubble";
    }
}
