/*
 * Data models for team features. TeamGift and TeamMember are built from server dictionaries,
 * PendingData is a plain record, and HallOfFame keeps a timestamp used to compute an avatar's
 * remaining time. TeamGift.Load requires its core keys and returns null when any is missing or
 * malformed, logging the exception. The TeamMember constructor reads each key only if it is
 * present and leaves absent fields at their defaults. Several values arrive as JSON strings nested
 * inside the dictionary and are deserialized with MiniJSON.
 */
using DG.Tweening;
using System.Collections.Generic;
using Dravinix;
using Dravinix.MiniJSON;

namespace Dravinix
{
	public class TeamGift
	{
		public int id;
		public int TycoonId;
		public string TycoonAilas;
		public bool IsVip;
		public int Quantity;
		public int LeftCount;
		public List<int> ReceiveInfo;
		public long Time;
		public int GiftType;
		public static TeamGift Load(IDictionary<string, object> dict)
		{
			if (dict != null)
			{
				try
				{
					var data = new TeamGift();
					// Indexing a missing key or parsing a bad number throws. The catch below logs
					// it and the method returns null rather than a partly filled gift.
					data.id = int.Parse(dict["id"].ToString());
					data.TycoonId = int.Parse(dict["TId"].ToString());
					data.TycoonAilas = dict["TA"].ToString();
					data.IsVip = int.Parse(dict["V"].ToString()) == 1;
					data.Quantity = int.Parse(dict["Q"].ToString());
					data.LeftCount = int.Parse(dict["LC"].ToString());
					data.Time = long.Parse(dict["T"].ToString());
					// GT is the only optional key here; it falls back to 0.
					data.GiftType = DataUtil.TryGetInt(dict, "GT", 0);
					data.ReceiveInfo = new List<int>();
					// RI holds a JSON array string. If it does not deserialize to a list,
					// ReceiveInfo stays empty instead of null.
					var rec = Json.Deserialize(dict["RI"].ToString()) as List<object>;
					if (rec != null)
					{
						foreach (var item in rec)
						{
							data.ReceiveInfo.Add(int.Parse(item.ToString()));
						}
					}
					return data;
				}
				catch (System.Exception e)
				{
					UnityEngine.Debug.LogException(e);
				}
			}
			return null;
		}

		public double GetLeftTime()
		{
			// Subtracts the time elapsed since Time from 86400. The result is not clamped and goes
			// negative once more than 86400 has passed.
			return 86400d - (MonoSingleton<TimeManager>.Inst.ServerTimestamp - Time);
		}
	}

	public class TeamMember
	{
		public int id;
		public int PlayerId => id;
		public string UserAlias;
		public int Exp;
		public int Level;
		public int VSPoint;
		public TeamTitleEnum TeamTitle;
		public int Reward;
		public bool IsRookieReward;
		public long JoinTeamTime;
		public long RealyJoinTeamTime;
		public long Vip;
		public bool HasSeasonManualPrivilege;
		public DonationRequestProfile DonationRequestProfile = new DonationRequestProfile(); //贡献申请
		public DonationProfile DonationProfile = new DonationProfile(); //已贡献

		public TeamMember(int id, Dictionary<string, object> dict)
		{
			this.id = id;
			if (dict != null)
			{
				if (dict.ContainsKey("UserAlias"))
					UserAlias = dict["UserAlias"].ToString();
				if (dict.ContainsKey("Exp"))
				{
					Exp = int.Parse(dict["Exp"].ToString());
					// Level is derived from Exp through the exp config, so it only changes when
					// Exp is supplied.
					Level = CfgDataCollection.GetExpCfgData().GetLevel(Exp);
				}
				if (dict.ContainsKey("MedalRecord"))
				{
					var medalRecord = Json.Deserialize(dict["MedalRecord"].ToString()) as Dictionary<string, object>;
					if (medalRecord != null && medalRecord.ContainsKey("cur"))
					{
						var cur = MedalProfile.ParseSeason(medalRecord["cur"] as Dictionary<string, object>);
						// If ParseSeason returns null, VSPoint falls back to 0.
						VSPoint = cur?.T ?? 0;
					}
				}
				if (dict.ContainsKey("TeamEtc"))
				{
					var dictEtc = Json.Deserialize(dict["TeamEtc"].ToString()) as Dictionary<string, object>;
					if (dictEtc != null)
					{
						JoinTeamTime = DataUtil.TryGetLong(dictEtc, "jt", 0);
						RealyJoinTeamTime = DataUtil.TryGetLong(dictEtc, "rjt", 0);
					}
				}
				if (dict.ContainsKey("T"))
				{
					// Titles below 10 are scaled by 10 before the enum cast. Example: 3 becomes
					// 30, while 25 stays 25.
					var title = System.Convert.ToInt32(dict["T"]);
					if (title < 10)
					{
						title *= 10;
					}

					TeamTitle = (TeamTitleEnum)title;
				}
				if (dict.ContainsKey("R"))
				{
					Reward = int.Parse(dict["R"].ToString());
				}
				if (dict.ContainsKey("R_IsRookie"))
				{
					// A non-numeric value leaves temp at 0, so IsRookieReward becomes false.
					int.TryParse(DataUtil.TryGetString(dict, "R_IsRookie", ""), out var temp);
					IsRookieReward = temp == 1;

				}
				if (dict.ContainsKey("DR"))
				{
					if (DonationRequestProfile == null)
					{
						DonationRequestProfile = new DonationRequestProfile();
					}
					DonationRequestProfile.LoadProfile(dict["DR"].ToString());
				}
				if (dict.ContainsKey("DN"))
				{
					if (DonationProfile == null)
					{
						DonationProfile = new DonationProfile();
					}

					DonationProfile.LoadProfile(dict["DN"].ToString());
				}
				if (dict.ContainsKey("Vip"))
				{
					Vip = DataUtil.TryGetLong(dict, "Vip", 0);
				}
				if (dict.ContainsKey("SMT"))
				{
					// Only the value 1 grants the privilege; any other value, or a missing one,
					// means false.
					HasSeasonManualPrivilege = DataUtil.TryGetInt(dict, "SMT", 0) == 1;
				}
			}
		}
	}

	public class PendingData
	{
		public int id;
		public int medal;
		public long time;
		public string name;
		public string avatar;
		public long vipTime;
		public bool hasSMPrivilege;
	}

	public class HallOfFame
	{
		public HallOfFame() : this(null)
		{
		}

		public HallOfFame(Dictionary<string, object> dataDic)
		{
			if (dataDic == null)
			{
				return;
			}

			// The parameterless constructor passes null, which leaves Time at 0.
			Time = DataUtil.TryGetInt(dataDic, "Time", 0);
		}

		//获取头像剩余有效时间
		public double GetAvatarRemainSeconds()
		{
			if (!Singleton<UserProfile>.Inst.InTeam)
				return 0;

			// 15552000=180d*24h*60min*60s 服务器存储时间戳精确到秒，计算剩余时间时也先取整
			var val = this.Time + 15552000 - (int)MonoSingleton<TimeManager>.Inst.ServerTimestamp + 1;
			if (val < 0)
				val = 0;
			return val;
		}

		public int Time { get; set; }
	}
}
