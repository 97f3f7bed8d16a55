/*
 * Holds the fly control JSON object and writes its values into a FlyCtlParams instance and a few
 * static fields when a plane is set up. Load only stores the parsed dictionary. UpdateParams then
 * copies each key that is present onto its target, leaving absent keys at their current values,
 * and finally overrides five values with formulas driven by rotateSpeed. The public static helpers
 * share one pattern: do nothing when the key is missing, otherwise parse the value's string form
 * and assign it through ref.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class FlyControllerParam : TextCfgData
    {
        /// <summary>
        /// Replaced wholesale by each Load. If the text is not a JSON object it becomes null, and
        /// every helper call then throws on ContainsKey.
        /// </summary>
        private Dictionary<string, object> dict = new Dictionary<string, object>();

        public override string ConfigFileName
        {
            get { return "flycontrolparam"; }
        }

        protected override void Load(string cfgDataContent)
        {
            dict = Json.Deserialize(cfgDataContent) as Dictionary<string, object>;
        }

        public void UpdateParams(FlyCtlParams flyControlParams, float rotateSpeed,string planeCode,  out Vector3 defaultLocalPosition, out Vector3 localEulerAngles,
            out float maxFighterAngle)
        {
            maxFighterAngle = 0;
            // The curve and its ease type are applied first, before the scalar values.
            ResetPlayerControlCurveArgs(flyControlParams);
            // FlightAcceleration._maxRadiusGap and MiscData.NormalFieldView are static fields, so
            // these writes affect every user of them, not just this flyControlParams.
            UpdateVector3FromDic(dict, "_maxRadiusGap", ref FlightAcceleration._maxRadiusGap);
            UpdateFloatFromDic(dict, "maxAngleX", ref flyControlParams.maxAngleX);
            // This value is overwritten further down by the rotateSpeed formula, so only that
            // formula's result reaches the caller.
            UpdateFloatFromDic(dict, "maxAngleZ", ref maxFighterAngle);           
            UpdateFloatFromDic(dict, "fieldOfView", ref MiscData.NormalFieldView);
            UpdateFloatFromDic(dict, "zoomCamereXContinusAccPro", ref flyControlParams.zoomCamereXContinusAccPro);
            // The camera position comes per plane from the plane camera position manager, not from
            // this file's dictionary.
            defaultLocalPosition = CfgDataCollection.GetPlaneCameraPosMgr().GetPlaneCameraPos(planeCode);
            // Stays zero unless "modelRotation" is present.
            localEulerAngles = Vector3.zero;
            UpdateVector3FromDic(dict, "modelRotation", ref localEulerAngles);
            UpdateFloatFromDic(dict, "modelRotYTimeMin", ref flyControlParams.modelRotYTimeMin);
            UpdateFloatFromDic(dict, "modelRotYTimeMax", ref flyControlParams.modelRotYTimeMax);
            UpdateFloatFromDic(dict, "modelRotYTimeMainPro", ref flyControlParams.modelRotYTimeMainPro);
            UpdateEaseTypeFromDic(dict, "modelRotYTimeEaseType", ref flyControlParams.modelRotYTimeEaseType);
            UpdateFloatFromDic(dict, "gravityMoveVProS", ref flyControlParams.gravityMoveVProS);
            UpdateFloatFromDic(dict, "gravityMoveAccTimeMin", ref flyControlParams.gravityMoveAccTimeMin);
            UpdateFloatFromDic(dict, "gravityMoveAccTimeMax", ref flyControlParams.gravityMoveAccTimeMax);
            UpdateEaseTypeFromDic(dict, "gravityMoveAccTimeEaseType", ref flyControlParams.gravityMoveAccTimeEaseType);
            UpdateFloatFromDic(dict, "modelRotZMul", ref flyControlParams.modelRotZMul);
            UpdateFloatFromDic(dict, "modelRotZAccTimeMin", ref flyControlParams.modelRotZAccTimeMin);
            UpdateFloatFromDic(dict, "modelRotZAccTimeMax", ref flyControlParams.modelRotZAccTimeMax);
            UpdateEaseTypeFromDic(dict, "modelRotZAccTimeEaseType", ref flyControlParams.modelRotZAccTimeEaseType);
            UpdateEaseTypeFromDic(dict, "speedControlUpEaseType", ref flyControlParams.speedControlUpEaseType);
            UpdateEaseTypeFromDic(dict, "speedControlUpRetEaseType", ref flyControlParams.speedControlUpRetEaseType);
            UpdateEaseTypeFromDic(dict, "speedControlDownEaseType", ref flyControlParams.speedControlDownEaseType);
            UpdateFloatFromDic(dict, "speedControlExceedTimePro", ref flyControlParams.speedControlExceedTimePro);
            // The five formulas sit at their minimum at rotateSpeed 36 and each reaches its cap at
            // rotateSpeed 56. Example with rotateSpeed 40: maxFighterAngle 70 + 4 * 0.25 = 71,
            // zoomCameraX 2 + 0.24 = 2.24, modelMaxRotateY 1.9 + 0.3 = 2.2, modelRotZVProS 0.018 +
            // 0.00228 = 0.02028, and maxAngleX 5 + 0.6 = 5.6. Below 36 the clamps hold each value
            // at its minimum.
            maxFighterAngle = Mathf.Clamp(((rotateSpeed - 36) * .25f) + 70, 70, 75);
            flyControlParams.zoomCameraX = Mathf.Clamp(2 + ((rotateSpeed - 36) * 0.06f), 2, 3.2f);
            flyControlParams.modelMaxRotateY = Mathf.Clamp(1.9f + ((rotateSpeed - 36) * .075f), 1.9f, 3.4f);
            flyControlParams.modelRotZVProS = Mathf.Clamp(0.018f + ((rotateSpeed - 36) * .00057f), 0.018f, 0.0294f);
            // Overrides the "maxAngleX" value read from the dictionary above.
            flyControlParams.maxAngleX = Mathf.Clamp(5 + ((rotateSpeed - 36) * .15f), 5, 8);
        }

        private void ResetPlayerControlCurveArgs(FlyCtlParams flyControlParams)
        {
            UpdateCurveFromDic(dict, "SX", ref flyControlParams.SX);
            UpdateEaseTypeFromDic(dict, "modelRotateValueZEaseType", ref flyControlParams.modelRotateValueZEaseType);
        }

        /// <summary>
        /// Replaces the curve with a new one built from the key's keyframe list; the old curve
        /// object is not modified.
        /// </summary>
        public static void UpdateCurveFromDic(Dictionary<string, object> dict, string keyName, ref AnimationCurve curve)
        {
            if (dict.ContainsKey(keyName))
                curve = CreateAnimationCure(dict[keyName]);
        }


        /// <summary>
        /// Parses the value's string form, so numbers and numeric strings both work; a value that
        /// cannot be parsed throws FormatException.
        /// </summary>
        public static void UpdateFloatFromDic(Dictionary<string, object> dict, string keyName, ref float val)
        {
            if (dict.ContainsKey(keyName))
                val = float.Parse(dict[keyName].ToString());
        }

        public static void UpdateIntFromDic(Dictionary<string, object> dict, string keyName, ref int val)
        {
            if (dict.ContainsKey(keyName))
                val = int.Parse(dict[keyName].ToString());
        }

        public static void UpdateVector3FromDic(Dictionary<string, object> dict, string keyName, ref Vector3 val)
        {
            if (dict.ContainsKey(keyName))
                val = DataUtil.ParseVector3(dict[keyName].ToString());
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here and throws ArgumentException for a name that is not a
        /// member of the enum.
        /// </summary>
        public static void UpdateEaseTypeFromDic(Dictionary<string, object> dict, string keyName, ref EasingCurvesUtil.EaseType val)
        {
            if (dict.ContainsKey(keyName))
                val = (EasingCurvesUtil.EaseType)Enum.Parse(typeof(EasingCurvesUtil.EaseType), dict[keyName].ToString());
        }

        /// <summary>
        /// Expects a list of objects with "time", "value", "outTangent" and "inTangent". A missing
        /// key throws, while a value that fails to parse drops just that keyframe. The Keyframe
        /// constructor takes the in tangent before the out tangent, so its argument order differs
        /// from the order the keys are checked here.
        /// </summary>
        public static AnimationCurve CreateAnimationCure(object obj)
        {
            var listKeyFram = obj as List<object>;
            var animationCurve = new AnimationCurve();
            for (var index = 0; index < listKeyFram.Count; index++)
            {
                var dicKeyFram = listKeyFram[index] as Dictionary<string, object>;
                float time, val, outTangent, inTangent;
                if (float.TryParse(dicKeyFram["time"].ToString(), out time) &&
                    float.TryParse(dicKeyFram["value"].ToString(), out val) &&
                    float.TryParse(dicKeyFram["outTangent"].ToString(), out outTangent) &&
                    float.TryParse(dicKeyFram["inTangent"].ToString(), out inTangent))
                {
                    var curveKeyfram = new Keyframe(time, val, inTangent, outTangent);
                    animationCurve.AddKey(curveKeyfram);
                }
            }
            return animationCurve;
        }
    }
}
