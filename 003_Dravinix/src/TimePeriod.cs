/*
 * Pairs an opening and a closing integer offset for a limited period, printed by ToString.
 */
using Dravinix;

namespace Dravinix
{
	public class TimePeriod
	{
		public int openOffset; // 软限制开始的offset
		public int closeOffset; // 社限制结束的offset

		public override string ToString()
		{
			return string.Format("[TimePeriod: openOffset={0}, closeOffset={1}]", openOffset, closeOffset);
		}
	}
}
