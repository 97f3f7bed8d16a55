/*
 * Parses the invite JSON into bind rewards, three integers, a channel list and two task lists: one
 * built from invite-count keys and one from league keys. GetTask indexes into either list, so an
 * index refers to the position of a key in the order Load enumerated it.
 */
using System.Collections.Generic;
using System.Linq;
using Dravinix.MiniJSON;

namespace Dravinix
{
	public class InviteTask
	{
		public InviteTaskType Type { get; set; }
		public int TargetAmount { get; set; }
		public int Data { get; set; }
		public List<RewardContentItem> Rewards { get; set; }
	}

	public class InviteCfgData : TextCfgData
	{
		public override string ConfigFileName { get { return "invite"; } }

		public List<RewardContentItem> BindRewards { get; private set; }
		public int Num { get; private set; }
		public int Level { get; private set; }
		public int Day { get; private set; }
		/// <summary>
		/// Both lists are cleared and refilled on every Load, never replaced.
		/// </summary>
		public readonly List<InviteTask> InviteTaskList = new List<InviteTask>();
		public readonly List<InviteTask> LeagueTaskList = new List<InviteTask>();

		private List<string> _channelList;

		protected override void Load(string json)
		{
			var dict = (Dictionary<string, object>)Json.Deserialize(json);
			BindRewards = CfgDataUtils.ParseRewardList(DataUtil.TryGetString(dict, "bindRewards"));

			var dictIT = DataUtil.TryGetDictionary(dict, "inviteTasks");
			InviteTaskList.Clear();

			Num = DataUtil.TryGetInt(dict, "num");
			Level = DataUtil.TryGetInt(dict, "level");
			Day = DataUtil.TryGetInt(dict, "day");
			// The "channel" string is split on commas into the private channel list.
			_channelList = DataUtil.TryGetString(dict, "channel").Split(',').ToList();

			// Each "inviteTasks" key is an integer target, so "5" gives TargetAmount 5; int.Parse
			// throws on any other text.
			foreach (var item in dictIT)
			{
				InviteTaskList.Add(new InviteTask
				{
					Type = InviteTaskType.Invite,
					TargetAmount = int.Parse(item.Key),
					Rewards = CfgDataUtils.ParseRewardList((string)item.Value)
				});
			}

			var dictLT = DataUtil.TryGetDictionary(dict, "leagueTasks");
			LeagueTaskList.Clear();

			foreach (var item in dictLT)
			{
				// Keys take the form Type_Number: the first part must name an InviteTaskType, the
				// number goes to Data, and the target is fixed at 1. A key without an underscore
				// throws when s[1] is read.
				var s = item.Key.Split('_');
				LeagueTaskList.Add(new InviteTask
				{
					Type = (InviteTaskType)System.Enum.Parse(typeof(InviteTaskType), s[0]),
					TargetAmount = 1,
					Data = int.Parse(s[1]),
					Rewards = CfgDataUtils.ParseRewardList((string)item.Value)
				});
			}
		}

		/// <summary>
		/// There is no bounds check, so an index outside the chosen list throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public InviteTask GetTask(bool isInvite, int index)
		{
			return isInvite ? InviteTaskList[index] : LeagueTaskList[index];
		}
	}
}
