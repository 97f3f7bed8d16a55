// The bubble pages' style helpers that ChestBubble and ChestBalanceItemModel import with "using static";
// every helper they call is found through other classes, so it holds no members yet.
namespace VelviVo
{
    public static class BubbleStyleInfo
    {
    }
}
