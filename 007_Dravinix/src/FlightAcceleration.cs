/*
 * Turns device tilt from Input.acceleration into a two-axis steering angle, in radians, measured
 * from a neutral pose. setNeutralVector records the current reading as that pose and rebuilds the
 * ax, ay, az basis. OnUpdate then projects each new reading onto that basis and caches the clamped
 * result for currentAcceleration. Until setNeutralVector runs, the basis vectors are zero, every
 * dot product is 0 and both axes read 0.
 */
using UnityEngine;

/// <summary>
/// 飞机方向控制算法类
/// Date:8.31
/// </summary>
public class FlightAcceleration
{
    public static Vector3 currentAcceleration
    {
        get { return _currentAcceleration; }
    }

    public static Vector3 maxAcceleration
    {
        get { return _maxRadiusGap; }
    }

    public static void OnUpdate()
    {
        _currentAcceleration = getFighterAcceleration();
    }

    public static void setNeutralVector()
    {
        _neutralVector3 = Input.acceleration;
        CalcArgsAfterResetNeutral();
    }

    private static Vector3 _currentAcceleration = Vector3.zero;

    private static Vector3 _neutralVector3 = new Vector3(-0.63f, 0.0f, -0.92f);
    public static Vector3 _maxRadiusGap = new Vector3(0.4144478f, 0.4144478f, 0f);
    private static float arcCos90Radius = (float)System.Math.PI / 2.0f;

    // Calculated
    private static Vector3 ax;
    private static Vector3 ay;
    private static Vector3 az;

    /// <summary>
    /// 获取飞机的转动
    /// </summary>
    /// <returns></returns>
    private static Vector3 getFighterAcceleration()
    {
        return ClampAccelerator(getAccelerator2());
    }

    private static Vector3 getAccelerator2()
    {
        //目前用的这个算法，可以去掉过大的偏移
        Vector3 direction = Input.acceleration.normalized; // Axis change
        Vector3 ret = Vector3.zero;
        ret.x = Vector3.Dot(direction, ax);
        ret.y = -Vector3.Dot(direction, az);
        // π/2 minus acos(d) equals asin(d), a signed angle: d = 0 gives 0, d = 0.5 gives about
        // 0.524, and a negative d gives a negative angle.
        ret.x = arcCos90Radius - Mathf.Acos(ret.x);
        ret.y = arcCos90Radius - Mathf.Acos(ret.y);
        ret.z = 0.0f;
        return ret;
    }

    /// <summary>
    /// 将返回的值，限制在合理范围内
    /// </summary>
    /// <param name="accelerator"></param>
    /// <returns></returns>
    private static Vector3 ClampAccelerator(Vector3 accelerator)
    {
        Vector3 before = accelerator;
        // Both axes are limited to ±_maxRadiusGap, in the same radians as the angles; z is forced
        // to 0.
        float xx = Mathf.Clamp(before.x, -_maxRadiusGap.x, _maxRadiusGap.x);
        float yy = Mathf.Clamp(before.y, -_maxRadiusGap.y, _maxRadiusGap.y);
        Vector3 ret = new Vector3(xx, yy, 0f);
        return ret;
    }


    private static void CalcArgsAfterResetNeutral()
    {
        // Builds an orthonormal basis: ay follows the neutral reading, az is perpendicular to it
        // and to world x, and ax is rebuilt perpendicular to both.
        ax = new Vector3(1f, 0f, 0f);
        ay = _neutralVector3;
        az = Vector3.Cross(ay, ax).normalized;
        ax = Vector3.Cross(az, ay).normalized;
        ay = ay.normalized;
    }

    public static void ResetInput() { }
}
