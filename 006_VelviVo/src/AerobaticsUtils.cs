/*
 * Static helpers that move a position along a timed speed profile one frame at a time. Each call
 * takes the elapsed usedtime and returns curpos plus the displacement from usedtime to usedtime +
 * Time.deltaTime, clipped at needtime. It also writes the velocity at usedtime into curV. The
 * caller keeps the position and advances usedtime by Time.deltaTime, so the increments sum to
 * distance at needtime; past needtime the position is returned unchanged and curV is 0.
 */
using UnityEngine;

public class AerobaticsUtils
{
    /// <summary>
    /// 运动公式计算。计算当前时间的距离。 距离按F(x)=Ax^2+Bx定量变化
    /// </summary>
    /// <returns>The damp.</returns>
    /// <param name="distance">Distance.</param>
    /// <param name="curpos">Curpos.</param>
    /// <param name="curV">Curv.</param>
    /// <param name="usedtime">Usedtime.</param>
    /// <param name="needtime">Needtime.</param>
    public static float SmoothDamp(float distance, float curpos, ref float curV
                                   , float usedtime, float needtime)
    {

        //距离：distance
        //时间：needTime
        //加速度阶段时间 : accTime = needTime * 0.5f
        //初速度：V0 = 0
        //加速度：acc
        //末速度：V2 = V0 + acc * accTime = acc * accTime
        //距离：distance
        //加速阶段的距离是distance的一半
        //distance / 2.0f = 0.5f * acc * accTime ^ 2

        //distance = acc * accTime ^ 2

        //acc = distance / accTime ^ 2

        float accTime = needtime * 0.5f;
        // Half the time speeds up from rest and half slows back to rest, each half covering
        // distance/2. For distance 10 and needtime 2: accTime 1, acceleration 10, peak speed 10.
        float powValue = Mathf.Pow(accTime, 2);
        float acceleration = distance / (powValue);
        float pos = curpos;
        if (usedtime < accTime)
        {
            curV = acceleration * usedtime;

            if (usedtime + Time.deltaTime <= accTime)
            {
                pos += curV * (Time.deltaTime)
                    + 0.5f * acceleration * Mathf.Pow(Time.deltaTime, 2);
            }
            else
            {
                // A frame crossing the midpoint adds the accelerating part up to accTime, then
                // decelerates from the peak speed for the rest of the frame.
                var curSpeed = acceleration * accTime;

                pos += curV * (accTime - usedtime)
                    + 0.5f * acceleration * Mathf.Pow(accTime - usedtime, 2);
                pos += curSpeed * (Time.deltaTime + usedtime - accTime) -
                    (0.5f * acceleration * Mathf.Pow(Time.deltaTime + usedtime - accTime, 2));
            }
        }
        else if (usedtime < needtime)
        {
            // The slowdown uses the same rate as the speed-up, which the equal halves allow.
            curV = acceleration * (needtime - usedtime);

            if (usedtime + Time.deltaTime <= needtime)
            {
                pos += curV * Time.deltaTime
                    - (0.5f * acceleration * Mathf.Pow(Time.deltaTime, 2));
            }
            else
            {
                pos += curV * (needtime - usedtime)
                    - (0.5f * acceleration * Mathf.Pow(needtime - usedtime, 2));
            }
        }
        else
        {
            curV = 0;
        }

        return pos;
    }

    /// <summary>
    /// This logic is different with SmoothDamp
    /// </summary>
    /// <returns>The damp with init v.</returns>
    /// <param name="distance">Distance.</param>
    /// <param name="curpos">Curpos.</param>
    /// <param name="curV">Curv.</param>
    /// <param name="usedtime">Usedtime.</param>
    /// <param name="needtime">Needtime.</param>
    /// <param name="proTime">Pro time.</param>
    /// <param name="proInitV">Pro init v.</param>
    public static float SmoothDampWithInitV(float distance, float curpos, ref float curV
        , float usedtime, float needtime, float proTime, float proInitV)
    {
        // Starts at the fraction proInitV of the peak, speeds up to maxV over the fraction proTime
        // of needtime, then slows linearly to zero. proTime must be below 1 so that maintainTime
        // is not zero.
        float speedUpTimeRatio = proTime;

        float speedUpTime = needtime * speedUpTimeRatio;
        float maintainTime = needtime - speedUpTime;

        float percentOfVInit = proInitV;

        // From the trapezoid and triangle areas: distance 10, needtime 2, proTime 0.5 and proInitV
        // 0.5 give maxV 20/2.5 = 8, initV 4, acceleration 4 and deceleration 8, covering 6 and
        // then 4.
        float maxV = (2.0f * distance) / ((1f + percentOfVInit) * speedUpTime + (maintainTime));
        float initV = maxV * percentOfVInit;

        float acceleration = (maxV - initV) / (speedUpTime);
        float deceleration = maxV / (maintainTime);

        float pos = curpos;
        if (usedtime < speedUpTime)
        {
            curV = acceleration * usedtime + initV;

            if (usedtime + Time.deltaTime <= speedUpTime)
            {
                pos += curV * Time.deltaTime + 0.5f * acceleration * Mathf.Pow(Time.deltaTime, 2);
            }
            else
            {
                pos += curV * (speedUpTime - usedtime) + 0.5f * acceleration
                    * Mathf.Pow(speedUpTime - usedtime, 2);
                pos += maxV * (Time.deltaTime + usedtime - speedUpTime) -
                    (0.5f * deceleration * Mathf.Pow(Time.deltaTime + usedtime - speedUpTime, 2));
            }
        }
        else if (usedtime < needtime)
        {
            curV = deceleration * (needtime - usedtime);

            if (usedtime + Time.deltaTime <= needtime)
            {
                pos += curV * Time.deltaTime
                    - 0.5f * deceleration * Mathf.Pow(Time.deltaTime, 2);
            }
            else
            {
                pos += curV * (needtime - usedtime)
                    - 0.5f * deceleration * Mathf.Pow(needtime - usedtime, 2);
            }
        }
        else
        {
            curV = 0;
        }

        return pos;
    }

    /// <summary>
    /// 用插值的办法做位置函数
    /// </summary>
    /// <returns>The damp.</returns>
    /// <param name="distance">Distance.</param>
    /// <param name="curpos">Curpos.</param>
    /// <param name="curV">Curv.</param>
    /// <param name="usedtime">Usedtime.</param>
    /// <param name="needtime">Needtime.</param>
    public static float LerpDamp(float distance, float curpos, ref float curV
                                   , float usedtime, float needtime)
    {
        //  Vt = V0 - at
        //a = 2 * distance / needtime ^ 2;

        float powValue = Mathf.Pow(needtime, 2);
        // Starts at v0 = 2*distance/needtime and slows linearly to rest at needtime: distance 10
        // and needtime 2 give deceleration 5 and v0 10.
        float deceleration = 2 * distance / powValue;
        float v0 = deceleration * needtime;//2 * distance / needtime;
        float pos = curpos;
        if (usedtime < needtime)
        {
            curV = v0 - usedtime * deceleration;

            if (usedtime + Time.deltaTime <= needtime)
            {
                float time = Time.deltaTime;

                pos += curV * time
                    - 0.5f * deceleration * Mathf.Pow(time, 2);
            }
            else
            {
                // The last frame is cut at needtime, so the move ends exactly at distance.
                float time = needtime - usedtime;

                pos += curV * time
                    - 0.5f * deceleration * Mathf.Pow(time, 2);
            }
        }
        else
        {
            curV = 0;
        }

        return pos;
    }

    /// <summary>
    /// 用插值的办法做位置函数
    /// </summary>
    /// <returns>The damp.</returns>
    /// <param name="distance">Distance.</param>
    /// <param name="curpos">Curpos.</param>
    /// <param name="curV">Curv.</param>
    /// <param name="usedtime">Usedtime.</param>
    /// <param name="needtime">Needtime.</param>
    public static float LerpUp(float distance, float curpos, ref float curV
        , float usedtime, float needtime)
    {
        float powValue = Mathf.Pow(needtime, 2);
        // Starts from rest and speeds up uniformly to reach distance at needtime: distance 10 and
        // needtime 2 give acceleration 5 and a final speed of 10.
        float acceleration = 2 * distance / powValue;
        float pos = curpos;
        if (usedtime < needtime)
        {
            curV = usedtime * acceleration;

            if (usedtime + Time.deltaTime <= needtime)
            {
                float time = Time.deltaTime;

                pos += curV * time
                    + 0.5f * acceleration * Mathf.Pow(time, 2);
            }
            else
            {
                float time = needtime - usedtime;

                pos += curV * time
                    + (0.5f * acceleration * Mathf.Pow(time, 2));
            }
        }
        else
        {
            curV = 0;
        }

        return pos;
    }




}
