/*
 * Shows the team's activity log as day cards, each holding timed entries, and keeps it current
 * through the MSG_TeamLogUpdate message. On showing, the page draws whatever TeamLogHandler
 * already holds, asks it to sync and scrolls to the top. The listener added in OnCreate redraws
 * the log whenever the message arrives, and OnDestroy removes it. Each log's Content is a JSON
 * object whose first key picks a localized template and whose value list fills that template, with
 * names and regions wrapped in color markup first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class PopPage_TeamLog : AbstractPage
    {
        public ScrollRect scrollRect;

        /// <summary>
        /// Caps the number of entries drawn: with 250 logs, only the first 100 are grouped and
        /// shown.
        /// </summary>
        public static int MaxShowTeamLogCount = 100;

        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value,false);
        }
        public Collection<WarLogItem> ItemList => _privateItemList;

        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("TeamLog"));
            Messenger.AddListener("MSG_TeamLogUpdate",TeamLogUpdate);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Messenger.RemoveListener("MSG_TeamLogUpdate", TeamLogUpdate);
        }

        /// <summary>
        /// Drawing before SyncLog shows the cached logs at once, and the synced logs arrive later
        /// through the message listener. A verticalNormalizedPosition of 1 puts the scroll view at
        /// its top.
        /// </summary>
        public override void OnBringIn()
        {
            TeamLogUpdate();
            TeamLogHandler.Inst.SyncLog();
            if (scrollRect != null)
            {
                scrollRect.verticalNormalizedPosition = 1;
            }
        }

        /// <summary>
        /// Groups consecutive logs that share a calendar day into one WarLogItem card, in the order
        /// the logs are stored. Each day forms a single card only if the logs are already sorted; a
        /// day that reappears after another day gets a second card. For example, days A, A, B give
        /// card 0 with two entries and card 1 with one, so n ends at 2. A null Logs leaves the
        /// cards unchanged.
        /// </summary>
        private void TeamLogUpdate()
        {
            if (TeamLogHandler.Inst.Logs != null)
            {
                var i = 0;
                var count = Mathf.Min(TeamLogHandler.Inst.Logs.Count, MaxShowTeamLogCount);
                var n = 0;
                // With no logs, every card is removed and the method returns before the do loop,
                // which would otherwise read Logs[0].
                if (count <= 0)
                {
                    PageHepler.RemoveMoreoutItem(0, ItemList);
                    return;
                }
                do
                {
                    var idx = 0;
                    // The card's day comes from log i, and the inner loop takes that same log as
                    // its first entry. So each card holds at least one entry and i always moves
                    // forward. Times are seconds since UNIX_START, shifted by
                    // UserProfile.Inst.Zoom.
                    var date = TimeUtil.UNIX_START.AddSeconds(TeamLogHandler.Inst.Logs[i].CreateAt+UserProfile.Inst.Zoom);
                    // n counts day cards. Cards beyond n from an earlier, longer refresh are
                    // removed after the loop.
                    var itemUI = UIBindingHelper.GetItem<WarLogItem>(n++, ItemList);
                    for (; i < count; i++)
                    {
                        var log = TeamLogHandler.Inst.Logs[i];
                        var subDate = TimeUtil.UNIX_START.AddSeconds(log.CreateAt+UserProfile.Inst.Zoom);
                        if (subDate.Date != date.Date)
                        {
                            break;
                        }
                        var subItem = UIBindingHelper.GetItem<WarLogSubItem>(idx++, itemUI.SubList);
                        subItem.Moment = subDate.ToString("HH:mm:ss");
                        subItem.Log = FormatDailyLog(log.Content);
                    }
                    // Drops entries left over on this reused card from an earlier, longer day.
                    PageHepler.RemoveMoreoutItem(idx, itemUI.SubList);
                    // Month and day are not zero padded, so single-digit values show as one digit.
                    itemUI.Date = $"{date.Year}.{date.Month}.{date.Day}";
                } while (i < count);
                PageHepler.RemoveMoreoutItem(n, ItemList);
            }
        }

        /// <summary>
        /// Formats only the first key of the parsed object and ignores any others. Any exception is
        /// logged and gives null, which becomes the entry's Log text. That includes content that is
        /// not a JSON object: the as cast yields null and the foreach then throws.
        /// </summary>
        private string FormatDailyLog(string log)
        {
            try
            {
                var contentKv = Dravinix.MiniJSON.Json.Deserialize(log) as System.Collections.Generic.Dictionary<string, object>;
                foreach (var kv in contentKv)
                {
                    return FormatKeyValuePair(kv);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
            return null;
        }

        /// <summary>
        /// Rewrites argument slots in place according to the action key, then looks up the template
        /// "Team_" plus the key. Name slots get name color markup, numeric region slots get region
        /// color markup, and team titles are first looked up from an integer. For ATTACK and
        /// DEFEND, a second argument of 1 picks the Success key and any other value the Failed key.
        /// Keys not listed pass their arguments through unchanged. The value must be a list holding
        /// every slot its case touches; otherwise the cast or indexing throws, and FormatDailyLog
        /// catches it.
        /// </summary>
        private string FormatKeyValuePair(System.Collections.Generic.KeyValuePair<string, object> kv)
        {
            if (string.IsNullOrEmpty(kv.Key))
            {
                return null;
            }
            var argsGenList =  ((System.Collections.Generic.List<object>)kv.Value).ToArray();
            var k = kv.Key;
            switch (kv.Key)
            {
                case "CREATE":
                    argsGenList[0] = UIDataUtils.FormatNameColor(argsGenList[0].ToString());
                    break;
                case "EDIT":
                    argsGenList[0] = UIDataUtils.FormatNameColor(argsGenList[0].ToString());
                    break;
                case "UPGRADE":
                    argsGenList[0] = UIDataUtils.FormatNameColor(argsGenList[0].ToString());
                    break;
                case "DEMOTION":
                    argsGenList[0] = UIDataUtils.FormatNameColor(argsGenList[0].ToString());
                    argsGenList[1] = UIDataUtils.FormatNameColor(argsGenList[1].ToString());
                    break;
                case "PROMOTION":
                    // The key is swapped before the lookup, so a promotion reads the Team_PEMOTION
                    // template.
                    k = "PEMOTION";
                    argsGenList[0] = UIDataUtils.FormatNameColor(argsGenList[0].ToString());
                    argsGenList[1] = UIDataUtils.FormatNameColor(argsGenList[1].ToString());
                    break;
                case "JOIN":
                    argsGenList[0] = UIDataUtils.FormatNameColor(argsGenList[0].ToString());
                    break;
                case "AGREE":
                    argsGenList[0] = UIDataUtils.FormatNameColor(argsGenList[0].ToString());
                    argsGenList[1] = UIDataUtils.FormatNameColor(argsGenList[1].ToString());
                    break;
                case "KICK":
                    argsGenList[0] = UIDataUtils.FormatNameColor(argsGenList[0].ToString());
                    argsGenList[1] = UIDataUtils.FormatNameColor(argsGenList[1].ToString());
                    break;
                case "LEFT":
                    argsGenList[0] = UIDataUtils.FormatNameColor(argsGenList[0].ToString());
                    break;
                case "TRANSFER":
                    argsGenList[0] = UIDataUtils.FormatNameColor(argsGenList[0].ToString());
                    argsGenList[1] = UIDataUtils.FormatNameColor(argsGenList[1].ToString());
                    break;
                case "DECLARE":
                    argsGenList[0] = UIDataUtils.FormatNameColor(LocalizeUtils.GetTeamTitle(Convert.ToInt32(argsGenList[0])));
                    argsGenList[1] = UIDataUtils.FormatNameColor(argsGenList[1].ToString());
                    argsGenList[2] = UIDataUtils.FormatRegionLightClr(Convert.ToInt32(argsGenList[2]), true);
                    break;
                case "REPLACE":
                    argsGenList[0] = UIDataUtils.FormatRegionLightClr(Convert.ToInt32(argsGenList[0]), true);
                    argsGenList[1] = UIDataUtils.FormatNameColor(argsGenList[1].ToString());
                    break;
                case "ABANDONTERRITORY":
                    argsGenList[0] = UIDataUtils.FormatNameColor(LocalizeUtils.GetTeamTitle(Convert.ToInt32(argsGenList[0])));
                    argsGenList[1] = UIDataUtils.FormatNameColor(argsGenList[1].ToString());
                    argsGenList[2] = UIDataUtils.FormatRegionLightClr(Convert.ToInt32(argsGenList[2]), true);
                    break;
                case "DECLARESUCCESS":
                    argsGenList[0] = UIDataUtils.FormatRegionLightClr(Convert.ToInt32(argsGenList[0]), true);
                    break;
                case "ATTACK":
                    argsGenList[0] = UIDataUtils.FormatRegionLightClr(Convert.ToInt32(argsGenList[0]), true);
                    k = Convert.ToInt32(argsGenList[1]) == 1 ? "OccupySuccess" : "OccupyFailed";
                    break;
                case "DEFEND":
                    argsGenList[0] = UIDataUtils.FormatRegionLightClr(Convert.ToInt32(argsGenList[0]), true);
                    k = Convert.ToInt32(argsGenList[1]) == 1 ? "DefendSuccess" : "DefendFailed";
                    break;
                case "GIFT":
                case "SMGIFT":
                    argsGenList[0] = UIDataUtils.FormatNameColor(argsGenList[0].ToString());
                    break;
                case "RECEIVEGIFT":
                case "RECEIVESMGIFT":
                    argsGenList[0] = UIDataUtils.FormatNameColor(argsGenList[0].ToString());
                    argsGenList[1] = UIDataUtils.FormatNameColor(argsGenList[1].ToString());
                    break;
                case "CHEST":
                    argsGenList[0] = UIDataUtils.FormatNameColor(argsGenList[0].ToString());
                    break;

            }
            return LanguageManager.GetValue("Team_"+k,argsGenList);
        }

        private readonly Property<string> _privateTitleProperty = new Property<string>();

        private readonly Collection<WarLogItem> _privateItemList = new Collection<WarLogItem>();
    }
}
