/*
 * Weekly period config record holding an id, an offset and a sustain value, with a ToString for
 * logs.
 */
using UnityEngine;

namespace Dravinix
{
    public class WeeklyPeriodCfgInfo
    {
        public int id;
        public int offset;
        public int sustain;

        public override string ToString()
        {
            return string.Format("[WeeklyPeriodCfgInfo: id={0}, offset={1}, sustain={2}]",
                                 id, offset, sustain);
        }
    }
}
