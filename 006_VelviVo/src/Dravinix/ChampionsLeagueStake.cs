/*
 * Plain data record for one champions league stake: its amount, multiple, group, stage, result and
 * claim state.
 */
using UnityEngine;
using Dravinix.Realtime;

namespace Dravinix
{
public class ChampionsLeagueStake
    {
        public int SqlId;
        public int StakeId;
        public int StakePlayerId;
        public ChampionsLeagueStakeType StakeType;
        public int StakeGold;
        public float StakeMultiple;
        public ChampionsLeague_GroupType GroupType;
        public int Stage;
        public ChampionsLeagueStakeResultType ResultType;
        public ChampionsLeagueStakeRecvStateType RecvState;

        /// <summary>
        /// The debug text lists every field except GroupType and Stage.
        /// </summary>
        public override string ToString()
        {
            return $"SqlId:{SqlId} , StakeId:{StakeId} , StakePlayerId:{StakePlayerId} , StakeType:{StakeType} , StakeGold:{StakeGold} , StakeMultiple:{StakeMultiple} , ResultType:{ResultType} , RecvState:{RecvState}";
		}
	}
}
