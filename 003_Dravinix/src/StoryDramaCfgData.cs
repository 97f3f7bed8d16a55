/*
 * Loads story dialog scripts, each a named list of lines, from a JSON object and turns them into
 * DialogText lists on request. Load maps every top-level key to its list of StoryDramaItem
 * entries. The Get methods build a key from a fixed prefix and a number or game mode, then call
 * GetDialogTextList. A key with no script gives an empty list rather than null, so callers can
 * iterate the result without checking.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using Dravinix;
using Dravinix.Base.EF5;

namespace Dravinix
{
    public class StoryDramaCfgData
        : Dravinix.TextCfgData
    {
        #region overrides
        public override string ConfigFileName
        {
            get { return "storyDrama"; }
        }

        protected override void Load(string txt)
        {
            dramas.Clear();
            var decodedDic = Dravinix.MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
            foreach (KeyValuePair<string, object> kvp in decodedDic)
            {
                var dramaList = new List<StoryDramaItem>();
                var rawList = kvp.Value as List<object>;
                // Every entry must have key and flag: a missing key or an unparsable flag throws
                // and stops the load, while time and time_EN are optional and default to 0.
                foreach (object entry in rawList)
                {
                    var raw = entry as Dictionary<string,object>;
                    StoryDramaItem dramaItem = new StoryDramaItem();
                    dramaItem.key = (string)raw["key"];
                    dramaItem.flag = int.Parse(raw["flag"].ToString());
                    object time;
                    dramaItem.showTime = raw.TryGetValue("time", out time) ? float.Parse(time.ToString()) : 0;
                    object time_EN;
                    dramaItem.showTime_EN = raw.TryGetValue("time_EN", out time_EN) ? float.Parse(time_EN.ToString()) : 0;

                    dramaList.Add(dramaItem);
                }
                dramas[kvp.Key] = dramaList;
            }
        }

        #endregion
        #region helpers
        private List<StoryDramaItem> GetStoryDrama(string key) {
            List<StoryDramaItem> dramaItems = null;
            dramas.TryGetValue(key, out dramaItems);
            // Unknown keys fall back to a new empty list, which keeps the public getters free of
            // null checks.
            if (dramaItems == null) {
                dramaItems = new List<StoryDramaItem> ();
            }
            return dramaItems;
        }
        #endregion
        #region interface
        public class StoryDramaItem
        {
            public string key;
            public int flag;
            public float showTime;
            public float showTime_EN;
            public float ShowTime
            {
                // Uses the Chinese timing when LanguageManager reports Chinese, and the time_EN
                // value for any other language.
                get { return LanguageManager.IsChinese() ? this.showTime : this.showTime_EN; }
            }
            public override string ToString ()
            {
                return string.Format ("[StoryDramaItem: key={0}, flag={1}, showTime={2}]", key, flag, ShowTime);
            }
        }

        /// <summary>
        /// Copies each entry into a DialogText with the timing for the current language, so the
        /// result follows the language at call time, not at load time.
        /// </summary>
        public List<DialogText> GetDialogTextList(string key) {
            var dramaItems = GetStoryDrama (key);
            var dialogTextList = new List<DialogText> ();
            foreach (var item in dramaItems) {
                dialogTextList.Add (new DialogText (item.key, item.flag, item.ShowTime));
            }

            return dialogTextList;
        }

        /// <summary>
        //  剧情挑战boss关卡的剧情
        /// </summary>
        public List<DialogText> GetOpenBossDialogText(int bossMissionLevel) {
            // Builds keys such as OpenBoss_3 for level 3; the config must use the same prefix and
            // number.
            var key = "OpenBoss_" + bossMissionLevel;
            return GetDialogTextList(key);
        }

        /// <summary>
        //  剧情挑战boss关卡通关时的剧情
        /// </summary>
        /// <param name="bossMissionLevel">挑战boss关卡的关卡等级</param>
        public List<DialogText> GetKillBossDialogText(int bossMissionLevel) {
            var key = "KillBoss_" + bossMissionLevel;
            return GetDialogTextList(key);
        }

        public List<DialogText> GetOpenNewActivityModeDrama(GameMode gameMode)
        {
            // Concatenating the enum uses its member name, so the config key is NewThingsAppear_
            // followed by that name.
            var key = "NewThingsAppear_" + gameMode;
            return GetDialogTextList(key);
        }

        public List<DialogText> GetDrama_KillColSato(int stage)
        {
            var key = "KillColSato_" + stage;
            return GetDialogTextList(key);
        }

        public List<DialogText> GetDrama_KillLtGenVictor(int stage)
        {
            var key = "KillLtGenVictor_" + stage;
            return GetDialogTextList(key);
        }

        public List<DialogText> GetDrama_ColSato(int stage)
        {
            var key = "ColSato_" + stage;
            return GetDialogTextList(key);
        }

        public List<DialogText> GetDrama_LtGenVictor(int stage)
        {
            var key = "LtGenVictor_" + stage;
            return GetDialogTextList(key);
        }

        public List<DialogText> GetDrama_DrGhostWave(int wave)
        {
            // Follows the same pattern as the other builders: DrGhostWave_2 for wave 2.
            var key = "DrGhostWave_" + wave;
            return GetDialogTextList(key);
        }
        #endregion
        #region fields
        private Dictionary<string, List<StoryDramaItem>> dramas = new Dictionary<string, List<StoryDramaItem>>();

        #endregion
    }
}
