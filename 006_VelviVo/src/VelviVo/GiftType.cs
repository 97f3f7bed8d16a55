// The game's own sections of the gift-bag store tab, as the "To" values PageHepler.ToStore sends (Festival has no caller that sends it).
namespace VelviVo
{
    public enum GiftType
    {
        SeasonPass = 1,
        PushPlane = 2,
        NewPlayer = 3,
        NewbieEquip = 4,
        Equip = 5,
        SupplyBox = 6,
        AnniversaryManual = 7,
        TriggerResearch = 8,
        Festival = 9,
    }
}
