/*
 * Holds the data shown on another player's profile page. Plain properties are filled by name from
 * a server dictionary. The write-only string properties BattleRecord, OwnerPlanes, MedalRecord and
 * SznMan each take a JSON text, parse it, and spread the values over the public fields. Setting
 * Exp also recomputes Level and ExpProgress from the experience config.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class PlayerProfile
    {
		public int id { get; set; }
        public string UserAlias { get; set; }
		public string UserAvatar {get;set;}
		public string PlayerTag
		{
			// Built on each read from id with a width argument of 9; it is never stored, so it
			// always follows the current id.
			get { return TagUtils.Encode(id, 9); }
		}

        public double Vip { get; set; }

        private int exp;
        /// <summary>
        /// Each assignment recomputes Level and ExpProgress from the experience config. Level is a
        /// field, so reflection over properties never sets it directly; it only changes through
        /// this setter.
        /// </summary>
        public int Exp {
            get { return exp; }
            set
            {
                exp = value;
                Level = CfgDataCollection.GetExpCfgData().GetLevel(value);
                ExpProgress = CfgDataCollection.GetExpCfgData().CalcLevelProgress(value);
            }
        }

        public int Level;

        public float ExpProgress { get; private set; }

        public int RankLevel;

		/// <summary>
		/// Nothing in this class assigns this property.
		/// </summary>
		public string ChampionsLeaguehRwd {get;private set;}

		public float TotalTime;

		public float PVP1TotalTime;
		public int PVP1Count;
		public int PVP1WinCount;

		public float PVP2TotalTime;
		public int PVP2Count;
		public int PVP2WinCount;

		public float PVP4TotalTime;
		public int PVP4Count;
		public int PVP4WinCount;
		public int PVP4KillCnt;

		public int TerritoryBattleCnt;
		public int TerritoryBattleWinCnt;

		public int OwnedPlaneCount;

		public int TZCnt;
		public int TZGotBp;
		public int TZWinCnt;

		public int HDCnt;
		public int HDGotBp;
		public int HDWinCnt;

        public bool IsGeneralMedalOpen;

		public string BattleRecord
		{
			set
			{
				// If the text is not a JSON object, dict is null and every battle field keeps its
				// earlier value. If the object parses, any missing key resets its field to 0.
				var dict = Json.Deserialize (value) as Dictionary<string, object>;
				if (dict != null) {
                        TotalTime = DataUtil.TryGetFloat(dict, "TotalTime", 0);

                        PVP1Count = DataUtil.TryGetInt(dict, "PVP1Count", 0);
                        PVP1WinCount = DataUtil.TryGetInt(dict, "PVP1WinCount", 0);
                        PVP1TotalTime = DataUtil.TryGetFloat(dict, "PVP1TotalTime", 0);

                        PVP2Count = DataUtil.TryGetInt(dict, "PVP2Count", 0);
                        PVP2WinCount = DataUtil.TryGetInt(dict, "PVP2WinCount", 0);
                        PVP2TotalTime = DataUtil.TryGetFloat(dict, "PVP2TotalTime", 0);

                        PVP4Count = DataUtil.TryGetInt(dict, "PVP4Count", 0);
                        PVP4WinCount = DataUtil.TryGetInt(dict, "PVP4WinCount", 0);

                        PVP4KillCnt = DataUtil.TryGetInt(dict, "PVP4KillCnt", 0);
                        PVP4TotalTime = DataUtil.TryGetFloat(dict, "PVP4TotalTime", 0);

                        TZCnt = DataUtil.TryGetInt(dict, "TZCnt", 0);
                        TZGotBp = DataUtil.TryGetInt(dict, "TZGotBp", 0);
                        TZWinCnt = DataUtil.TryGetInt(dict, "TZWinCnt", 0);

                        HDCnt = DataUtil.TryGetInt(dict, "HDCnt", 0);
                        HDGotBp = DataUtil.TryGetInt(dict, "HDGotBp", 0);
                        HDWinCnt = DataUtil.TryGetInt(dict, "HDWinCnt", 0);

                        // The server keys here are the short forms TBCnt and TBWCnt, not the field
                        // names.
                        TerritoryBattleCnt = DataUtil.TryGetInt(dict, "TBCnt", 0);
						TerritoryBattleWinCnt = DataUtil.TryGetInt(dict, "TBWCnt", 0);
						// Profile里展示的信息无需留存过多的战绩，现保留单机与跨服战绩即可
					}
			}
		}

		public string OwnerPlanes {
			set{
				// Only the length of the JSON array is kept. For example, "[1,2,3]" gives
				// OwnedPlaneCount 3. Text that is not an array leaves the count unchanged.
				var list = Json.Deserialize (value) as List<object>;
				if (list != null)
				{
					OwnedPlaneCount = list.Count;
				}
			}
		}

		public string MedalRecord
		{
			set{
                // Each section ("cur", "best", "last") is applied only when its key is present and
                // ParseSeason returns a record. Absent sections keep their old values.
                var dict = Json.Deserialize(value) as Dictionary<string, object>;
				if (dict != null)
				{
                    if (dict.ContainsKey("cur"))
					{
                        SeasonRecord curRecord = MedalProfile.ParseSeason(dict["cur"] as Dictionary<string, object>);
						// The current record counts only if its startAt matches the running
						// season's StartAt. A stale season sets RankLevel to 0 but leaves
						// CurrentSeasonMedal and CurrentSeasonMaxMedal as they were.
						if (curRecord != null && curRecord.startAt == ProfileMgr.SeasonProfile.StartAt)
						{
							CurrentSeasonMedal = curRecord.T;
							CurrentSeasonMaxMedal = curRecord.max;
							// The rank is derived from the medal count through the rank config,
							// not read from the server.
							RankLevel = CfgDataCollection.GetRankEtcCfgData().GetRank(curRecord.T);
						}
						else
						{
							RankLevel = 0;
						}
					}

					if (dict.ContainsKey("best"))
					{
						SeasonRecord bestRecord = MedalProfile.ParseSeason(dict["best"] as Dictionary<string, object>);
						if (bestRecord != null)
						{
							BestSeasonMedal = bestRecord.T;
							BestSeasonRank = bestRecord.rank;
							BestSeasonTime = bestRecord.startAt;
						}
					}

					if (dict.ContainsKey("last"))
					{
						SeasonRecord lastRecord = MedalProfile.ParseSeason(dict["last"] as Dictionary<string, object>);
						if (lastRecord != null)
						{
							LastSeasonMedal = lastRecord.T;
							LastSeasonRank = lastRecord.rank;
							LastSeasonTime = lastRecord.startAt;
						}
					}

					if (dict.ContainsKey("open"))
					{
						// The value goes through ToString and int.Parse, so 1 or "1" opens it. Any
						// other number gives false, and text that is not a number throws.
						IsGeneralMedalOpen = int.Parse(dict["open"].ToString()) == 1;
					}
					else
					{
						IsGeneralMedalOpen = false;
					}

					if (dict.ContainsKey("medal"))
					{
						GeneralMedal = int.Parse(dict["medal"].ToString());
					}
					else
					{
						GeneralMedal = 0;
					}

					// "hmm" is read with a default of 0 when the key is missing.
					HistoryMaxMedal = DataUtil.TryGetInt(dict, "hmm", 0);
				}
			}
		}

        public bool HasSeasonManualPrivilege { get; private set; }

        public string SznMan
        {
            set
            {
                // Only "ti" equal to 1 grants the privilege. A missing key, any other number, or
                // text that is not a JSON object all give false.
                var dict = Json.Deserialize(value) as Dictionary<string, object>;
                if (dict != null)
                {
                    HasSeasonManualPrivilege = DataUtil.TryGetInt(dict, "ti", 0) == 1;
				}
				else
				{
					HasSeasonManualPrivilege = false;
				}
            }
        }

        /// <summary>
        /// Stamped with server time by PlayerProfilePool after each fill. That class uses it to
        /// decide when the cached profile is too old.
        /// </summary>
        public double UpdateTime;

        public int CurrentSeasonMedal;
		
		public int CurrentSeasonMaxMedal;

        public int GeneralMedal;

        public int BestSeasonMedal;
        public int BestSeasonRank;
        /// <summary>
        /// Starts as an empty string so the page has text to show before any "best" season record
        /// arrives.
        /// </summary>
        public string BestSeasonTime = string.Empty;

        public int LastSeasonMedal;
        public int LastSeasonRank;
        public string LastSeasonTime = string.Empty;

        public int TeamId { get; set; }
        public string TeamAvatar { get; set; }
        public string TeamName { get; set; }
        public int HistoryMaxMedal { get; private set; }

        public int AirbaseCurrentBestScore { get; private set; }
        public int AirbaseHistoryBestScore { get; private set; }
    }
}
