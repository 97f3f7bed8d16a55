/*
 * Plain data for one infinite battle entry as filled by the profile; AlreadyPrepare reports true
 * only when State is 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    public class InfiniteBattle
    {
        public int MasterId;
        public long EntryStartTime;
        public long EntryEndTime;
        public long BattleTime;
        public List<string> PlaneList;
        public int State;
        public bool AlreadyPrepare()
        {
            return this.State == 0;
        }
    }
}
