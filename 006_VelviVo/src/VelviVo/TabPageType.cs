// The game's own tab index of the equipment page (PopPage_EquipmentPageModel.TapPageName: 1 create, 2 install, 3 storage), written from its caller (MarketItem).
namespace VelviVo
{
    public enum TabPageType
    {
        STORAGE = 3,
    }
}
