/*
 * Small static helpers that send two fixed server requests, read the configured region and compare
 * dotted version strings numerically.
 */
using System;
using Dravinix.GameFramework;

namespace Dravinix
{
    public static class ProfileUtils
    {
        public static void ResponseServerCallbackMsg(string msg)
        {
            AsyncJsonRPC.Request("ClientResponseCallbackMsg", msg);
        }

        public static void RequestUpdateUserProfile()
        {
            AsyncJsonRPC.Request("UpdateUserProfile");
        }

        public static ServerRegion GetServerRegion()
        {
            return GameConfig.Region;
        }

        /// <summary>
        /// 比较版本号大小，前面是大的返回正数，前面是小的返回负数，等于返回0
        /// </summary>
        /// <param name="v1">比较值1，如"1.3.12"</param>
        /// <param name="v2">比较值2</param>
        /// <returns></returns>
        public static int CompareVersion(string v1, string v2)
        {
            return CalcVersionVal(v1) - CalcVersionVal(v2);
        }

        /// <summary>
        /// Folds the segments base 1000, left to right: "1.3.12" gives (1×1000+3)×1000+12 =
        /// 1003012. Null or empty gives 0. int.Parse throws on any non-numeric segment.
        /// </summary>
        private static int CalcVersionVal(string version)
        {
            int versionInt = 0;
            if (!String.IsNullOrEmpty(version))
            {
                string[] versionSplits = version.Split('.');
                for (int i = 0; i < versionSplits.Length; i++)
                {
                    if (i > 0)
                    {
                        versionInt *= 1000;
                    }
                    int ver = int.Parse(versionSplits[i]);
                    versionInt += ver;
                }
            }
            return versionInt;
        }
    }
}
