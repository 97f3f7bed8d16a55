/*
 * Plain per-level data for an officer mission: plane limit, collaborate, boss, time, display level
 * and AI waves. MaxWave is the wave count, and ToString serializes the wave list with MiniJSON.
 */
using System.Collections.Generic;
using Dravinix.Base.EF5;
using Dravinix.MiniJSON;
using UnityEngine;

namespace Dravinix
{
	public class OfficerMissionLevelData
	{
		public int level;
		public string limitPlaneCat;
		public int collaborate;
		public int bossID;
		public int time;
		public int displayLev;
		public List<AiWave> waveList = new List<AiWave>();
		public int MaxWave => waveList.Count;

		public override string ToString()
		{
			return $"[LtGenVictorMissionLevelData: level={level}, limitPlaneCat={limitPlaneCat}, collaborate={collaborate}, bossID={bossID}, time={time}, displayLev={displayLev}, waveList={Json.Serialize(waveList)}, MaxWave={MaxWave}]";
		}
	}
}
