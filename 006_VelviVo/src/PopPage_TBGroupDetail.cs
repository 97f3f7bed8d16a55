/*
 * Popup showing one group's territory, a countdown to its battle time, and slots for the player's
 * team members in it. OnBringIn reads groupId and fills the header once. Update runs every frame:
 * it rereads the group, rewrites the countdown only when the whole-second value changes, and
 * refreshes every slot. If the group can no longer be found, the page hides itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopPage_TBGroupDetail : VelviVo.AbstractPage<VelviVo.GroupDetailModel>
{
    private string _groupId;
    private long _battleTime;
    /// <summary>
    /// Last whole-second value written to LeftTm; -1 makes the first frame write it whenever the
    /// remaining time is not -1.
    /// </summary>
    private int _lastLeftTime = -1;
    
    public override void OnCreate()
    {
        StandardModel.IsTerritory = true;
        StandardModel.BlackBG = true;
    }
    
    public override void OnBringIn()
    {
        StandardModel.Title = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("EmpireWar"));
        _groupId = Param.Get("groupId", (string) null);
        var group = Dravinix.MonoSingleton<Dravinix.Realtime.TBGroupMgr>.Inst.GetGroup(_groupId);
        if (group != null)
        {
            var terriCfg = Dravinix.CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(group.TerritoryId);
            StandardModel.TerritoryIcon = Dravinix.UIDataUtils.GetCityIcon(terriCfg.level);
            StandardModel.TerritoryName = Dravinix.UIDataUtils.FormatRegionLightClr(group.TerritoryId, true);
            // The plane-limit text is derived from the territory level.
            StandardModel.PlaneLimit = Dravinix.UIDataUtils.FormatRegionLightClr(terriCfg.level, Dravinix.LocalizeUtils.GetTerritory2PlaneLev(terriCfg.level));
        }
    }

    private void Update()
    {
        Dravinix.Realtime.TBGroup group = Dravinix.MonoSingleton<Dravinix.Realtime.TBGroupMgr>.Inst.GetGroup(_groupId);
        if (group != null)
        {
            // Ceiling rounds partial seconds up; for example, 12.3 s left is shown as 13.
            var leftTime = (int) System.Math.Ceiling(group.BattleTime - Dravinix.MonoSingleton<Dravinix.TimeManager>.Inst.ServerTimestamp);
            if (leftTime != _lastLeftTime)
            {
                StandardModel.LeftTm = Dravinix.TimeFormatter.FormatTime(leftTime);
                _lastLeftTime = leftTime;
            }

            int itemIndex = 0;
            Dictionary<string, Dictionary<string, object>> actorProperties = group.GetActorProperties(Dravinix.ProfileMgr.TeamProfile.TeamId);
            if (actorProperties != null)
            {
                foreach (KeyValuePair<string, Dictionary<string, object>> actor in actorProperties)
                {
                    // Only actors whose key 228 is 0 or absent get a slot, filled in dictionary
                    // order.
                    if (actor.Value.Get(228, 0) == 0)
                    {
                        UIBinding.UIBindingHelper.GetItem<VelviVo.GroupItem>(itemIndex, StandardModel.ItemList).SetUpWithMode(actor.Key, actor.Value, group, Dravinix.Camp.Member);
                        itemIndex++;
                    }
                }
            }
            var maxCount = group.SingleCampMaxCount;
            // Remaining slots up to SingleCampMaxCount are set up empty; for example, 3 listed
            // actors and a maximum of 5 fill indices 0–2 and leave 3–4 empty.
            for (; itemIndex < maxCount; itemIndex++)
            {
                UIBinding.UIBindingHelper.GetItem<VelviVo.GroupItem>(itemIndex, StandardModel.ItemList).SetUpWithMode(null, null, group, Dravinix.Camp.Member);
            }
            
            // Trims the list against maxCount so no slots from a larger earlier count remain.
            VelviVo.PageHepler.RemoveMoreoutItem(maxCount, StandardModel.ItemList);
            return;
        }

        // Reached only when GetGroup returns null.
        Hide(true);
    }
}
