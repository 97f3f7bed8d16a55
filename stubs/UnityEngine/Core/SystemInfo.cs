// Stand-in for UnityEngine.SystemInfo (plain .NET): a mid-range Android phone; the device id is kept in the run folder.
using System;
using System.IO;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        static string s_Id, s_IdFolder;

        public static string deviceUniqueIdentifier
        {
            get
            {
                string folder = Application.persistentDataPath;
                if (s_Id != null && s_IdFolder == folder) return s_Id;
                string file = Path.Combine(folder, "device_id.txt");
                string id = null;
                try { if (File.Exists(file)) id = File.ReadAllText(file).Trim(); } catch (IOException) { }
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString("N");
                    try { File.WriteAllText(file, id); } catch (IOException) { }
                }
                s_IdFolder = folder;
                return s_Id = id;
            }
        }
        public static string deviceName { get { return "Android Device"; } }
        public static string operatingSystem { get { return "Android OS 12 / API-31"; } }
        /// <summary>
        /// Fixed at 4096 here; Unity reports the device's actual memory in megabytes.
        /// </summary>
        public static int systemMemorySize { get { return 4096; } }
        public static bool supportsInstancing { get { return true; } }
    }
}
