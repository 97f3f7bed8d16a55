/*
 * Holds a real name, an identity card number and an age as an int.
 */
namespace Dravinix.OneSDK
{
    public class RealNameInfo
    {
        public string RealName { get; set; }
        public string IdentityCard { get; set; }
        public int Age { get; set; }
    }
}
