/*
 * Loads achievements from a JSON object keyed by id, grouping them into per-tag lists, an id index
 * and a Star map. Star gives each achievement its 1-based position within its tag in the order the
 * JSON entries are read, while the tag lists are afterwards sorted by id, so the two orders can
 * differ. IsLastAchievementWithSameTag relies on that sorting to find a tag's final step.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;
using System.Linq;
using System;

namespace Dravinix
{
	public class AchievementCfgData : TextCfgData
	{
		private Dictionary<string, List<Achievement>> _achievementListData = new Dictionary<string, List<Achievement>>();
		private string[] _allTags;
		private readonly Dictionary<int, Achievement> _achievements = new Dictionary<int, Achievement>();
        public Dictionary<int, int> Star { get; } = new Dictionary<int, int>();

        protected override void Load (string txt)
		{
			// Only these two collections are reset; Star keeps entries for ids missing from a
			// reload.
			_achievementListData.Clear();
			_achievements.Clear();
			Dictionary<string, object> data = MiniJSON.Json.Deserialize (txt) as Dictionary<string, object>;

            var startAmount = new Dictionary<string, int>();
			foreach (var kv in data)
			{
				var value = kv.Value as Dictionary<string, object>;
				var info = new Achievement();
				info.id = int.Parse (kv.Key);
				info.tag = DataUtil.TryGetString (value, "tag");
				info.condition = DataUtil.TryGetInt (value, "cond");
				info.reward = DataUtil.TryGetInt (value, "rwd");
                // GetAchievementList creates and stores the tag's list on first use, so this call
                // also registers new tags.
                GetAchievementList(info.tag).Add(info);
                _achievements[info.id] = info;

                int currAmount;
                startAmount.TryGetValue(info.tag, out currAmount);
                currAmount++;
                // E.g. a tag whose ids are read in the order 103, 101, 102 gets stars 1, 2 and 3
                // for them respectively.
                Star[info.id] = currAmount;
                startAmount[info.tag] = currAmount;
            }

            // Snapshot of the tags taken here; lists created later through GetAchievementList are
            // not added to it.
            _allTags = _achievementListData.Keys.ToArray();

            _achievementListData.Values.ForEach(v => v.Sort(SortById));
        }

		public override string ConfigFileName {
			get {
				return "achievementData";
			}
		}

        private int SortById(Achievement a, Achievement b)
        {
            return a.id - b.id;
        }

		public List<Achievement> GetAchievementList(string tag)
		{
			List<Achievement> achievementsList = null;
			_achievementListData.TryGetValue(tag, out achievementsList);
			if (achievementsList == null)
			{
				achievementsList = new List<Achievement>();
				_achievementListData[tag] = achievementsList;
			}
			return achievementsList;
		}

        public Achievement GetAchievement(int id)
        {
            Achievement achievement;
            _achievements.TryGetValue(id, out achievement);
            return achievement;
        }

        public List<string> GetAllAchievementTag()
		{
            return _allTags.ToList();
		}

        public bool IsLastAchievementWithSameTag(int id)
        {
            Achievement cfgAchievement = GetAchievement(id);
            if (cfgAchievement == null)
            {
                // An unknown id counts as last.
                return true;
            }
            var achievementList = GetAchievementList(cfgAchievement.tag);
            // With the earlier example only 103 is last, because its list is sorted 101, 102, 103.
            if (achievementList.Count > 0 && achievementList[achievementList.Count - 1].id == id)
            {
                return true;
            }
            return false;
        }
    }

    public class Achievement
    {
		public int id;
		public string tag;
		public int condition;
		public int reward;

		///重写ToString方法
		public override string ToString()
		{
			return string.Format("[Achievement: id={0}, tag={1}, condition={2}, reward={3}]", id, tag, condition, reward);
		}
	}

}
