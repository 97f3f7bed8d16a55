/*
 * Holds one region's mount points and finds the city point, the airborne point, or the attack spot
 * facing a given neighbour. Each lookup returns the first match in insertion order, or null if
 * there is none.
 */
using System.Collections.Generic;
using UnityEngine.Assertions;

namespace Dravinix
{
public class RegionData {
    public int regionId;
    public List<MPData> mountPoint;

    public RegionData(int regionId) {
        this.regionId = regionId;
        mountPoint = new List<MPData>();
    }

    public RegionData Add(MPData data) {
        mountPoint.Add(data);
        // Returns itself so several Add calls can be chained.
        return this;
    }

    public MPData GetCityMP()
    {
        foreach (var item in mountPoint)
        {
            if (item.mpTyp == MountPointType.City)
                return item;
        }
        return null;
    }

    public MPData GetAirborneMP() {
        foreach (var item in mountPoint)
        {
            if (item.mpTyp == MountPointType.Airborne)
                return item;
        }
        return null;
    }

    public MPData GetAttackSignMP(int neighborRegion) {
        foreach (var item in mountPoint) {
            if (item.IsAttackSpot(neighborRegion))
                return item;
        }
        return null;
    }
}
}
