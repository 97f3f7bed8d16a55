// The game's own state of an airbase shop row (own code from AirbaseProfile.GetExchangeState).
namespace Dravinix
{
    public enum ExchangeState
    {
        Buyable = 0,
        Sold = 1,
        NoMoney = 2,
    }
}
