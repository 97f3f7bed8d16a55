/*
 * Plain data holder with one integer and two int-to-int dictionaries as settable properties, and
 * no logic.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    public class AcePlaneData
    {
        public int OpenRcv { get; set; }

        public Dictionary<int, int> RcvDic { get; set; }

        public Dictionary<int, int> TaskDic { get; set; }
    }
}
