// The game's own kinds of agreement text the account UI's agreement popup shows (own code written from its users).
namespace Dravinix.LanviRo
{
    public enum AgreementType
    {
        UseAgreement,
        Privacy,
        Agreement,
        Common,
    }
}
