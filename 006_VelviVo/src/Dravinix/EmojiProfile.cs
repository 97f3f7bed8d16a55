/*
 * Tracks which emoji ids the player has, mapping each to an expiry timestamp where -1 means
 * permanent; the active-emoji and timed-emoji queries compare these against the server timestamp.
 * LoadProfile rebuilds the map and broadcasts MSG_RefreshEmoji, and RefreshEmojiList asks the
 * server for the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravinix
{
    public class EmojiProfile : IProfile
    {
        private Dictionary<int, long> _acquisitionTime = new Dictionary<int, long>();
        /// <summary>
        /// The map is cleared first, so a null dict leaves it empty with no broadcast.
        /// Dictionary.Add throws if two keys parse to the same id; any error is logged and
        /// rethrown.
        /// </summary>
        public void LoadProfile(Dictionary<string, object> dict)
        {
            try
            {
                Reset();
                if (null == dict)
                {
                    return;
                }
                dict.ForEach(x =>
                {
                    _acquisitionTime.Add(int.Parse(x.Key), Convert.ToInt64(x.Value));
                });
                Messenger.Broadcast("MSG_RefreshEmoji");
            }
            catch (Exception e)
            {
                Console.WriteLine(e + "表情解析错误！");
                throw;
            }
        }
        private void Reset()
        {
            _acquisitionTime.Clear();
        }
        
        public int[] GetActiveEmojiIDArr()
        {
            List<int> ids = new List<int>();
            foreach (var item in _acquisitionTime)
            {
                if (IsValidityByID(item.Key))
                {
                    ids.Add(item.Key);
                }
            }

            return ids.ToArray();
        }

        public async void RefreshEmojiList()
        {
            await Client.Request("EmojiLogic:RequestEmojiData");
        }
        
        public int GetTimeLimitEmojiCnt()
        {
            var cfg = CfgDataCollection.GetEmojiCfgData();
            // Counts emojis the config marks as time-limited whose expiry is still ahead. An entry
            // with -1 is never counted here.
            return _acquisitionTime.Count(kv => cfg.IsPeriodById(kv.Key) && kv.Value > MonoSingleton<TimeManager>.Inst.ServerTimestamp);
        }
        public bool IsValidityByID(int id)
        {
            if (_acquisitionTime.TryGetValue(id, out var dt))
            {
                var curDt = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
                // -1 marks an emoji that never expires.
                return dt == -1 || dt > curDt;
            }
            return false;
        }
        
    }
}
