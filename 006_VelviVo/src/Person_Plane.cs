/*
 * Lists the plane currently chosen in each of four categories. Refresh collects the non-empty
 * plane names for category indices 0 to 3. It then fills one bound item model per name with the
 * icon, category and nature, and the short and full localized names. Finally it trims the bound
 * list to that count.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using Dravinix;
using VelviVo;

public class Person_Plane : AbstractPage
{
    private readonly Collection<UGUICommonPlaneModel> _privatePlaneList = new Collection<UGUICommonPlaneModel>();


    public Collection<UGUICommonPlaneModel> PlaneList
    {
        get
        {
            return _privatePlaneList;
        }
    }



    public override void OnCreate()
    {
    }

    public override void OnBringIn()
    {
        Refresh();
    }

    private void Refresh()
    {
        var list = new List<string>(4);
        // Category indices 0 to 3 are cast to PlaneCategory. Categories with no plane are skipped,
        // so the list stays compact. If only categories 0 and 2 have planes, they fill items 0 and
        // 1.
        for (int i = 0; i < 4; i++)
        {
            var planeName = ProfileMgr.PlaneProfile.GetCurrentCategoryPlane((PlaneCategory)i);
            if (!string.IsNullOrEmpty(planeName))
            {
                list.Add(planeName);
            }
        }

        var count = list.Count;
        for (int i = 0; i < count; i++)
        {
            var propItem = UIBindingHelper.GetItem<UGUICommonPlaneModel>(i, PlaneList);
            var item = list[i];
            if (!string.IsNullOrEmpty(item))
            {
                // The plane's config entry supplies the category and nature for the info line.
                var cfg = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(item);

                // The icon is set to the plane's raw name, not to a localized text.
                propItem.PlaneIcon = item;
                propItem.PlaneInfo = cfg.Category + "  " + LocalizeUtils.GetPlaneNature(cfg.Nature);
                propItem.PlaneShortName = LocalizeUtils.GetPlaneShortName(item);
                propItem.PlaneName = LocalizeUtils.GetPlaneName(item, "");
            }
        }
        // Called with the new count so the bound list can drop items left over from an earlier,
        // longer refresh.
        PageHepler.RemoveMoreoutItem(count, PlaneList);
    }
}
