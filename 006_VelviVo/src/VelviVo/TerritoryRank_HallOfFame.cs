/*
 * Shows the hall-of-fame list of teams with a countdown to the end of the territory season. Each
 * bring-in resets the scroll to the top unless the page is being returned to. It then requests the
 * top teams from the server and starts a once-per-second timer. The server callback fills list
 * items in index order and trims items left over from a longer earlier list. The timer stops
 * itself once the season has ended, and OnDismiss cancels every pending invoke on the page.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class TerritoryRank_HallOfFame : AbstractPage
    {
        [Property("TimeTip")] public string TimeTip { get; set; }
        [BoolProperty("HasRwd")] public bool HasRwd { get; set; }
        [Collection("ItemList")] public Collection<HallOfFameItem> ItemList => _privateItemList;
        [BoolProperty("NoList")] public bool NoList { get; set; }
        [BoolProperty("IsNull")] public bool IsNull { get; set; }
        [Property("Tip")] public string Tip { get; set; }

        private ScrollRect _rect;
        bool _initialized = false;

        public void OnTapSeasonRwd()
        {
            PageMgr.ShowPopPage<PopPage_HOFRewards>();
        }

        public override void OnCreate()
        {
            // The first ScrollRect among the children is cached once here, and OnBringIn uses it
            // on every bring-in.
            _rect = GetComponentInChildren<ScrollRect>();
            // The tip text is chosen only at creation, so a later change of
            // IsReachDivideBoardSeason shows only after the page is created again.
            Tip = ProfileMgr.SeasonProfile.IsReachDivideBoardSeason ?
                LanguageManager.GetValue("HallOfFameTip_New") : LanguageManager.GetValue("HallOfFameTip");
        }

        public override void OnBringIn()
        {
            if (!IsReturning)
            {
                _rect.verticalNormalizedPosition = 1f;
            }
            InitPage();
            // Starts at once and repeats every second until SetLimitTime cancels it or OnDismiss
            // cancels all invokes.
            InvokeRepeating(nameof(SetLimitTime), 0f, 1f);
        }

        private void InitPage()
        {
            IsNull = true;
            AsyncJsonRPC.Request("TerritoryLogic:GetHOFTeams").OnRequestSuccess(RequestCallback);
        }
        
        private void RequestCallback(JsonRPCResult result)
        {
            int count = 0;
            // If TopTeams is missing or is not a list, count stays 0, so every item is removed and
            // NoList becomes true.
            if (result["TopTeams"] is List<object> topTeamsList)
            {
                _initialized = false;
                count = topTeamsList.Count;
                for (int i = 0; i < count; i++)
                {
                    InitHallOfFameItem(i, topTeamsList[i]);
                }
            }
            // Drops items past count, so 8 items from the previous fetch and 5 teams now leaves 5
            // items.
            PageHepler.RemoveMoreoutItem(count, ItemList);
            NoList = (count <= 0);
        }

        private void InitHallOfFameItem(int index,object info)
        {
            // The item is fetched before the type check, so an entry that is not a dictionary
            // still takes its slot, but none of its fields are set.
            HallOfFameItem item = UIBindingHelper.GetItem<HallOfFameItem>(index, ItemList);
            if (info is Dictionary<string,object> dic)
            {
                item.TeamId = dic.TryGetInt("TeamId", 0);
                item.TeamName = dic.TryGetString("TeamName", "");
                item.TeamAvatar = dic.TryGetInt("TeamAvatar", 0);
                item.Score = dic.TryGetInt("Score", 0);
                item.Count = dic.TryGetInt("Count", 0);
                int time = dic.TryGetInt("Time", 0);
                // The server timestamp is converted to client time and shown as year.month.day,
                // and a missing Time formats timestamp 0.
                item.Time = MonoSingleton<TimeManager>.Inst.TimestampToClientTrustyTime(time).ToString("yyyy.MM.dd");
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke();
        }

        private void SetLimitTime()
        {
            // Seconds left until the season end, measured against server time: an end of 1000 with
            // now at 400 gives 600, formatted with AutoDay.
            double time = ProfileMgr.SeasonProfile.TerritorySeasonEndAt - MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            if (time <= 0)
            {
                TimeTip = LanguageManager.GetValue("ActivityEnds");
                // Once the season has ended the text no longer changes, so only this repeat is
                // stopped.
                CancelInvoke(nameof(SetLimitTime));
            }
            else
            {
                TimeTip = TimeFormatter.FormatTime(time, TimeFormatter.TimeUnitType.AutoDay);
            }
        }

        private float _lastFetchTime = float.MinValue;
        
        readonly Property<string> _privateTimeTipProperty = new Property<string>();
        readonly BoolProperty _privateHasRwdProperty = new BoolProperty();
        readonly Collection<HallOfFameItem> _privateItemList = new Collection<HallOfFameItem>();
        readonly BoolProperty _privateNoListProperty = new BoolProperty();
        readonly BoolProperty _privateIsNullProperty = new BoolProperty();
        readonly Property<string> _privateTipProperty = new Property<string>();
    }

}
