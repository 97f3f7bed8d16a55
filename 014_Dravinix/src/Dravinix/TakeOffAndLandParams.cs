/*
 * Holds the tuning used while a plane takes off, taxis and lands: collider scaling, ground speeds
 * and timings, lift-off angles and the landing-gear tween. Everything is inspector data except
 * GetWheelFoldOffset, which lets individual plane codes override the shared wheel fold offset.
 */
namespace Dravinix
{
    using UnityEngine;
    /// <summary>
    /// 飞机起降状态需要用到的参数
    /// </summary>
    [CreateAssetMenu(fileName = "TakeOffAndLandParams.asset", menuName = "Dravinix ScriptableObject/TakeOffAndLandParams")]
    public class TakeOffAndLandParams: ScriptableObject
    {
        [Tooltip("轮子收起时位置偏移")]
        public float wheelFoldOffset;
        public StringFloatDictionary SpecialWheelFoldOffsetDict = new StringFloatDictionary();

        /// <summary>
        /// Looks the code up in SpecialWheelFoldOffsetDict and falls back to wheelFoldOffset when
        /// it is absent; with the dictionary holding only "A" = 0.5 and wheelFoldOffset 0.2, "A"
        /// returns 0.5 and any other code returns 0.2.
        /// </summary>
        public float GetWheelFoldOffset(string planeCode)
        {
            float result;
            if (!SpecialWheelFoldOffsetDict.TryGetValue(planeCode, out result))
            {
                result = wheelFoldOffset;
            }
            return result;
        }

        /// <summary>
        /// Range limits the inspector value to 0..1, so this factor can only shrink the collider or
        /// leave it unchanged.
        /// </summary>
        [Header("飞机碰撞体相关")]
        [Tooltip("进入起降区域时碰撞体尺寸倍数")]
        [Range(0f, 1f)]
        public float colliderSizeFactor = 0.7f;
        [Header("地面相关")]
        [Tooltip("地面上旋转速度倍数")]
        public float rotateSpeedFactor = 0.25f;
        [Tooltip("地面最大速度")]
        public float maxSpeedOnTerrain = 100;
        [Tooltip("起飞临界速度")]
        public float takeOffSpeed = 30f;
        [Tooltip("速度从0到最大地面速度耗时")]
        public float takeOffTime = 3f;
        [Tooltip("速度从最大地面速度到0耗时")]
        public float stopTime = 1f;
        [Tooltip("停机时速度到0耗时")]
        public float landStopTime = 5f;
        [Tooltip("触地时间")]
        public float landTerrainTime = 0.3f;
        [Tooltip("飞机在地面时速度低于此值则直接停止")]
        public float stopSpeed = 5;
        [Tooltip("离地高度小于该值即可进入落地动画")]
        public float landToleranceHeight = 2f;
        [Tooltip("抬升飞机角度")]
        public float risePlaneAngle = 5;
        [Tooltip("抬升飞机的速度")]
        public float risePlaneSpeedFactor = 10;
        [Tooltip("抬升飞机的速度比例")]
        public float risePlaneRotateSpeedFactor = 20;
        [Space]
        [Header("轮子相关")]
        [Tooltip("轮子伸缩动画时长")]
        public float wheelTweenTime = 2f;
        [Tooltip("轮子收起动画曲线")]
        public DG.Tweening.Ease wheelFoldEase = DG.Tweening.Ease.OutBounce;
        [Tooltip("轮子展开动画曲线")]
        public DG.Tweening.Ease wheelExpandEase = DG.Tweening.Ease.OutBounce;
    }
}
