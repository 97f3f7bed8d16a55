// The game's own whole pages of the account UI that LanviRoBasePage.Show loads (own code written from its users).
namespace Dravinix.LanviRo
{
    public enum PageType
    {
        GuidePage,
        LoginPage,
        MainPage,
        AccountSetting,
    }
}
