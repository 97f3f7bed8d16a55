/*
 * Wraps the TerrainCloudData asset passed to LoadConfig and looks up cloud settings by terrain,
 * logging an error and returning null for a terrain with no entry.
 */
using UnityEngine;

namespace Dravinix {
    public class TerrainCloudDataMgr : IScriptableCfgData {
        private TerrainCloudData _terrainCloudData;
        public string ConfigFileName {
            get {
                return "TerrainCloudData";
            }
        }

        public void LoadConfig(ScriptableObject scriptableObject) {
            // LoadConfig must run before GetCloudData. The as cast leaves the field null for any
            // other asset type.
            this._terrainCloudData = scriptableObject as TerrainCloudData;
        }

        public CloudData GetCloudData(TerrainName terrain) {
            CloudData result;
            if (_terrainCloudData.Data.TryGetValue(terrain, out result)) {
                return result;
            }
            Debug.LogError(terrain + " param is not exist!!!");
            return null;
        }
    }
}
