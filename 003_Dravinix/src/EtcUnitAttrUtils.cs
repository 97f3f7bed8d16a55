/*
 * Looks up the gold reward for destroying a radar unit, balloon bomb, anti-air gun or anti-air
 * missile at a given level, each from its own attribute config. A missing level gives 0, and any
 * other SpecificType also gives 0 and logs an error naming the type.
 */
using Dravinix.Aot;
using UnityEngine;

namespace Dravinix
{
    public static class EtcUnitAttrUtils
    {
        public static int GetKillEtcUnitRewardGold(SpecificType specificType, int level)
        {
            int gold = 0;
            // The checks form one if/else chain, so exactly one config is consulted per call.
            if (specificType == SpecificType.RadarUnit)
            {
                var attr = CfgDataCollection.GetRadarAttrCfgData().GetRadarUnitAttr(level);
                gold = attr == null ? 0 : attr.gold;
            }
            else if (specificType == SpecificType.BalloonBomb)
            {
                var attr = CfgDataCollection.GetBalloonBombAttrCfgData().GetBalloonBombAttr(level);
                gold = attr == null ? 0 : attr.gold;
            }
            else if (specificType == SpecificType.AAGun)
            {
                var attr = CfgDataCollection.GetAAGunAttrCfgData().GetAAGunAttr(level);
                gold = attr == null ? 0 : attr.gold;
            }
            else if (specificType == SpecificType.AAMissile)
            {
                var attr = CfgDataCollection.GetAAMissileAttrCfgData().GetAAMissileAttr(level);
                gold = attr == null ? 0 : attr.gold;
            }
            else
            {
                Debug.LogError(specificType.ToString() + " 未配置.");
            }
            return gold;
        }
    }
}
