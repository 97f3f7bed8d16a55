/*
 * Loads a JSON array of EggPlaneConfig entries and treats the first one whose IsOpen returns true
 * as the active config. CanRentEggPlane then asks the egg plane attribute config whether that
 * config's egg plane belongs to the given suit plane.
 */
using Dravinix.MiniJSON;
using System.Collections.Generic;
using System.Linq;

namespace Dravinix
{
    public class EggPlaneCfgData : TextCfgData
    {
        public override string ConfigFileName
        {
            get
            {
                return "eggPlane";
            }
        }

        public List<EggPlaneConfig> DataList { get; set; }

        protected override void Load(string data)
        {
            List<object> lstData = Json.Deserialize<List<object>>(data);
            DataList = lstData.Select(obj => new EggPlaneConfig((Dictionary<string, object>)obj)).ToList();
        }

        public EggPlaneConfig GetActiveConfig()
        {
            // Takes the first open entry in array order, or null when none is open.
            return DataList.FirstOrDefault(config => config.IsOpen());
        }

        public bool CanRentEggPlane(string planeCode)
        {
            EggPlaneConfig activeConfig = GetActiveConfig();
            // With no active config this returns false without touching the attribute config.
            return activeConfig != null && CfgDataCollection.GetEggPlaneAttrAddCfgData().EggPlaneCodeIsSuitPlane(activeConfig.EggPlaneCode, planeCode);
        }

    }
}
