// The game's own section index inside the store's Store_Discount tab (PageHepler opens the diamond section with "To" 1), written from its caller (Store_Discount).
namespace VelviVo
{
    public enum StoreViewType
    {
        DIAMOND = 1,
    }
}
