// The game's own IAP product primary keys named in code; 800 is the season pass (Store_GiftBagModel buys it by that key).
namespace VelviVo
{
    public enum ProductType
    {
        SeasonPass = 800,
    }
}
