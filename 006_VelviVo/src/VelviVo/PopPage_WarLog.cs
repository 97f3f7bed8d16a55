/*
 * Shows the war log as a list of day groups, each holding time-stamped lines; tab 0 lists every
 * entry and the other tab lists only entries tied to the player's team. On MSG_WarLogUpdate or a
 * tab click, WarLogUpdate reads WarLogHandler.Inst.Logs and turns each JSON content string into
 * localized text through FormatDailyLog and FormatKeyValuePair. Entries whose region is not in the
 * territory config are dropped. Kept entries fill allData, and those whose team id matches the
 * player's also fill myData. DisplayItems then copies the active tab's list into the bound
 * ItemList, reusing pooled items and trimming the surplus.
 */
using UnityEngine;
using System.Collections.Generic;
using UIBinding;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;
using Dravinix;
using VelviVo;

namespace VelviVo
{
    /// <summary>
    /// 战报页面
    /// </summary>
    public class PopPage_WarLog :AbstractPage
    {
        /// <summary>
        /// Caps how many entries DisplayItems shows, and sets the starting capacity of the two data
        /// lists when a page is built.
        /// </summary>
        public static int MaxShowWarLogCount = 200;
        private readonly Property<string> _privateTitleProperty = new Property<string>();

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }

        private readonly Collection<WarLogItem> _privateItemList = new Collection<WarLogItem>();

        public Collection<WarLogItem> ItemList{ get { return _privateItemList; } }

        private readonly BoolProperty _privateIsEmptyProperty = new BoolProperty();

        public bool IsEmpty
        {
            get { return _privateIsEmptyProperty.GetValue(); }
            set { _privateIsEmptyProperty.SetValue(value, false); }
        }

        private readonly Property<string> _privateNoItemTipProperty = new Property<string>();

        public string NoItemTip
        {
            get { return _privateNoItemTipProperty.GetValue(); }
            set { _privateNoItemTipProperty.SetValue(value, false); }
        }
        
        private readonly Property<int> _privateActiveIndexProperty = new Property<int>();

        public int ActiveIndex
        {
            get { return _privateActiveIndexProperty.GetValue(); }
            set { _privateActiveIndexProperty.SetValue(value, false); }
        }

        public UnityEngine.UI.ScrollRect scrollRect;
        /// <summary>
        /// Shared buffer for FormatKeyValuePair, cleared at the start of each call, so only one
        /// formatted string is built at a time.
        /// </summary>
        StringBuilder stringBuilder = new StringBuilder();
        public override void OnCreate()
        {
            // Registered when the page is created and removed in OnDestroy, so the page rebuilds
            // whenever MSG_WarLogUpdate is broadcast while it exists.
            Messenger.AddListener("MSG_WarLogUpdate",WarLogUpdate);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Messenger.RemoveListener("MSG_WarLogUpdate",WarLogUpdate);
        }
        
        public override void OnBringIn()
        {
            // Selecting tab 0 rebuilds the list at once from the logs WarLogHandler already holds.
            // SyncLog is then requested, and the listener from OnCreate rebuilds again when
            // MSG_WarLogUpdate arrives.
            ClickTabBtn(new object[] { 0 });
            WarLogHandler.Inst.SyncLog();
            if (scrollRect != null)
            {
                // A vertical normalized position of 1 is the top of a ScrollRect, so the page
                // opens at the first day group.
                scrollRect.verticalNormalizedPosition = 1;
            }
        }

        /// <summary>
        /// Both lists are cleared and refilled on every update, so they only mirror the handler's
        /// current logs.
        /// </summary>
        List<WarLogData> allData = new List<WarLogData>(MaxShowWarLogCount);
        List<WarLogData> myData = new List<WarLogData>(MaxShowWarLogCount);
        
        void WarLogUpdate()
        {
            allData.Clear();
            myData.Clear();
            int logTyp = 0;
            // Without a handler or a log list, only IsEmpty is set; ItemList and NoItemTip keep
            // what they last held.
            if (WarLogHandler.Exist() && WarLogHandler.Inst.Logs != null)
            {
                for (int i = 0; i < WarLogHandler.Inst.Logs.Count; i++)
                {
                    WarLog log = WarLogHandler.Inst.Logs[i];
                    var CreateAt = log.CreateAt;
                    // logTyp picks the icon, and isMyTeam decides whether the entry also goes to
                    // myData. avaliable is false when the region id is not in the territory
                    // config, and such entries are skipped entirely.
                    var Content = FormatDailyLog(log.Content, out logTyp, out var isMyTeam, out var avaliable);
                    if (avaliable)
                    {
                        var icon = UIDataUtils.GetWarTypIcon(logTyp);
                        WarLogData warLogData = new WarLogData(CreateAt, Content, icon);
                        allData.Add(warLogData);
                        if (isMyTeam)
                        {
                            myData.Add(warLogData);
                        }
                    }
                }

                
                // DisplayItems returns false only when the active list is empty. Tab 0 then uses
                // the BattleInPreparation text; the other tab uses NoTeamBattleResult when the
                // player is in a team and NotJoinedTeam otherwise.
                if (!DisplayItems())
                {
                    NoItemTip = LanguageManager.GetValue(ActiveIndex==0? "BattleInPreparation" :
                        (Singleton<UserProfile>.Inst.InTeam? "NoTeamBattleResult":"NotJoinedTeam"));
                }
            }
            else
            {
                IsEmpty = true;
            }
        }

        /// <summary>
        /// Groups consecutive entries that fall on the same local calendar day into one WarLogItem,
        /// each entry becoming a WarLogSubItem, and returns whether anything was shown. A new group
        /// starts whenever an entry's day differs from the group's first entry, so input order
        /// decides the grouping. Example: with five entries where the first three share a day, the
        /// first pass fills item 0 with three sub-items and stops at i = 3. The second pass fills
        /// item 1 with two, and dateIdx ends at 2.
        /// </summary>
        private bool DisplayItems()
        {
            var dd = ActiveIndex == 0 ? allData : myData;
            int i = 0;
            // A list of 250 entries with the default cap of 200 shows only the first 200.
            int len = Mathf.Min(dd.Count, MaxShowWarLogCount);
            int dateIdx = 0;
            // IsEmpty is set on every call, so the binding also updates when the list becomes
            // empty and the method returns early.
            IsEmpty = (len <= 0);
            if (IsEmpty)
            {
                return false;
            }

            do
            {
                int logidx = 0;
                // GetItem reuses or creates the item at this index; dateIdx counts groups so the
                // surplus can be removed after the loop.
                WarLogItem item = UIBindingHelper.GetItem<WarLogItem>(dateIdx++, ItemList);
                DateTime date;
                // The group's date comes from its first entry, with
                // Singleton<UserProfile>.Inst.Zoom added to the seconds since the Unix epoch
                // before converting.
                date = TimeUtil.UNIX_START.AddSeconds(dd[i].CreateAt + Singleton<UserProfile>.Inst.Zoom);
                for (; i < len; i++)
                {
                    var log = dd[i];
                    var logTime = TimeUtil.UNIX_START.AddSeconds(log.CreateAt + Singleton<UserProfile>.Inst.Zoom);
                    // On a new day the loop breaks without advancing i, so the outer loop starts
                    // the next group at this entry.
                    if (logTime.Date != date.Date)
                    {
                        break;
                    }

                    WarLogSubItem logItem = UIBindingHelper.GetItem<WarLogSubItem>(logidx++, item.SubList);
                    logItem.Moment = logTime.ToString("HH:mm:ss");
                    logItem.Log = log.LogStr;
                    logItem.LogTyp = log.LogType;
                }

                // Removes sub-items left over from an earlier, longer day group, keeping only the
                // logidx entries just filled.
                PageHepler.RemoveMoreoutItem(logidx, item.SubList);
                // Month and day are not zero padded here, unlike the HH:mm:ss time of each entry.
                item.Date = $"{date.Year}.{date.Month}.{date.Day}";
            } while (i < len);

            // Trims whole day groups beyond dateIdx the same way.
            PageHepler.RemoveMoreoutItem(dateIdx, ItemList);
            return true;
        }

        /// <summary>
        /// Parses log as a JSON object and formats only its first key/value pair. The out values
        /// start as -1, false and true and are then set by FormatKeyValuePair. Exceptions thrown
        /// while parsing or formatting, such as int.Parse on a non-numeric field, are logged, and
        /// the method returns null.
        /// </summary>
        private string FormatDailyLog(string log, out int logTyp, out bool isMyTeam, out bool isAvaliable)
        {
            logTyp = -1;
            isMyTeam = false;
            isAvaliable = true;
            try
            {
                var result = Dravinix.MiniJSON.Json.Deserialize(log) as Dictionary<string, object>;
                foreach (var kv in result)
                {
                    // Returns on the first pair, so any further keys in the object are ignored.
                    return FormatKeyValuePair(kv, out logTyp, out isMyTeam, out isAvaliable);
                }
            }
            catch (Exception ex)
            {
                Dravinix.RichDebug.Debug.Log(ex.ToString());
            }

            return null;
        }

        /// <summary>
        /// A region counts as available only if the real territory config has an item for the id.
        /// </summary>
        bool IsAvaliableTerritoryCfg(int rId)
        {
            var cfgItem = CfgDataCollection.GetRealTerritoryCfgData().GetTerritoryCfgItem(rId);
            return cfgItem != null;
        }
        /// <summary>
        /// The key names the event kind, and the list holds its fields. Each case sets the icon
        /// type, the field index of the team id and the field index of the region id. When the
        /// region is unknown, the case breaks with an empty buffer and isAvaliable false. An
        /// unrecognised key leaves logTyp at -1 and TeamIdIndex at 0, and returns an empty string.
        /// </summary>
        private string FormatKeyValuePair(KeyValuePair<string, object> kv, out int logTyp, out bool isMyTeam, out bool isAvaliable)
        {
            logTyp = -1;
            isMyTeam = false;
            isAvaliable = true;
            if (kv.Key == null)
            {
                return null;
            }
            var list = kv.Value as List<object>;
            if (list == null)
            {
                return null;
            }
            
            // Convert.ToString turns each JSON value, such as a parsed number, into text so every
            // field can be read by index.
            List<string> msgs = list.Select(Convert.ToString).ToList();
           
            int rid;
            int TeamIdIndex = 0;
            // Clears what the previous call left in the shared buffer.
            stringBuilder.Length = 0;
            switch (kv.Key)
            {
                case "FST_DEC":
                    logTyp = 1;
                    TeamIdIndex = 3;
                    rid = int.Parse(msgs[1]);
                    isAvaliable = IsAvaliableTerritoryCfg(rid);
                    if (!isAvaliable)break;
                    stringBuilder.Append(LanguageManager.GetValue("ResultList_Declare", 
                        LanguageManager.GetRT( msgs[0]), 
                        UIDataUtils.FormatRegionLightClr(rid, true), 
                        LanguageManager.GetRT( msgs[2])));
                    break;
                case "AG_DEC":
                    logTyp = 1;
                    TeamIdIndex = 4;
                    rid = int.Parse(msgs[2]);
                    isAvaliable = IsAvaliableTerritoryCfg(rid);
                    if (!isAvaliable)
                        break;
                    stringBuilder.Append(LanguageManager.GetValue("ResultList_Replace", LanguageManager.GetRT(msgs[0]),
                        LanguageManager.GetRT(msgs[1]),
                        UIDataUtils.FormatRegionLightClr(rid, true),
                        LanguageManager.GetRT(msgs[3])));
                    break;
                case "ABDN":
                    logTyp = 2;
                    TeamIdIndex = 2;
                    rid = int.Parse(msgs[1]);
                    isAvaliable = IsAvaliableTerritoryCfg(rid);
                    if (!isAvaliable)
                        break;
                    stringBuilder.Append(LanguageManager.GetValue("ResultList_Abandon", LanguageManager.GetRT(msgs[0]),
                        UIDataUtils.FormatRegionLightClr(rid, true)));
                    break;
                case "ATK":
                    logTyp = 3;
                    TeamIdIndex = 6;
                    rid = int.Parse(msgs[3]);
                    // Field 4 equal to 1 means the attack succeeded. Field 5 is read with
                    // TryParse, so a non-numeric value counts as 0.
                    var success = int.Parse(msgs[4]) == 1;
                    isAvaliable = IsAvaliableTerritoryCfg(rid);
                    if (!isAvaliable)
                        break;
                    var isABTeam = 0;
                    int.TryParse(msgs[5], out isABTeam);
                    // A failed attack with field 5 equal to 1 uses its own text, naming only the
                    // team in field 1 and the region.
                    if (!success && isABTeam == 1)
                    {
                        var failKey= "ResultList_NotJoinOccupyFailed";
                        stringBuilder.Append(LanguageManager.GetValue(failKey,
                            LanguageManager.GetRT(msgs[1])
                            ,UIDataUtils.FormatRegionLightClr(rid, true)));
                        break;
                    }

                    // An empty field 2 means no named defender, so the text uses the region name
                    // followed by the TerritoryGuard text in its place.
                    if (string.IsNullOrEmpty(msgs[2]))
                    {
                        var bkey = success ? "ResultList_OccupyAISuccess" : "ResultList_OccupyAIFailed";
                        var territoryName = LocalizeUtils.GetTerritoryRegionName(rid) + LanguageManager.GetLanguageSpace() + LanguageManager.GetValue("TerritoryGuard");
                        stringBuilder.Append(LanguageManager.GetValue(bkey,LanguageManager.GetRT(msgs[1]),LanguageManager.GetRT(territoryName),
                            UIDataUtils.FormatRegionLightClr(rid,true)
                        ));
                        break;
                    }

                    var key = success ? "ResultList_OccupySuccess" : "ResultList_OccupyFailed";
                    stringBuilder.Append(LanguageManager.GetValue(key, LanguageManager.GetRT(msgs[1])
                        ,LanguageManager.GetRT(msgs[2]), UIDataUtils.FormatRegionLightClr(rid, true)));
                    break;
                case "DEFER":
                    logTyp = 1;
                    TeamIdIndex = 1;
                    rid = int.Parse(msgs[0]);
                    isAvaliable = IsAvaliableTerritoryCfg(rid);
                    if (!isAvaliable)
                        break;
                    stringBuilder.Append(LanguageManager.GetValue("ResultList_DeclareProlong", UIDataUtils.FormatRegionLightClr(rid,true)));
                    break;
            }

            // Only players in a team can match, and the count check skips lists too short to hold
            // a team id. Example: a two-field ABDN list has no index 2, so isMyTeam stays false.
            if (Singleton<UserProfile>.Inst.InTeam && msgs.Count > TeamIdIndex)
            {
                var lastid = int.Parse(msgs[TeamIdIndex]);
                isMyTeam = Singleton<UserProfile>.Inst.TeamId == lastid;
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// param[0] must be a boxed int, because the unboxing cast throws for other types; an empty
        /// array does nothing.
        /// </summary>
        public void ClickTabBtn(object[] param)
        {
            if (param.Length > 0)
            {
                ActiveIndex = (int) param[0];
                WarLogUpdate();
            }
        }
    }
}
