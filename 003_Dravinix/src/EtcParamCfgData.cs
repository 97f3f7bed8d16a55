/*
 * Holds miscellaneous tuning values for AI, horizontal-flight and flip-flop motion steps, camera
 * rotation and speed display. Each value has a built-in default field and a read-only property of
 * the same name without the underscore. Load passes the raw config text and this instance to
 * CfgDataUtils.SetPrivateFieldByReflection; until that call changes a field, its property returns
 * the default written here. DataTest logs the public properties through reflection.
 */
using System.Reflection;
using Dravinix.MiniJSON;
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 其他参数配置数据
    /// </summary>
    public class EtcParamCfgData : TextCfgData
    {
        /// <summary>
        /// Defaults for the robotFixedRotateThreshold and aiRhombusEdge properties; these are the
        /// only integer values here.
        /// </summary>
        private int _robotFixedRotateThreshold = 16;
        private int _aiRhombusEdge = 400;

        /// <summary>
        /// Defaults for the AI duration and range properties. They stay in effect for any value the
        /// config load does not change.
        /// </summary>
        private float _aiAvoidTerrainHeightStateSustain = 6f;
        private float _aiAvoidOutRangeSustain = 6f;
        private float _aiAwareRange = 2400f;
        private float _aiNearRange = 700f;

        /// <summary>
        /// Defaults for the AI limit properties, with a separate XZ limit for the AirBase case.
        /// </summary>
        private float _aiLimitY = 3000f;
        private float _aiLimitRangeXZ = 6000f;
        private float _aiLimitRangeXZAirBase = 9000f;

        /// <summary>
        /// Defaults for the horiz properties: three step durations, an X/Z end point for step 1 and
        /// a camera Y rotation.
        /// </summary>
        private float _horizStep1Time = 1.6f;
        private float _horizStep2Time = 0.4f;
        private float _horizStep3Time = 2f;
        private float _horizStep1EndX = 21f;
        private float _horizStep1EndZ = 16f;
        private float _horizCameraRotY = 7f;
        /// <summary>
        /// The easing is kept as a name string rather than an enum, so any text the config supplies
        /// is passed on as is.
        /// </summary>
        private string _horizRollHorizSpeedEaseType = "easeInQuad";
        private float _planeSpeedDisplayScale = 7.2f;

        private float _horizonBasicSpeed = 66.7f;

        /// <summary>
        /// Defaults for the flip-flop step durations exposed through the flipFlopStep properties.
        /// </summary>
        private float _flipFlopStep1Time = 0.6f;
        private float _flipFlopStep2Time = 0.6f;
        private float _flipFlopStep3Time = 1.6f;
        private float _flipFlopStep5Time = 1.4f;
        /// <summary>
        /// Defaults for the disFlipFlopDir and defaultFlipFlopDir flags; both start true.
        /// </summary>
        private bool _disFlipFlopDir = true;

        private bool _defaultFlipFlopDir = true;

        public int robotFixedRotateThreshold
        {
            get
            {
                return _robotFixedRotateThreshold;
            }
        }

        public int aiRhombusEdge
        {
            get
            {
                return _aiRhombusEdge;
            }
        }

        public float aiAvoidTerrainHeightStateSustain
        {
            get
            {
                return _aiAvoidTerrainHeightStateSustain;
            }
        }

        public float aiAvoidOutRangeSustain
        {
            get
            {
                return _aiAvoidOutRangeSustain;
            }
        }

        public float aiAwareRange
        {
            get
            {
                return _aiAwareRange;
            }
        }

        public float aiNearRange
        {
            get
            {
                return _aiNearRange;
            }
        }


        public float aiLimitY
        {
            get
            {
                return _aiLimitY;
            }
        }

        public float aiLimitRangeXZ
        {
            get
            {
                return _aiLimitRangeXZ;
            }
        }

        public float aiLimitRangeXZAirBase
        {
            get
            {
                return _aiLimitRangeXZAirBase;
            }
        }

        public float horizStep1Time
        {
            get
            {
                return _horizStep1Time;
            }
        }

        public float horizStep2Time
        {
            get
            {
                return _horizStep2Time;
            }
        }

        public float horizStep3Time
        {
            get
            {
                return _horizStep3Time;
            }
        }

        public float horizStep1EndX
        {
            get
            {
                return _horizStep1EndX;
            }
        }

        public float horizStep1EndZ
        {
            get
            {
                return _horizStep1EndZ;
            }
        }

        public float horizCameraRotY
        {
            get
            {
                return _horizCameraRotY;
            }
        }

        public string horizRollHorizSpeedEaseType
        {
            get
            {
                return _horizRollHorizSpeedEaseType;
            }
        }

        public float planeSpeedDisplayScale
        {
            get
            {
                return _planeSpeedDisplayScale;
            }
        }

        public float horizonBasicSpeed
        {
            get
            {
                return _horizonBasicSpeed;
            }
        }

        public float flipFlopStep1Time
        {
            get
            {
                return _flipFlopStep1Time;
            }
        }

        public float flipFlopStep2Time
        {
            get
            {
                return _flipFlopStep2Time;
            }
        }

        public float flipFlopStep3Time
        {
            get
            {
                return _flipFlopStep3Time;
            }
        }

        public float flipFlopStep5Time
        {
            get
            {
                return _flipFlopStep5Time;
            }
        }

        public bool disFlipFlopDir
        {
            get
            {
                return _disFlipFlopDir;
            }
        }

        public bool defaultFlipFlopDir
        {
            get
            {
                return _defaultFlipFlopDir;
            }
        }

        public override string ConfigFileName
        {
            get
            {
                return "etcParam";
            }
        }

        protected override void Load(string txt)
        {
            // This class does no parsing itself; the generic argument tells the helper which
            // type's fields to work with.
            CfgDataUtils.SetPrivateFieldByReflection<EtcParamCfgData>(this, txt);
        }

        public void DataTest()
        {
            // GetProperties returns public properties only, so this logs the public getters,
            // including ConfigFileName and any public properties inherited from the base class,
            // not the private fields directly.
            var fields = typeof(EtcParamCfgData).GetProperties();
            foreach (var field in fields)
            {
                Debug.Log(field.Name + "  value:" + field.GetValue(this, null));
            }
        }

    }
}
