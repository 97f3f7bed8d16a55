// Device-level helpers: network reachability and wiping the saved data.
using UnityEngine;

namespace Dravinix.Common
{
    public static class Utility
    {
        /// <summary>True when the device has some network connection.</summary>
        public static bool InternetReachabe => Application.internetReachability != NetworkReachability.NotReachable;

        /// <summary>Deletes every saved preference.</summary>
        public static void ResetAllData()
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }
    }
}
