/*
 * Looks up a camera position per plane code from a ScriptableObject asset, and falls back to the
 * asset's default position when a code is missing.
 */
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 飞机相机位置管理器
    /// </summary>
    public class PlaneCameraPosMgr : IScriptableCfgData
    {
        private PlaneCameraPosData _planeCameraPosData;

        public string ConfigFileName => "PlaneCameraPosData";

        public void LoadConfig(ScriptableObject scriptableObject)
        {
            // An asset of another type makes this null, and lookups need LoadConfig to have run
            // first.
            _planeCameraPosData = scriptableObject as PlaneCameraPosData;
        }

        public Vector3 GetPlaneCameraPos(string planeCode)
        {
            if (!_planeCameraPosData.Data.TryGetValue(planeCode, out Vector3 pos))
            {
                Debug.LogWarning($"{planeCode} 飞机相机位置数据未配置");
                return _planeCameraPosData.DefaultPosition;
            }

            return pos;
        }
    }
}
