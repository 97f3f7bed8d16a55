/*
 * Maps a team title one step down or up. Demotion turns Director into Commander and Commander into
 * Staff; promotion turns Staff into Commander and Commander into Director. Member, and any other
 * value, throws an Exception, and Member is checked first with its own message.
 */
using System;
using Dravinix.Photon;

namespace Dravinix
{
    public static class TeamTitleHelper
    {
        public static TeamTitleEnum GetDeomoteTitle(TeamTitleEnum titleEnum)
        {
            if (titleEnum == TeamTitleEnum.Member)
                throw new Exception("职位错误");
            
            if (titleEnum == TeamTitleEnum.Commander)
            {
                return TeamTitleEnum.Staff;
            }

            if (titleEnum == TeamTitleEnum.Director)
            {
                return TeamTitleEnum.Commander;
            }

            throw new Exception("队员不能降职");
        }

        public static TeamTitleEnum GetPromoteTitle(TeamTitleEnum titleEnum)
        {
            if (titleEnum == TeamTitleEnum.Member)
                throw new Exception("职位错误");
            
            if (titleEnum == TeamTitleEnum.Staff)
            {
                return TeamTitleEnum.Commander;
            }

            if (titleEnum == TeamTitleEnum.Commander)
            {
                return TeamTitleEnum.Director;
            }

            throw new Exception("指挥官不能晋升");
        }
    }
}
