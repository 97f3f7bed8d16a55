/*
 * One recent login device: its name, id, city, and login time as a long.
 */
namespace Dravinix.OneSDK
{
    public class LoginDeviceInfo
    {
        public string DeviceName { get; set; }
        public string DeviceId { get; set; }
        public string CityName { get; set; }
        public long LoginTime { get; set; }
    }
}
