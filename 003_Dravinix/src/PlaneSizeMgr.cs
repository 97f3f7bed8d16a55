/*
 * Loads plane sizes from the planeSize JSON as Vector3 values keyed by prefab name. It answers
 * size queries by plane code, resolving the code to a name and then to a prefab name through the
 * plane code config.
 */
using UnityEngine;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class PlaneSizeMgr : TextCfgData
    {
        private Dictionary<string, Vector3> dataDic = new Dictionary<string, Vector3>();
        public override string ConfigFileName { get { return "planeSize"; } }
        protected override void Load(string txt)
        {
            dataDic.Clear();
            Dictionary<string, object> dataTable = Json.Deserialize(txt) as Dictionary<string, object>;
            foreach (KeyValuePair<string, object> data in dataTable)
            {
                string key = data.Key;
                // A value that fails to parse is logged along with its text and skipped, so the
                // other entries still load.
                try
                {
                    Vector3 val = DataUtil.ParseVector3(data.Value.ToString());
                    dataDic[key] = val;
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                    Debug.LogError(data.Value.ToString());
                }

            }
        }

        private static readonly Vector3 DefaultSize = new Vector3(10f, 3f, 18f);
        public Vector3 GetSize(string planeCode)
        {
            string name = CfgDataCollection.GetPlaneCodeMgr().GetPlaneName(planeCode, "");
            string resID = CfgDataCollection.GetPlaneCodeMgr().GetPlanePrefabName(name, "");
            // Prefab names without an entry get DefaultSize (10, 3, 18).
            if (dataDic.ContainsKey(resID))
            {
                return dataDic[resID];
            } else { return DefaultSize; }
        }

        /// <summary>
        /// Logs the size of every plane in the plane info config.
        /// </summary>
        public void TestData()
        {
            var list = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneList();
            foreach (var item in list)
            {
                Debug.Log(item+"  :"+ GetSize(item));
            }
        }
    }
}
