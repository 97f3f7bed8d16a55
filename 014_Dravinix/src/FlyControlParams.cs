/*
 * Collects the inspector tuning for flight handling: model tilt limits, camera zoom, and easing
 * types and timings for model Y rotation, vertical drift, Z roll and speed changes. Most groups
 * pair a minimum and a maximum time with an EasingCurvesUtil ease type, and the defaults keep each
 * minimum below its maximum. The SX curve defaults to a straight line whose keys sit at (0,0) and
 * (1,1) with matching unit tangents between them, so Evaluate(0.5) returns 0.5.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "FlyControlParams.asset", menuName = "FlyControlParams", order = 2100)]
public class FlyControlParams : ScriptableObject
{
    public Vector3 _maxRadiusGap;
    public float maxFighterAngle;
    public float normalFieldView;
    // X轴选择90度分割线性的插值
    public AnimationCurve SX = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));
    //操作飞机变化幅度参数
    /// <summary>
    /// 飞机左右俯模型最大倾角
    /// </summary>
    public float maxAngleX = 14f;
    public float zoomCameraX = 2.9f;
    public float zoomCamereXContinusAccPro = 0.1f;

    #region 模型Y轴旋转
    public Vector3 modelRotation;
    public float modelMaxRotateY = 3f;
    public float modelRotYTimeMin = 0.1f;
    public float modelRotYTimeMax = 0.11f;
    public float modelRotYTimeMainPro = 0.1f;
    public EasingCurvesUtil.EaseType modelRotYTimeEaseType = EasingCurvesUtil.EaseType.CirOut;
    #endregion

    #region 飞机的位置Y轴移动
    //飞机位置Y随着角度改变
    public float gravityMoveVProS = 0.06f;
    public float gravityMoveAccTimeMin = 0.06f;
    public float gravityMoveAccTimeMax = 0.2f;
    public EasingCurvesUtil.EaseType gravityMoveAccTimeEaseType = EasingCurvesUtil.EaseType.CirOut;
    #endregion

    #region 环境Z轴滚动
    public float modelRotZMul = 1.1f;
    public float modelRotZVProS = 0.033333335f;
    public float modelRotZAccTimeMin = 0.06f;
    public float modelRotZAccTimeMax = 0.2f;
    public EasingCurvesUtil.EaseType modelRotZAccTimeEaseType = EasingCurvesUtil.EaseType.CirOut;
    #endregion

    #region 飞机Z周旋转
    public EasingCurvesUtil.EaseType modelRotateValueZEaseType = EasingCurvesUtil.EaseType.CirOut;
    #endregion


    #region 速度控制
    public EasingCurvesUtil.EaseType speedControlUpEaseType = EasingCurvesUtil.EaseType.QuintOut;
    public EasingCurvesUtil.EaseType speedControlUpRetEaseType = EasingCurvesUtil.EaseType.None;
    public EasingCurvesUtil.EaseType speedControlDownEaseType = EasingCurvesUtil.EaseType.CirOut;
    public float speedControlExceedTimePro = 0.25f;
    #endregion
}
