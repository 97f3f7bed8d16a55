// The game's own kind of account name the account UI's input switches between (own code written from its users; the dropdown's order).
namespace Dravinix.LanviRo
{
    public enum InputType
    {
        PhoneNum,
        Email,
        Phone = PhoneNum, // name used by VerifyCodeLogin and PasswordLogin
    }
}
