/* 赛季手册 + 本赛季体验 */

using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix.Aot;
using UnityEngine;

namespace Dravinix
{
    public class SeasonManualCfgSeason
    {
        public int id; // 赛季id
        public int theme; // 赛季主题/背景
        public double startTimestamp; // 开启时间
        public double closeTimestamp; // 关闭时间
        public List<string> planeList; // 体验飞机


        /// <summary>
        /// Returns false when planeList is null; otherwise the plane code must match an entry
        /// exactly, using the case-sensitive string equality List.Contains applies.
        /// </summary>
        public bool IsExperiencePlane(string planeCode)
        {
            return this.planeList != null && this.planeList.Contains(planeCode);
        }
    }
}
