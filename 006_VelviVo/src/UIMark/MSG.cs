// The messages the marks listen to; only the names are used (through nameof) as Messenger event names.
namespace UIMark
{
    public enum MSG
    {
        MSG_GameDataUpdate, UserProfileUpdate, MSG_SysMailUpdate, MSG_TeamMailUpdate, MSG_BattleReportUpdate,
        AirbaseProfileUpdate, MSG_RefreshAllMark, MSG_RefrehMarkItem, MSG_GiftStoreMarkClick,
    }
}
