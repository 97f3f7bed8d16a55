/*
 * Wraps a RudderAngleData asset loaded as a ScriptableObject and serves per-plane rudder angles
 * and the speed-down effect switch from it.
 */
namespace Dravinix
{
    public class PlaneRudderAngleDataMgr : IScriptableCfgData
    {
        public string ConfigFileName { get { return "RudderAngleData"; } }

        private RudderAngleData _rudderAngleData;

        public void LoadConfig(UnityEngine.ScriptableObject scriptableObject)
        {
            // The as cast leaves the field null when the asset is of another type.
            _rudderAngleData = scriptableObject as RudderAngleData;
        }

        /// <summary>
        /// Returns null for planes that have no entry.
        /// </summary>
        public RudderAngle GetRudderAngle(string plane)
        {
            if (!_rudderAngleData.RudderAngles.ContainsKey(plane))
            {
                return null;
            }
            return _rudderAngleData.RudderAngles[plane];
        }

        public bool speedDownEffect { get { return _rudderAngleData.EnableSpeedDownEffect; } }
    }
}
