/*
 * One row of a team list, read from a positional array sent by the server. UpdateFrom rewrites
 * every field, so pooled instances can be reused for later replies.
 */
using System;
using System.Collections.Generic;

namespace Dravinix
{
    public class TeamLeaderboard
    {
        public int TeamId;
        public string TeamName;
        public string TeamAvatar;
        public TeamTypeEnum TeamType;
        public int TeamRequire;
        public int TeamCount;
        public int TeamPoint;
        public int TeamMemberCount;
        public TeamStatusEnum TeamStatus;

        public string TeamTag
        {
            // Computed from TeamId with a width argument of 6 on each read.
            get { return TagUtils.Encode(TeamId, 6); }
        }

        public TeamLeaderboard(List<object> item)
        {
            UpdateFrom(item);
        }
        /// <summary>
        /// The positions are fixed: 0 point, 1 status, 2 avatar, 3 count, 4 id, 5 member count, 6
        /// name, 7 requirement, 8 type. A list with fewer than nine items throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void UpdateFrom(List<object> item)
        {
            TeamPoint = Convert.ToInt32(item[0]);
            TeamStatus = (TeamStatusEnum)Convert.ToInt32(item[1]);
            TeamAvatar = Convert.ToString(item[2]);
            TeamCount = Convert.ToInt32(item[3]);
            TeamId = Convert.ToInt32(item[4]);
            TeamMemberCount = Convert.ToInt32(item[5]);
            TeamName = Convert.ToString(item[6]);
            TeamRequire = Convert.ToInt32(item[7]);
            TeamType = (TeamTypeEnum)Convert.ToInt32(item[8]);
        }
    }
}
