/*
 * Gathers UI animation settings into a ScriptableObject asset that can be made from the Create
 * menu. It covers the popup sliding in from the right, small, big and huge button press and
 * release scaling, chat item scaling, and an image shake while numbers roll. Each effect pairs
 * durations, targets or scales with an AnimationCurve that maps normalized time to a value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AnimationParams.asset", menuName = "AnimationParams", order = 2100)]
public class AnimationParams : ScriptableObject
{
    [Space]
    [Header("弹窗右入")]
    public float PageSlideTweenDelay;
    public float ComponentChangeTo = -2;
    public AnimationCurve ComponentChangeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    public float ComponentChangeDuration = 1;
    [Space]
    public float InvincibleTo = -3;
    public AnimationCurve InvincibleCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);    
    [Space]
    [Header("小按钮按下")]
    public Vector3 ButtonDownScale = new Vector3(0.96f, 0.96f, 0.96f);
    public float ButtonDownDuration = 0.05f;
    public AnimationCurve ButtonDownCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    [Space]
    [Header("小按钮弹起")]
    public float ButtonUpDuration = 0.15f;
    /// <summary>
    /// The value climbs from 0 to 3 at the halfway point and ends at 1, so it overshoots before
    /// settling.
    /// </summary>
    public AnimationCurve ButtonUpCurve = new AnimationCurve(new Keyframe[] {
        new Keyframe(0f, 0f, 0f, 1f),
        new Keyframe(0.5f, 3f, 0.02159632f, 0.02159632f),
        new Keyframe(1f, 1f, 0f, 0f)});


    [Space]
    [Header("大按钮按下")]
    public Vector3 ButtonDownScale_Big = new Vector3(0.98f, 0.98f, 0.98f);
    /// <summary>
    /// The huge variant's 0.99 press scale shrinks least of the three: small 0.96, big 0.98.
    /// </summary>
    [Space]
    [Header("大按钮按下")]
    public Vector3 ButtonDownScale_Huge = new Vector3(0.99f, 0.99f, 0.99f);

    [Space]
    [Header("大按钮弹起")]
    public AnimationCurve ButtonUpCurve_Big = new AnimationCurve(new Keyframe[] {
        new Keyframe(0f, 0f, 0f, 1f),
        new Keyframe(0.5f, 2f, 0.02159632f, 0.02159632f),
        new Keyframe(1f, 1f, 0f, 0f)});


    [Space]
    public float ChatItemScaleDuration = 0.5f;
    public AnimationCurve ChatItemScaleCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    public bool ChatItemAnimationEnable = true;
    public float PageSlideTweenDuration = .5f;
    public AnimationCurve PageSlideTweenEase = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    [Space]
    [Header("数字滚动时图片抖动曲线")]
    public AnimationCurve RollEase = new AnimationCurve(new Keyframe[] {
        new Keyframe(0f, 0f, 0.2390434f, 0.2390434f),
        new Keyframe(0.2f, -0.4f, 1.000017f, 1.000017f),
        new Keyframe(0.27f, 0.25f, 2.048463f, 2.048463f),
        new Keyframe(0.38f, -0.2f, 1.409352f, 1.409352f),
        new Keyframe(0.5f, 0.2f, 2.300143f, 2.300143f),
        new Keyframe(0.65f, -0.1f, 0.5501582f, 0.5501582f),
        new Keyframe(0.85f, 0.1f, 0.1097313f, 0.1097313f),
        new Keyframe(1f, 0f, 1f, 1f)});
}
