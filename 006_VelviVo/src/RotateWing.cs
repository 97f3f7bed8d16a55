/*
 * Swings a wing about local y between preset angles for speeding up, slowing and normal speed, in
 * response to Messenger events. Awake mirrors the angles for a right wing, snaps to normal and
 * subscribes, and OnDestroy removes the same handlers. Each event advances a single smoothing
 * step, so the target is reached only while events keep arriving.
 */
using UnityEngine;

public class RotateWing : MonoBehaviour
{
    /// <summary>
    /// When false, Awake negates all three angles, so -20 becomes 20.
    /// </summary>
    public bool isLeft;

    public float normalAngle = -20;

    public float speedAngle = -35;

    /// <summary>
    /// Zero unless set in the inspector, and negating it keeps it zero.
    /// </summary>
    public float slowAngle;

    private Transform myTransform;

    /// <summary>
    /// Tracked separately because localEulerAngles reads back in 0..360.
    /// </summary>
    private float currentAngle;

    /// <summary>
    /// Shared by every target, so switching target carries the current swing velocity over.
    /// </summary>
    private float velocity;

    void Awake()
    {
        myTransform = transform;
        if (!isLeft)
        {
            slowAngle *= -1f;
            normalAngle *= -1f;
            speedAngle *= -1f;
        }

        var angle = myTransform.localEulerAngles;
        currentAngle = angle.y = normalAngle;
        myTransform.localEulerAngles = angle;

        Messenger.AddListener("InUpSpeed", SpeedUping);
        Messenger.AddListener("InDownSpeed", SpeedDowning);
        Messenger.AddListener("InAdjustSpeed", SpeedNormaling);
    }

    void Start()
    {

    }

    void OnDestroy()
    {
        Messenger.RemoveListener("InUpSpeed", SpeedUping);
        Messenger.RemoveListener("InDownSpeed", SpeedDowning);
        Messenger.RemoveListener("InAdjustSpeed", SpeedNormaling);
    }

    private void SpeedUping()
    {
        // A 0.5 s smooth time, slower than the 0.17 s used for slowing.
        RotateTo(speedAngle, 0.5f);
    }

    private void SpeedDowning()
    {
        RotateTo(slowAngle, 0.17f);
    }

    private void SpeedNormaling()
    {
        RotateTo(normalAngle);
    }

    void RotateTo(float targetAngle, float smoothTime = 0.2f)
    {
        // Uses Time.deltaTime internally, so one call moves one frame's worth toward the target.
        currentAngle = Mathf.SmoothDampAngle(currentAngle, targetAngle, ref velocity, smoothTime);
        var angle = myTransform.localEulerAngles;
        angle.y = currentAngle;
        myTransform.localEulerAngles = angle;
    }
}
