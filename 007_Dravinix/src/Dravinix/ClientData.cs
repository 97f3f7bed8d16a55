/*
 * Static session state for the local player, shared process-wide and set by other code.
 */
using UnityEngine;

namespace Dravinix
{
	    public static class ClientData 
	    {
	        public static string ClientId;
	        public static int PlayerId;
	        public static int PlayerLevel;
			public static string UserAlias;
	        public static int TeamId;
			public static string HostNameMD5;
			public static string NextScene2LoadName;
            public static string LastScene;

		    /// <summary>
		    /// TEAMID_NULL is 0, so a TeamId left at its default counts as not in a team.
		    /// </summary>
		    public static bool InTeam { get { return TeamId != MiscData.TEAMID_NULL; } }
	    }
	}
