/*
 * Exposes animation tuning values kept in a ScriptableObject asset. LoadConfig casts the asset to
 * AnimationParams, and every property reads straight through to that object on each access. As a
 * result, LoadConfig must run before any property is read, and later changes to the asset's values
 * are seen by callers.
 */
using UnityEngine;

namespace Dravinix
{
    public class AnimationCfgData : IScriptableCfgData
    {
        public string ConfigFileName => "AnimationParams";

        public void LoadConfig(ScriptableObject scriptableObject)
        {
            // The cast throws InvalidCastException if the asset is not an AnimationParams.
            _params = (AnimationParams)scriptableObject;
        }

        /// <summary>
        /// Stays null until LoadConfig runs; reading a property before then throws
        /// NullReferenceException.
        /// </summary>
        private AnimationParams _params;

        public float ComponentChangeTo => _params.ComponentChangeTo;
        public AnimationCurve ComponentChangeCurve => _params.ComponentChangeCurve;
        public float ComponentChangeDuration => _params.ComponentChangeDuration;

        public float InvincibleTo => _params.InvincibleTo;
        public AnimationCurve InvincibleCurve => _params.InvincibleCurve;

        public Vector3 ButtonDownScale => _params.ButtonDownScale;
        public float ButtonDownDuration => _params.ButtonDownDuration;
        public AnimationCurve ButtonDownCurve => _params.ButtonDownCurve;
        public float ButtonUpDuration => _params.ButtonUpDuration;
        public AnimationCurve ButtonUpCurve => _params.ButtonUpCurve;

        public Vector3 ButtonDownScale_Big => _params.ButtonDownScale_Big;

        public Vector3 ButtonDownScale_Huge => _params.ButtonDownScale_Huge;

        public AnimationCurve ButtonUpCurve_Big => _params.ButtonUpCurve_Big;

        public float ChatItemScaleDuration => _params.ChatItemScaleDuration;


        public AnimationCurve ChatItemScaleCurve => _params.ChatItemScaleCurve;

        public bool ChatItemAnimationEnable => _params.ChatItemAnimationEnable;

        public float PageSlideTweenDelay => _params.PageSlideTweenDelay;
        public float PageSlideTweenDuration => _params.PageSlideTweenDuration;
        public AnimationCurve PageSlideTweenEase => _params.PageSlideTweenEase;
        public AnimationCurve RollEase => _params.RollEase;
    }
}
