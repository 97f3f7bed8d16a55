/*
 * Base type holding an activity period's id, tag, start time and end time.
 */
using System;

namespace Dravinix
{
	public abstract class BasicActivityCfgPeriod
	{
		public int id;
        public string tag;
        public DateTime startTime;
		public DateTime endTime;
	}
}
