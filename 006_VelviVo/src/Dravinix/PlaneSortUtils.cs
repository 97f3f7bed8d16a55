/*
 * Orders owned planes for an airbase plane-selection list. Selected planes come first in selection
 * order, then unselected ones, then planes held by the opposite attack or defense set. Ties are
 * broken by category rank and then by plane score, both descending.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravinix
{
    public static class PlaneSortUtils
    {
        private static int GetPlaneSortNumber(PlaneSortData data, PlaneCategory maxCategory)
        {
            // A plane within the required max category gets +100, plus 10 per category value.
            // Example: with max 3, category 2 scores 120 and category 4 scores 40.
            var lessOrEquals = data.category <= maxCategory ? 1 : 0;
            return lessOrEquals * 100 + (int)data.category * 10;
        }

        public static List<PlaneSortData> GetSortedPlaneForAirbase(PlaneCategory requiredMaxPlaneCategory, bool isAttack, Func<string,int> isSelected)
        {
            var planeEtc = CfgDataCollection.GetPlaneEtcInfoCfgData();
            var planeProfile = ProfileMgr.PlaneProfile;
            return ProfileMgr.PlaneProfile.GetAllOwnedPlanes()
                .Select(x => new PlaneSortData { planeCode = x, category = planeEtc.GetPlaneCategory(x), planePower = planeProfile.GetPlaneScore(x) })
                .OrderBy(x =>
                {
                    if (isAttack && ProfileMgr.AirbaseProfile.DefensePlanes.Contains(x.planeCode) || !isAttack && ProfileMgr.AirbaseProfile.AttackPlanes.Contains(x.planeCode))
                    {
                        return 2000;
                    }

                    var selectedIndex = isSelected.Invoke(x.planeCode);
                    return selectedIndex <= 0 ? 1000 : selectedIndex;
                })
                .ThenByDescending(x => GetPlaneSortNumber(x, requiredMaxPlaneCategory))
                .ThenByDescending(x => x.planePower)
                .ToList();
        }
    }
}
