/*
 * Plain record of one airbase snapshot: a player's id, alias, season score and rank, plus facility
 * and buff maps and attack and defense plane lists.
 */
using System.Collections.Generic;
using AOT;

namespace Dravinix
{
    [GenerateHotfixWrapper]
    public class CachedAirbase
    {
        public int PlayerId;
        public string UserAlias;
        public int SeasonScore;
        public int Rank;
        public Dictionary<int,AirbaseFacilityData> Facility;
        public Dictionary<int,float> Buff;
        public List<string> AttackPlanes;
        public List<string> DefensePlanes;
    }
}
