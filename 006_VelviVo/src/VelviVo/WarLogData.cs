/*
 * Holds one war log entry as a creation time, a text and a type string. The values are fixed at
 * construction because the setters are private.
 */
using Dravinix;
using UnityEngine;

namespace VelviVo
{
    public class WarLogData
    {
        public int CreateAt { get; private set; }
        public string LogStr { get; private set; }
        public string LogType { get; private set; }

        public WarLogData(int createAt, string logStr, string logType)
        {
            CreateAt = createAt;
            LogStr = logStr;
            LogType = logType;
        }
    }
}
