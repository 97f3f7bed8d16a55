/*
 * Builds one leaderboard entry from a list of values read by position, in one of two layouts
 * chosen by the list's length.
 */
using System;
using System.Collections.Generic;

namespace Dravinix
{
    public class Leaderboard
    {
        public int PlayerId;
        public string UserAlias;
        public int Medal;
        public int Exp;
        public int TeamId;
        public double VipTime;
        public bool HasSMPrivilege;
        public bool HasAirbase;
        public Leaderboard(List<object> item)
        {
            this.UpdateFrom(item);
        }
        public void UpdateFrom(List<object> item)
        {
            Exp = Convert.ToInt32(item[0]);
            // Index 0 is Exp in both layouts. A list of 8 or more has HasAirbase at index 1 and
            // every later field one place further on. A shorter list needs at least 7 items and
            // leaves HasAirbase unchanged, which is false for a new entry. Only a flag value of 1
            // counts as true.
            if (item.Count >= 8)
            {
                HasAirbase = Convert.ToInt32(item[1]) == 1;
                Medal = Convert.ToInt32(item[2]);
                PlayerId = Convert.ToInt32(item[3]);
                HasSMPrivilege = Convert.ToInt32(item[4]) == 1;
                TeamId = Convert.ToInt32(item[5]);
                UserAlias = Convert.ToString(item[6]);
                VipTime = Convert.ToDouble(item[7]);
            }
            else
            {
                Medal = Convert.ToInt32(item[1]);
                PlayerId = Convert.ToInt32(item[2]);
                HasSMPrivilege = Convert.ToInt32(item[3]) == 1;
                TeamId = Convert.ToInt32(item[4]);
                UserAlias = Convert.ToString(item[5]);
                VipTime = Convert.ToDouble(item[6]);
            }
        }
    }
}
