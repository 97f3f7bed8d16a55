/*
 * Holds one timed window of the rank event together with its own task list;
 * AnniversaryRankCfgData.Load builds these.
 */
using System;
using System.Collections.Generic;

namespace Dravinix
{
    public class AnniversaryRankActConfig
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public List<AnniversaryRankTaskConfig> TaskList { get; set; }
    }
}
