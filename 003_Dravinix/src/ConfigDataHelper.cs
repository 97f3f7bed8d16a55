/*
 * Resolves config text by name, preferring content the server pushed in through
 * SetServerConfigData and otherwise asking the ConfigLoader delegate for a TextAsset. ConfigLoader
 * must be assigned before the first read that misses the server table, and ClearServerConfigData
 * makes later reads fall back to the loader.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    public static class ConfigDataHelper
    {
        public static System.Func<string, TextAsset> ConfigLoader;


        public static string ReadFileContent(string fileName, bool logError = true)
        {
            if (_serverConfigData.TryGetValue(fileName, out var content))
            {
                Debug.LogWarningFormat("{0} 从服务端读取", fileName);
                return content;
            }
            var asset = ConfigLoader(fileName);
            if (asset != null)
            {
                return asset.text;
            }

            return null;
        }

        private static Dictionary<string, string> _serverConfigData = new Dictionary<string, string>();


        public static void SetServerConfigData(string fileName, string content)
        {
            _serverConfigData[fileName] = content;
        }


        public static void ClearServerConfigData()
        {
            _serverConfigData.Clear();
        }
    }
}
