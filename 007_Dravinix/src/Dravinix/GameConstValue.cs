/*
 * Tuning values and shared constants. FlyCtlParams is an instance-based set of flight-control
 * parameters whose field initializers act as defaults. MiscData holds static constants, such as
 * the null team id that ClientData.InTeam tests against, and the text colours.
 */
using UnityEngine;

namespace Dravinix
{
    #region CUSTOM CLIENT
    /// <summary>
    /// Each instance starts with these defaults, and the fields are public and writable, so a
    /// caller can retune one instance without affecting any other.
    /// </summary>
    public class FlyCtlParams
    {
        /// <summary>
        /// The curve runs through (0,0) and (1,1), with an out-tangent of 1 at the start and an
        /// in-tangent of 1 at the end.
        /// </summary>
        public AnimationCurve SX = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));

        public float maxAngleX = 14;
        public float zoomCameraX = 2.9f;

        public float zoomCamereXContinusAccPro = 0.1f;
        public float modelMaxRotateY = 3.0f;
        public float modelRotYTimeMin = 0.1f;
        public float modelRotYTimeMax = 0.11f;
        public float modelRotYTimeMainPro = 0.1f;
        public EasingCurvesUtil.EaseType modelRotYTimeEaseType = EasingCurvesUtil.EaseType.easeOutCubic; 

        public float gravityMoveVProS = 0.06f;
        public float gravityMoveAccTimeMin = 0.06f;
        public float gravityMoveAccTimeMax = 0.2f;
        public EasingCurvesUtil.EaseType gravityMoveAccTimeEaseType = EasingCurvesUtil.EaseType.easeOutCubic; 

        public float modelRotZMul = 1.1f;
        public float modelRotZVProS = 0.033333335f;
        public float modelRotZAccTimeMin = 0.06f;
        public float modelRotZAccTimeMax = 0.2f;
        public EasingCurvesUtil.EaseType modelRotZAccTimeEaseType = EasingCurvesUtil.EaseType.easeOutCubic; 
        public EasingCurvesUtil.EaseType modelRotateValueZEaseType = EasingCurvesUtil.EaseType.easeOutCubic;

        public EasingCurvesUtil.EaseType speedControlUpEaseType = EasingCurvesUtil.EaseType.easeOutSine;
        public EasingCurvesUtil.EaseType speedControlUpRetEaseType = EasingCurvesUtil.EaseType.easeOutQuad;
        public EasingCurvesUtil.EaseType speedControlDownEaseType = EasingCurvesUtil.EaseType.easeOutCubic;
        public float speedControlExceedTimePro = 0.25f;
    }
    #endregion

    #region CLASSIC
    /// <summary>
    /// Misc Data
    /// </summary>
    public static class MiscData
    {
        public const int MaxStepPerStage = 100;
        public const string FreeCannon = "C1";
        public const byte FreeCannonId = 1;

        public const string FreeMissile = "M1";
        public const byte FreeMissileId = 1;

        public const string FreeBomb = "B1";
        public const byte FreeBombId = 1;

        /// <summary>
        /// This is static but neither const nor readonly, so it can be changed at run time and
        /// every reader then sees the new value.
        /// </summary>
        public static float NormalFieldView = 60;

        public const int MaxWeaponNum = 999999;

        public const int TEAMID_NULL = 0;

        public static readonly float CX = 0.00392f;

        /// <summary>
        /// Color32 channels are bytes from 0 to 255, and assigning one to Color divides each
        /// channel by 255, so 0xFA becomes about 0.98.
        /// </summary>
        public static readonly Color RED_TXT_COLOR =
            new Color32(0xFA, 0x5A, 0x32, 0xFF);


        public static readonly Color GREEN_TXT_COLOR =
            new Color32(0x80, 0xFF, 0x00, 0xFF);

        public static readonly Color WHITE_TXT_COLOR =
            new Color32(0xFF, 0xFF, 0xFF, 0xFF);
    }
    #endregion
}
