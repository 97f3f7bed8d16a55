/*
 * Vector rotation helpers and angle arithmetic in degrees on the 0 to 360 range. ClampAngle
 * normalizes its inputs with PruneAngleTo_0_360 and then relies on IsAngleBetween, which treats a
 * range whose end is below its start as wrapping through 0.
 */
using UnityEngine;

public static class MathUtil
{
    public static Vector2 GetVerticalVec(Vector2 sourceVec , bool clockwise)
    {
        // Swapping the components and negating one gives a perpendicular of equal length: (x, y)
        // becomes (y, -x) clockwise or (-y, x) counterclockwise, so (1, 0) gives (0, -1) or (0,
        // 1).
        Vector2 v = new Vector2(sourceVec.y, sourceVec.x); // 得到变换后坐标
        if (clockwise) // 判断顺时针或逆时针
        {
            v.y = -v.y; // 顺时针计算公式
        }
        else
        {
            v.x = -v.x; // 逆时针计算公式
        }
        return v;
    }

    public static Vector2 RotateVector2(float x, float y, float angle)
    {
        return RotateVector2(new Vector2(x, y), angle);
    }
    /// <summary>
    /// Angle is in degrees and the constant converts it to radians. The vector is rotated
    /// counterclockwise and returned as a Vector3 with z = 0, which the float overload converts
    /// back to Vector2.
    /// </summary>
    public static Vector3 RotateVector2(Vector2 sourceVec, float angle)
    {
        Vector2 target = Vector2.zero;
        float s = Mathf.Sin(angle * 0.0174532924F);
        float c = Mathf.Cos(angle * 0.0174532924F);
        target.x = sourceVec.x * c - sourceVec.y * s;
        target.y = sourceVec.x * s + sourceVec.y * c;
        return target;
    }

    public static Vector3 RotateVector3(Vector3 p, Vector3 n, float angle)
    {
        float s = Mathf.Sin(angle * 0.0174532924F);
        float c = Mathf.Cos(angle * 0.0174532924F);
        Vector3 target = Vector3.zero;
        float a1, b1, c1, a2, b2, c2;
        a1 = p.x;
        b1 = p.y;
        c1 = p.z;
        a2 = n.x;
        b2 = n.y;
        c2 = n.z;

        // These are the rows of the axis-angle rotation matrix applied to p; the result is a pure
        // rotation about n only when n has unit length.
        target.x = a1 * (a2 * a2 * (1 - c) + c) + b1 * (a2 * b2 * (1 - c) - c2 * s) + c1 * (a2 * c2 * (1 - c) + b2 * s);
        target.y = a1 * (a2 * b2 * (1 - c) + c2 * s) + b1 * (b2 * b2 * (1 - c) + c) + c1 * (b2 * c2 * (1 - c) - a2 * s);
        target.z = a1 * (a2 * c2 * (1 - c) - b2 * s) + b1 * (b2 * c2 * (1 - c) + a2 * s) + c1 * (c2 * c2 * (1 - c) + c);
        return target;
    }
    /// <summary>
    /// 将角度转换到[0, 360]内
    /// </summary>
    /// <param name="angle"></param>
    /// <returns></returns>
    public static float PruneAngleTo_0_360(float angle)
    {
        // Negative input gains whole turns, so -30 becomes 330. Input above 360 loses them, so 725
        // becomes 5. 360 itself is kept, while 720 becomes 0.
        if (angle < 0)
        {
            angle += Mathf.CeilToInt(-angle / 360) * 360;
        }
        else if (angle > 360)
        {
            angle -= Mathf.FloorToInt(angle / 360) * 360;
        }
        return angle;
    }

    /// <summary>
    /// 计算从fromAngle旋转到toAngle的角度
    /// </summary>
    /// <param name="fromAngle"></param>
    /// <param name="toAngle"></param>
    /// <returns></returns>
    public static float CalcIncludedAngle(float fromAngle, float toAngle)
    {
        float angle = 0f;
        if (toAngle >= fromAngle)
        {
            angle = toAngle - fromAngle;
        }
        else
        {
            // The difference is measured upward through 360, so from 350 to 10 gives 20; inputs
            // are expected in 0 to 360.
            angle = 360 - fromAngle + toAngle;
        }
        return angle;
    }

    /// <summary>
    /// 判断角度是否处于angleFrom和angleTo之间
    /// </summary>
    /// <param name="angle"></param>
    /// <param name="angleFrom"></param>
    /// <param name="angleTo"></param>
    /// <returns></returns>
    public static bool IsAngleBetween(float angle, float angleFrom, float angleTo)
    {
        bool isIn = false;
        if (angleTo >= angleFrom)
        {
            if (angle >= angleFrom && angle <= angleTo)
            {
                isIn = true;
            }
        }
        else
        {
            // A reversed range wraps through 0, so 300 to 60 contains 350 and 30 but not 200.
            if (angle >= 0 && angle <= angleTo)
            {
                isIn = true;
            }
            else if (angle >= angleFrom && angle <= 360)
            {
                isIn = true;
            }
        }
        return isIn;
    }

    /// <summary>
    /// 将角度限定在angleFrom和angleTo之间
    /// </summary>
    /// <param name="angle"></param>
    /// <param name="angleFrom"></param>
    /// <param name="angleTo"></param>
    /// <returns></returns>
    public static float ClampAngle(float angle, float angleFrom, float angleTo)
    {
        angle = PruneAngleTo_0_360(angle);
        angleFrom = PruneAngleTo_0_360(angleFrom);
        angleTo = PruneAngleTo_0_360(angleTo);
        float newAngle = 0f;
        if (IsAngleBetween(angle, angleFrom, angleTo))
        {
            newAngle = angle;
        }
        else
        {
            if (angleTo >= angleFrom)
            {
                // Outside the range the angle snaps to the nearer bound. For 30 to 90 the midpoint
                // 60 is turned to 240, the middle of the uncovered arc. Angles from 240 through
                // 360 to 30 snap to 30, and angles from 90 to 240 snap to 90.
                float midV = (angleTo + angleFrom) * 0.5f;
                midV = PruneAngleTo_0_360(midV + 180);
                if (IsAngleBetween(angle, midV, angleFrom))
                {
                    newAngle = angleFrom;
                }
                else
                {
                    newAngle = angleTo;
                }
            }
            else
            {
                // Here the uncovered arc runs from angleTo up to angleFrom, so its middle is the
                // plain average: for 300 to 60 it is 180, and 200 snaps to 300.
                float midV = (angleTo + angleFrom) * 0.5f;
                if (IsAngleBetween(angle, angleTo, midV))
                {
                    newAngle = angleTo;
                }
                else
                {
                    newAngle = angleFrom;
                }
            }
        }

        return newAngle;
    }
}
